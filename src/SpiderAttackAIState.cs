/*
 * Makes a spider fight the first enemy in its attack list, using positions rather than focus
 * points. It uses a simple attack when in reach. Otherwise, at most every 2 seconds, it turns
 * toward the target, jumps if the target is well below and uses a power attack if already facing
 * it. When the list is empty, it goes back to random-walk idle.
 */
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class SpiderAttackAIState : BaseAIState
    {
        /// <summary>
        /// Starts at 0, so the first frame out of reach acts at once.
        /// </summary>
        private float _delay;
        
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            
            AIHelper.CheckEnemies(UnitController, deltaTime);
            if (UnitController.UnitState.UnitAIData.AttackList.Count == 0)
            {
                UnitController.AIState = AIStateRoster.Get(AIStates.SpiderAIIdleRandomWalk, UnitController);
                return;
            }
            UnitController.UnitState.FightingState = UnitFightingStates.Melee;
            UnitController.Input.FocusTarget = UnitController.UnitState.UnitAIData.AttackList.First().Key;
            var delta = UnitController.Input.FocusTarget.Position - UnitController.UnitState.Position;
            var distance = delta.magnitude;
            var inRange = distance < UnitController.UnitState.GetParameter(DependedParameters.MeleeAttackDist) + UnitController.Input.FocusTarget.VisibleObjectConfig.VisibleRadius;
            // Between 3 and 10 units the spider stands still. At 12 units it advances, and below 3
            // it advances only if still out of reach.
            if (distance > 10 || distance < 3)
            {
                UnitController.Input.MoveForwardAxis = inRange ? 0 : 1;
            }
            else
            {
                UnitController.Input.MoveForwardAxis = 0;
            }



            if (inRange)
            {
                UnitController.Input.TargetAction = UnitController.UnitState.GetSimpleAttackActions();
                return;
            }
            _delay -= deltaTime;
            if (_delay > 0)
                return;
            _delay = 2;
            
            // A normalized y below -0.5 means the target is more than 30 degrees below horizontal.
            if (delta.normalized.y < -0.5f)
            {
                UnitController.Input.TargetAction = UnitActionTypes.Jump;
            }
            UnitController.Input.LookAxis = delta.normalized;
            
            // Compares the current facing with the new look axis. A power attack here replaces a
            // jump set earlier in the same tick.
            if (Vector3.Angle(UnitController.UnitState.LookVector,UnitController.Input.LookAxis ) < 10)
            {
                UnitController.Input.TargetAction = UnitController.UnitState.GetPowerAttackActions();
            }
            
        }
    }
}
