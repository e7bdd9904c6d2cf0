/*
 * Turns player input into a unit's intent each frame: look direction, move axis and a requested
 * action. It also lists the nearby enemies worth attacking and auto-selects the closest object to
 * interact with. Update runs the steps in a fixed order, but only while the game controller is
 * enabled. Later writes to TargetAction in the same frame replace earlier ones, so Accept beats
 * attack and stance buttons, which beat jump, which beats the dodges. AutoSelectObject runs after
 * InputUpdate, so Accept acts on the target selected in the previous frame.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class PlayerInputAIState : BaseAIState
    {
        private void AxisUpdate(UnitController unitController, float deltaTime)
        {
            // The unit always looks where the camera faces, whatever its stance.
            unitController.Input.LookAxis = WorldViewer.I.CameraController.transform.forward;
            if (Logic.UserInput.TakePressedButton(ButtonTypes.DodgeLeft))
            {
                unitController.Input.TargetAction = UnitActionTypes.DodgeLeft;
            }
            // If both dodges are pressed in one frame, DodgeRight wins because it is written last.
            if (Logic.UserInput.TakePressedButton(ButtonTypes.DodgeRight))
            {
                unitController.Input.TargetAction = UnitActionTypes.DodgeRight;
            }
            // All three stances copy the same axis. Any other fighting state leaves
            // MoveForwardAxis at its previous value.
            switch (unitController.UnitState.FightingState)
            {
                case UnitFightingStates.Idle:
                    unitController.Input.MoveForwardAxis = Logic.UserInput.MoveForwardAxis;
                    break;
                case UnitFightingStates.Melee:
                    unitController.Input.MoveForwardAxis = Logic.UserInput.MoveForwardAxis; 
                    break;
                case UnitFightingStates.Range:
                    unitController.Input.MoveForwardAxis = Logic.UserInput.MoveForwardAxis;
                    break;
            }
        }

        public override void Update(float deltaTime)
        {
            // Returning early also skips base.Update, so none of the base logic runs while the
            // controller is disabled.
            if (!Logic.UserInput.GameControllerEnable)
                return;
            
            AxisUpdate(UnitController, deltaTime);
            InputUpdate(UnitController, deltaTime);
            CheckEnemies(UnitController, deltaTime);
            AutoSelectObject(UnitController, deltaTime);
            base.Update(deltaTime);
        } 

        private void InputUpdate(UnitController unitController, float deltaTime)
        {
            // One press picks the first available action in this order: ClimbBig, Climb,
            // ToUnderWater, then a plain Jump.
            if (Logic.UserInput.TakePressedButton(ButtonTypes.Jump))
            {
                if (unitController.UnitState.IsActionAvailable(UnitActionTypes.ClimbBig))
                {
                    unitController.Input.TargetAction = UnitActionTypes.ClimbBig;
                }
                else if (unitController.UnitState.IsActionAvailable(UnitActionTypes.Climb))
                {
                    unitController.Input.TargetAction = UnitActionTypes.Climb;
                }
                else if (unitController.UnitState.IsActionAvailable(UnitActionTypes.ToUnderWater))
                {
                    unitController.Input.TargetAction = UnitActionTypes.ToUnderWater;
                }
                else
                {
                    unitController.Input.TargetAction = UnitActionTypes.Jump;
                }
            }
            if (unitController.UnitState.FightingState == UnitFightingStates.Idle)
            {
                // Because || short-circuits, SwitchToMelee is not polled in a frame when
                // SimpleAttack was taken.
                if (Logic.UserInput.TakePressedButton(ButtonTypes.SimpleAttack) || Logic.UserInput.TakePressedButton(ButtonTypes.SwitchToMelee))
                {
                    unitController.Input.TargetAction = unitController.UnitState.GetIdleToMeleeActionType();
                }
                // Checked after the melee buttons, so pressing both kinds in one frame ends in the
                // range transition.
                if (Logic.UserInput.TakePressedButton(ButtonTypes.PowerAttack) || Logic.UserInput.TakePressedButton(ButtonTypes.SwitchToRange))
                {
                    unitController.Input.TargetAction = unitController.UnitState.GetIdleToRangeActionType();
                }
            }
            else
            {
                // In a fighting stance the checks run as simple, power, kick, then return to idle,
                // and the last one pressed wins.
                if (Logic.UserInput.TakePressedButton(ButtonTypes.SimpleAttack))
                {
                    unitController.Input.TargetAction = unitController.UnitState.GetSimpleAttackActions();
                }
                if (Logic.UserInput.TakePressedButton(ButtonTypes.PowerAttack))
                {
                    unitController.Input.TargetAction = unitController.UnitState.GetPowerAttackActions();
                }
                if (Logic.UserInput.TakePressedButton(ButtonTypes.KickAttack))
                {
                    unitController.Input.TargetAction = unitController.UnitState.GetKickAttackActions();
                }
                if (Logic.UserInput.TakePressedButton(ButtonTypes.SwitchToIdle))
                {
                    unitController.Input.TargetAction = unitController.UnitState.GetFightingToIdleAction();
                }
            }

            // The button is polled even when nothing is selected. A selected target's action
            // replaces any action chosen above.
            if (Logic.UserInput.TakePressedButton(ButtonTypes.Accept) && unitController.Input.SelectedTarget != null)
            {
                unitController.Input.TargetAction = unitController.Input.SelectedTarget.GetPossibleAction(unitController.UnitState);
            }
        }

        private void CheckEnemies(UnitController unitController, float deltaTime)
        {
            // The search radius is 30 in Range stance and 5 otherwise.
            var maxDist = unitController.UnitState.FightingState == UnitFightingStates.Range ? 30 : 5;

            // The list is rebuilt from scratch each frame, and every entry gets the value 0.
            unitController.UnitState.UnitAIData.AttackList.Clear();
            foreach (var visibleUnit in unitController.VisibleUnits)
            {
                if (Vector3.Distance(visibleUnit.Position, unitController.UnitState.Position) > maxDist)
                    continue;
                
                if (!AIHelper.CheckNeedAttack(unitController.UnitState, visibleUnit))
                    continue;
                
                unitController.UnitState.UnitAIData.AttackList.Add(visibleUnit, 0.0f);
            }
        }

        private void AutoSelectObject(UnitController unitController, float deltaTime)
        {
            // Outside Idle stance the selection is cleared, so Accept has nothing to act on.
            if (unitController.UnitState.FightingState != UnitFightingStates.Idle)
            {
                unitController.Input.SelectedTarget = null;
                return;
            }
            VisibleObjectState targetState = null;
            var minDist = float.MaxValue;
            foreach (var visible in unitController.AllVisible)
            {
                var dist = Vector3.Distance(unitController.UnitState.GetFocusPoint(), visible.GetFocusPoint());
                // Only objects within 4 units, measured between focus points, count. Because ties
                // do not skip, two objects both at distance 2 end with the later one selected.
                if (dist > 4)
                    continue;
                if (dist > minDist)
                    continue;
                targetState = visible;
                minDist = dist;
            }
            // Null when no visible object is within 4 units.
            unitController.Input.SelectedTarget = targetState;
        }

    }
}
