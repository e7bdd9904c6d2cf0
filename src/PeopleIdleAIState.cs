/*
 * Runs a unit's idle behaviour each frame, in priority order. Enemies switch it to attack, and any
 * combat stance is put away first. A job hands control to the escort or guide state; otherwise the
 * unit wanders, or walks up to the player to start an auto-start dialog. Init resets the wander
 * point to the unit's own position and draws a fresh delay.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class PeopleIdleAIState : BaseAIState
    {
        /// <summary>
        /// Unity's integer Range excludes the upper bound, so each draw is a whole number from 10
        /// to 19.
        /// </summary>
        private float RandomDelay => UnityEngine.Random.Range(10, 20);
        private float _delay;
        private Vector3 _targetPosition;
        private DialogConfig _dialogAutoStart;
        public override BaseAIState Init(UnitController unitController)
        {
            _targetPosition = unitController.UnitState.Position;
            _delay = RandomDelay;
            return base.Init(unitController);
        }
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);

            AIHelper.CheckEnemies(UnitController, deltaTime);

            if (UnitState.UnitAIData.AttackList.Count > 0)
            {
                UnitController.AIState = AIStateRoster.Get(AIStates.PeopleAIAttack, UnitController);
                return;
            }

            // Returns on every update until the fighting state is back to Idle, so jobs and
            // wandering wait until then.
            if (UnitState.FightingState != UnitFightingStates.Idle)
            {
                var action = UnitController.UnitState.GetFightingToIdleAction();
                UnitController.UnitState.InitRandomAction(action, true);
                return;
            }

            AIHelper.TryRecoverHealth(UnitState);

            // Only the first escort or guide job in the list decides the next state; other job
            // types are skipped.
            foreach (var item in UnitState.UnitAIData.Jobs)
            {
                switch (item.Type)
                {
                    case AIJobTypes.EscortUnit:
                        UnitController.AIState = AIStateRoster.Get(AIStates.EscortUnit, UnitController);
                        return;
                    case AIJobTypes.GuidToPlace:
                        UnitController.AIState = AIStateRoster.Get(AIStates.GuidToPlace, UnitController);
                        return;
                }
            }

            if (_dialogAutoStart == null)
            {
                CheckDialog();

                // When the delay runs out, a new point within 5 of the unit is chosen and a new
                // delay is drawn.
                _delay -= deltaTime;
                if (_delay < 0)
                {
                    _delay = RandomDelay;
                    _targetPosition = AIHelper.RandomWalk(UnitController, 5);
                }
                AIHelper.MoveToTargetPoint(UnitController, PathFinder, _targetPosition);
                return;
            }

            {
                var targetUnit = Logic.GameState.World.PlayerUnit;
                AIHelper.RunToTargetPoint(UnitController, PathFinder, targetUnit.Position);

                // Once the unit is within 2 of the player, the dialog starts and the field is
                // cleared, so wandering resumes on the next update.
                if (Vector3.Distance(targetUnit.Position, UnitState.Position) < 2)
                {
                    Logic.WorldController.DialogController.StartDialog(_dialogAutoStart, UnitState);
                    _dialogAutoStart = null;
                }
            }
        }
        private void CheckDialog()
        {
            if (UnitConfig.Dialogs == null)
                return;
            foreach (var item in UnitConfig.Dialogs.Dialogs)
            {
                // If several dialogs qualify, the last one in the list wins.
                if (item.AutoStart
                    && item.CheckStartConditions(Logic.GameState.World.PlayerUnit, UnitState))
                {
                    _dialogAutoStart = item;
                }
            }
        }
    }
}
