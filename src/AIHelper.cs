/*
 * Static steering and combat helpers for AI states. They read a UnitController's state and visible
 * units, then write its Input axes, start actions or update its timed attack list. Movement
 * helpers share a caller-owned PathFinder: MoveToTargetPoint refreshes it on each call before
 * MoveTo steers along it. CheckEnemies ages and renews the target timers kept in
 * UnitAIData.AttackList. The raycast buffer and the navigation config are shared by every caller.
 */
using System.Collections.Generic;
using System.Linq;
using static Milelix.Rpg.Logic;
using UnityEngine;

namespace Milelix.Rpg
{
    public static class AIHelper
    {
        /// <summary>
        /// Shared buffer for CheckShoot's capsule cast; only the hit count is read, never the hits
        /// themselves.
        /// </summary>
        private static readonly RaycastHit[] Hits = new RaycastHit[20];

        /// <summary>
        /// Looked up through the current world on each access, so it follows whichever world is
        /// current.
        /// </summary>
        private static NavigationConfig Navigation => CurrentWorldGameObject.NavigationConfig;

        /// <summary>
        /// Sidesteps when a nearby unit stands in the line of fire. It only acts while the target
        /// is within 30° of the look direction, and only for the first qualifying unit.
        /// </summary>
        public static void TryStrafeFromFriend(UnitController unitController, UnitState attackTarget)
        {
            var targetAngle = Vector3.Angle(
                attackTarget.Position - unitController.UnitState.Position,
                unitController.UnitState.LookVector);

            if (targetAngle > 30f)
                return;

            foreach (var unit in unitController.VisibleUnits)
            {
                if (unit == attackTarget || unit.IsDead)
                    continue;

                var angle = Vector3.SignedAngle(
                    unitController.UnitState.LookVector,
                    unit.LookVector,
                    Vector3.up);

                // Allies facing more than 30° away from the look direction are skipped.
                if (Mathf.Abs(angle) > 30)
                    continue;

                var vectorBetween = unit.Position - unitController.UnitState.Position;

                // Units farther than 2 away do not block.
                if (vectorBetween.magnitude > 2f)
                    continue;

                angle = Vector3.SignedAngle(
                    unitController.UnitState.LookVector,
                    vectorBetween,
                    Vector3.up);

                // Beyond 100° to either side the unit is behind rather than beside or ahead.
                if (Mathf.Abs(angle) > 100)
                    continue;

                // SignedAngle about up is positive for a unit on the right, so the dodge goes
                // left, away from it; a unit at +45° triggers DodgeLeft and one at -45° triggers
                // DodgeRight.
                if (angle > 0)
                {
                    unitController.UnitState.InitRandomAction(UnitActionTypes.DodgeLeft, true);
                    return;
                }

                unitController.UnitState.InitRandomAction(UnitActionTypes.DodgeRight, true);
                return;
            }
        }

        /// <summary>
        /// Eats the first Food item in inventory order once health is at or below 70% of max; 60 of
        /// 100 gives 0.6 and eats, while 80 gives 0.8 and returns. Only one item is tried per call,
        /// and whether it was used is not checked.
        /// </summary>
        public static void TryRecoverHealth(UnitState unit)
        {

            var healthPercent = unit.GetParameter(SpecificParameters.CurrentHealth) /
                                unit.GetParameter(DependedParameters.MaxHealth);

            if (healthPercent > 0.7f)
                return;

            foreach (var item in unit.ContainerData.GetInventory())
            {
                if (item.ItemConfig.Type == InventoryItemTypes.Food)
                {
                    item.ItemConfig.TryUseByUnit(unit);
                    return;
                }
            }
        }

        /// <summary>
        /// Values in the attack list are the remaining seconds of interest in each target. Ages
        /// them by deltaTime, then renews the timer of the first visible unit that needs attacking.
        /// </summary>
        public static void CheckEnemies(UnitController unitController, float deltaTime)
        {
            var attackList = unitController.UnitState.UnitAIData.AttackList;

            // Iterates a snapshot of the keys so entries can be removed and reassigned inside the
            // loop.
            foreach (var target in attackList.Keys.ToArray())
            {
                // An entry is dropped one call after its timer goes below zero, not on the call
                // where it crosses.
                if (attackList[target] < 0)
                {
                    attackList.Remove(target);
                }
                else
                {
                    // A dead target keeps at most one second. For example, 4 left at death with
                    // deltaTime 0.5 becomes 0.5, then 0, then -0.5, and is removed on the
                    // following call.
                    if (target.IsDead && attackList[target] > 1)
                    {
                        attackList[target] = 1;
                    }

                    attackList[target] -= deltaTime;
                }
            }

            foreach (var unit in unitController.VisibleUnits)
            {
                if (CheckNeedAttack(unitController.UnitState, unit))
                {
                    if (attackList.ContainsKey(unit))
                    {
                        attackList[unit] = SimulationConfig.I.AttackTargetVisibleDuration;
                    }
                    else
                    {
                        attackList.Add(unit, SimulationConfig.I.AttackTargetVisibleDuration);
                    }

                    // Only one visible unit is refreshed per call; the rest wait for later calls.
                    return;
                }
            }
        }

        /// <summary>
        /// True when the other unit is alive and either side's attitude toward the other forces an
        /// attack, so hostility from one side is enough.
        /// </summary>
        public static bool CheckNeedAttack(UnitState myUnit, UnitState otherUnit)
        {
            if (otherUnit.IsDead)
                return false;

            if (myUnit.CalculateAttitude(otherUnit).ForcedAttack)
                return true;
            if (otherUnit.CalculateAttitude(myUnit).ForcedAttack)
                return true;

            return false;
        }

        /// <summary>
        /// Same as MoveToTargetPoint but at forward speed 1 instead of the default 0.5.
        /// </summary>
        public static void RunToTargetPoint(UnitController unitController, PathFinder pathFinder, Vector3 targetPosition,
            float stopDist = 1f)
        {
            MoveToTargetPoint(unitController, pathFinder, targetPosition, 1f, stopDist);
        }

        /// <summary>
        /// Refreshes the path on every call, then either starts a climb, stops inside stopDist, or
        /// steers along the path.
        /// </summary>
        public static void MoveToTargetPoint(UnitController unitController, PathFinder pathFinder, Vector3 targetPosition,
            float speed = 0.5f, float stopDist = 1f)
        {
            var selfPosition = unitController.UnitState.Position;

            pathFinder.Update(selfPosition, targetPosition);

            // While the path needs a climb, the unit waits out any running action. Within 1 of the
            // climb start it is snapped to the exact start pose and the climb action begins;
            // farther away it keeps walking.
            if (pathFinder.Climbing != null)
            {
                if (unitController.UnitState.ActionState.InProcess)
                    return;

                if (Vector3.Distance(pathFinder.Climbing.StartPosition, selfPosition) < 1f)
                {
                    unitController.UnitState.Position = pathFinder.Climbing.StartPosition;
                    unitController.UnitState.Rotation = pathFinder.Climbing.StartRotation;
                    unitController.Input.MoveForwardAxis = 0;
                    unitController.UnitState.InitRandomAction(pathFinder.Climbing.ActionType, true);
                    return;
                }
            }
            
            // Uses straight-line distance to the final target, not the remaining path length.
            if (Vector3.Distance(selfPosition, targetPosition) < stopDist)
            {
                unitController.Input.MoveForwardAxis = 0;
                return;
            }
            
            MoveTo(unitController, pathFinder, speed);
        }

        /// <summary>
        /// Clears any focus target so the look axis follows the path. Forward input is zero while
        /// the unit faces more than 20° off the path direction, so it turns in place before
        /// advancing.
        /// </summary>
        public static void MoveTo(UnitController unitController, PathFinder pathFinder, float speed = 0.5f)
        {
            var state = unitController.UnitState;
            unitController.Input.FocusTarget = null;
            unitController.Input.LookAxis = pathFinder.GetDirection();
            
            unitController.Input.MoveForwardAxis = Vector3.Angle(state.LookVector, pathFinder.GetDirection()) > 20f ? 0 : speed;
        }

        /// <summary>
        /// Only recomputes the path toward the enemy; no input is written here.
        /// </summary>
        public static void MeleeMoveToEnemy(UnitController unitController, VisibleObjectState targetEnemy, PathFinder pathFinder)
        {
            pathFinder.Update(unitController.UnitState.Position, targetEnemy.Position);
        }


        /// <summary>
        /// Picks a navigation point within homePositionRadius of the unit's home position, not of
        /// its current position.
        /// </summary>
        public static Vector3 RandomWalk(UnitController unitController, float homePositionRadius)
        {
            return Navigation.GetRandomPoint(
                unitController.UnitState.UnitAIData.HomePosition, 
                homePositionRadius,
                unitController.UnitState);
        }

        /// <summary>
        /// Line-of-fire test: casts a 0.2-radius capsule with both ends at the shooter's focus
        /// point toward the target's focus point, over exactly their distance. Any hit counts as
        /// blocked.
        /// </summary>
        public static bool CheckShoot(UnitController unitController, VisibleObjectState target)
        {
            var sourcePosition = unitController.UnitState.GetFocusPoint();
            var targetPosition = target.GetFocusPoint();
            
            var distance = (targetPosition - sourcePosition).magnitude;
            var direction = (targetPosition - sourcePosition).normalized;
            
            if (Physics.CapsuleCastNonAlloc(
                    sourcePosition,
                    sourcePosition,
                    0.2f, 
                    direction,
                    Hits, 
                    distance) > 0)
            {
                return false;
            }
            
            return true;
        }

        /// <summary>
        /// Tilts the aim upward to offset projectile drop. Lift is distance / RangeVelocity *
        /// RangeGravityCoefficient / 2, added to the unit direction before renormalizing; distance
        /// 20, velocity 40 and coefficient 9.8 give 0.5 * 9.8 / 2 = 2.45 up per 1 along the line.
        /// Without a current shell the plain direction is returned.
        /// </summary>
        public static Vector3 CalculateRangeAimVector(UnitController unitController, VisibleObjectState target)
        {
            var aimVector = target.GetFocusPoint() - unitController.UnitState.GetFocusPoint();
            
            if (unitController.UnitState.TryGetCurrentShell(out var weaponEquipConfig))
            {
                var lift = aimVector.magnitude / weaponEquipConfig.RangeVelocity * weaponEquipConfig.RangeGravityCoefficient / 2;

                aimVector = aimVector.normalized;
                aimVector += Vector3.up * lift;
                
                return aimVector.normalized;
            }

            return aimVector.normalized;
        } 
    }
}
