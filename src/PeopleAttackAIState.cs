/*
 * Drives a unit's combat each frame. It takes the key of the first entry in the unit's attack list
 * as the target, chooses ranged or melee fighting from the distance and the available ammunition,
 * and then sets movement, look and action input. Update refreshes the cached target, distance and
 * direction fields before SwitchFightingState and the attack methods read them, so those methods
 * rely on being called from Update. An empty attack list hands control back to the idle state.
 */
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class PeopleAttackAIState : BaseAIState
    {
        private UnitState _target;
        private float _dist;
        private Vector3 _vectorToTarget;
        /// <summary>
        /// Seconds left before the next shot. It starts at zero, so the first shot fires as soon as
        /// the aim is steady, and after that each shot waits one second.
        /// </summary>
        private float _aimTimer;
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            AIHelper.CheckEnemies(UnitController, deltaTime);
            if (UnitController.UnitState.UnitAIData.AttackList.Count == 0)
            {
                UnitController.AIState = AIStateRoster.Get(AIStates.PeopleAIIdle, UnitController);
                return;
            }
            _target = UnitController.UnitState.UnitAIData.AttackList.First().Key;
            UnitController.Input.FocusTarget = _target;
            _dist = Vector3.Distance(_target.Position, UnitController.UnitState.Position);
            // This is measured between focus points rather than positions. MeleeAttack compares
            // the facing with this vector, while _dist uses plain positions.
            _vectorToTarget = _target.GetFocusPoint() - UnitController.UnitState.GetFocusPoint();
            SwitchFightingState();
            AIHelper.TryStrafeFromFriend(UnitController, _target);

            // Both checks read the fighting state after SwitchFightingState has run. While the
            // state is Idle, neither attack runs.
            if (UnitController.UnitState.FightingState == UnitFightingStates.Melee)
                MeleeAttack();

            if (UnitController.UnitState.FightingState == UnitFightingStates.Range)
                RangeAttack(deltaTime);

        }
        /// <summary>
        /// Moves the fighting state at most one step per call. Switching from melee to range, or
        /// back, first goes through idle, and a later update then enters the new mode.
        /// </summary>
        private void SwitchFightingState()
        {
            if (IsRangeAttackPossible())
            {
                if (UnitController.UnitState.FightingState == UnitFightingStates.Idle)
                {
                    UnitController.UnitState.InitRandomAction(UnitController.UnitState.GetIdleToRangeActionType(), true);
                    return;
                }

                if (UnitController.UnitState.FightingState == UnitFightingStates.Melee)
                {
                    UnitController.UnitState.InitRandomAction(UnitController.UnitState.GetFightingToIdleAction(), true);
                    return;
                }
            }
            else
            {
                if (UnitController.UnitState.FightingState == UnitFightingStates.Idle)
                {
                    UnitController.UnitState.InitRandomAction(UnitController.UnitState.GetIdleToMeleeActionType(), true);
                    return;
                }

                if (UnitController.UnitState.FightingState == UnitFightingStates.Range)
                {
                    UnitController.UnitState.InitRandomAction(UnitController.UnitState.GetFightingToIdleAction(), true);
                    return;
                }
            }
        }
        private bool IsRangeAttackPossible()
        {
            // Targets closer than 7 always get melee. Farther away, range is chosen only if a
            // ranged weapon is equipped and a shell can be taken for it.
            if (_dist < 7)
                return false;
            var equip = UnitController.UnitState.CurrentEquipment.FirstOrDefault(x => x.EquipType.IsRangeWeapon()) as WeaponEquipConfig;
            return UnitController.UnitState.TryGetCurrentShell(out _, equip);
        }
        private void RangeAttack(float deltaTime)
        {
            // Backs away while the target is within 15: at a distance of 10 it retreats, and at 20
            // it holds still.
            UnitController.Input.MoveForwardAxis = _dist < 15 ? -1 : 0;

            var attackAction = UnitController.UnitState.GetSimpleAttackActions();
            if (attackAction == UnitActionTypes.None)
                return;

            // Without a clear shot, the unit walks toward the target to find a line of fire.
            if (AIHelper.CheckShoot(UnitController, _target) == false)
            {
                AIHelper.MoveToTargetPoint(UnitController, PathFinder, _target.Position);
                return;
            }
            UnitController.Input.MoveForwardAxis = 0;
            // Focus is cleared so that the computed aim vector, not the focus target, steers the
            // look direction.
            UnitController.Input.FocusTarget = null;
            var lookVector = AIHelper.CalculateRangeAimVector(UnitController, _target);
            UnitController.Input.LookAxis = lookVector;

            // Fires only when the facing is within 2 degrees of the aim. The timer below only
            // counts down while the unit stays aligned.
            if (Vector3.Angle(UnitController.UnitState.LookVector, lookVector) > 2)
                return;

            _aimTimer -= deltaTime;
            if (_aimTimer > 0)
                return;
            _aimTimer = 1;

            UnitController.Input.TargetAction = attackAction;
        }

        private void MeleeAttack()
        {
            var attackAction = SelectMeleeAttack();
            if (attackAction == UnitActionTypes.None)
            {
                // With no usable melee action, the unit only steps back, and only if the target is
                // closer than 5.
                UnitController.Input.MoveForwardAxis = _dist < 5 ? -1 : 0;
                return;
            }

            var attackDist = UnitController.UnitState.GetParameter(DependedParameters.MeleeAttackDist);
            // The target's visible radius extends the reach. For example, an attack distance of 2
            // and a radius of 0.5 accept any distance below 2.5.
            var isValidTarget = _dist < attackDist + _target.VisibleObjectConfig.VisibleRadius;

            // Runs toward the target even when it is already in range. The attack itself also
            // needs the facing to be within 15 degrees of the target.
            AIHelper.RunToTargetPoint(UnitController, PathFinder, _target.Position, attackDist);
            if (isValidTarget == false)
                return;

            if (Vector3.Angle(UnitController.UnitState.LookVector, _vectorToTarget) > 15f)
                return;

            UnitController.Input.TargetAction = attackAction;
        }

        private UnitActionTypes SelectMeleeAttack()
        {
            // Prefers a power attack, then a simple one, and falls back to a kick. If even the
            // kick is unavailable, None is returned.
            UnitActionTypes attackAction = UnitActionTypes.Kick;
            var powerAttack = UnitController.UnitState.GetPowerAttackActions();
            if (UnitController.UnitState.IsActionAvailable(powerAttack))
            {
                attackAction = powerAttack;
            }
            else
            {
                var simpleAttack = UnitController.UnitState.GetSimpleAttackActions();
                if (UnitController.UnitState.IsActionAvailable(simpleAttack))
                    attackAction = simpleAttack;
            }
            if (UnitController.UnitState.IsActionAvailable(attackAction) == false)
                return UnitActionTypes.None;

            return attackAction;
        }
    }
}
