/*
 * Makes a rat chase the first enemy in its attack list and punch it when close and facing it. When
 * the list is empty, the rat goes back to the random-walk idle state.
 */
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class RatAttackAIState : BaseAIState
    {
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            
            AIHelper.CheckEnemies(UnitController, deltaTime);
            // Checked right after CheckEnemies refreshes the list, so the switch uses this frame's
            // data.
            if (UnitController.UnitState.UnitAIData.AttackList.Count == 0)
            {
                UnitController.AIState = AIStateRoster.Get(AIStates.RatAIIdleRandomWalk, UnitController);
                return;
            }
            UnitController.UnitState.FightingState = UnitFightingStates.Melee;
            // Takes the first entry in the list's enumeration order; the list is not sorted here.
            UnitController.Input.FocusTarget = UnitController.UnitState.UnitAIData.AttackList.First().Key;
            var targetState = UnitController.Input.FocusTarget;
            var delta = targetState.GetFocusPoint() - UnitController.UnitState.GetFocusPoint();
            var deltaMag = delta.magnitude;
            var meleeDist = UnitController.UnitState.GetParameter(DependedParameters.MeleeAttackDist);
            // The reach includes the target's visible radius. With a melee distance of 1.5 and a
            // radius of 0.5, the rat must be closer than 2.
            bool inRange = deltaMag < meleeDist + targetState.VisibleObjectConfig.VisibleRadius;
            UnitController.Input.MoveForwardAxis = inRange ? 0 : 1;

            // The rat moves or stops first, and punches only when its look direction is within 15
            // degrees of the target.
            if (Vector3.Angle(delta, UnitController.UnitState.LookVector) > 15)
                return;
            if(inRange)
                UnitController.Input.TargetAction = UnitActionTypes.Punch;
        }
    }
}
