/*
 * Keeps a unit near the unit named in its escort job and switches to the attack state once enemies
 * appear. Within 3 of that unit it stops and faces it, within 5 it walks, and farther away it runs
 * to catch up.
 */
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class PeopleEscortUnitAIState : BaseAIState
    {
        private AIJob _job;
        public override BaseAIState Init(UnitController unitController)
        {
            // Takes the first escort job in the list; Update reads its target unit each frame.
            _job = unitController.UnitState.UnitAIData.Jobs.FirstOrDefault(x => x.Type == AIJobTypes.EscortUnit);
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

            var targetPosition = _job.TargetUnit.Position;
            var dist = Vector3.Distance(UnitController.UnitState.Position, targetPosition);
            if (dist < 3)
            {
                UnitController.Input.MoveForwardAxis = 0;
                UnitController.Input.FocusTarget = _job.TargetUnit;
            }
            else if (dist < 5)
            {
                AIHelper.MoveToTargetPoint(UnitController, PathFinder, targetPosition);

            }
            else
            {
                AIHelper.RunToTargetPoint(UnitController, PathFinder, targetPosition);
            }
            // A visible, living unit other than the escorted one is added as a target if its
            // attack list holds the escorted unit or this unit. The next update then switches to
            // attack. At most one such unit is added per update.
            foreach (var unit in UnitController.VisibleUnits)
            {
                foreach (var item in unit.UnitAIData.AttackList)
                {
                    if (unit == _job.TargetUnit || unit.IsDead)
                        continue;

                    if (item.Key != _job.TargetUnit && item.Key != UnitState)
                        continue;

                    UnitState.UnitAIData.AttackList.Add(unit, SimulationConfig.I.AttackTargetVisibleDuration);
                    return;
                }

            }
        }
    }
}
