/*
 * Leads a unit to the place named in its guide job while keeping an eye on the guided unit, and
 * completes the job on arrival. Enemies switch it to the attack state first.
 */
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class PeopleGuidToPlaceAIState : BaseAIState
    {
        private AIJob _job;
        public override BaseAIState Init(UnitController unitController)
        {
            _job = unitController.UnitState.UnitAIData.Jobs.FirstOrDefault(x => x.Type == AIJobTypes.GuidToPlace);
            return base.Init(unitController);
        }
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            AIHelper.TryRecoverHealth(UnitState);
            AIHelper.CheckEnemies(UnitController, deltaTime);

            if (UnitController.UnitState.UnitAIData.AttackList.Count > 0)
            {
                UnitController.AIState = AIStateRoster.Get(AIStates.PeopleAIAttack, UnitController);
                return;
            }

            var destination = _job.LocationConfig.Position;
            var targetPosition = _job.TargetUnit.Position;
            var dist = Vector3.Distance(UnitController.UnitState.Position, targetPosition);


            // The pace depends on how far the guided unit is. Beyond 10 the guide stops and faces
            // it, between 5 and 10 it walks toward the place, and within 5 it runs there.
            if (dist > 10)
            {
                UnitController.Input.MoveForwardAxis = 0;
                UnitController.Input.FocusTarget = _job.TargetUnit;
            }
            else if (dist > 5)
            {
                AIHelper.MoveToTargetPoint(UnitController, PathFinder, destination);

            }
            else
            {
                AIHelper.RunToTargetPoint(UnitController, PathFinder, destination);
            }

            // Arriving within 2 of the place completes the job and returns the unit to the idle
            // state.
            if (Vector3.Distance(UnitController.UnitState.Position, destination) < 2)
            {
                UnitState.UnitAIData.CompleteJob(_job);
                UnitController.AIState = AIStateRoster.Get(AIStates.PeopleAIIdle, UnitController);
            }
        }
    }
}
