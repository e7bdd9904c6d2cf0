/*
 * Wanders by choosing a new random point within 5 units after each delay, and walks toward it. It
 * switches to the state given by AttackAI as soon as the attack list has entries; subclasses can
 * override AttackAI.
 */
using UnityEngine;

namespace Milelix.Rpg
{ 
    public class RatIdleAIState : BaseAIState
    {
        private float _delay;
        private Vector3 _targetPosition;

        /// <summary>
        /// Uses the int overload of Random.Range, so the delay is a whole number from 10 to 19.
        /// </summary>
        private float RandomDelay => Random.Range(10, 20);
        protected virtual AIStates AttackAI => AIStates.RatAIAttack;

        public override BaseAIState Init(UnitController unitController)
        {
            _targetPosition = unitController.UnitState.Position;
            _delay = RandomDelay;
            return base.Init(unitController);
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            
            // The list is filled by CheckEnemies at the end of the previous Update, so a new enemy
            // triggers the switch one frame later.
            if (UnitController.UnitState.UnitAIData.AttackList.Count > 0)
            {
                UnitController.AIState = AIStateRoster.Get(AttackAI, UnitController);
                return;
            }

            // The first new target is chosen only after the first delay runs out. Until then the
            // unit walks to its starting position.
            _delay -= deltaTime;
            if (_delay < 0)
            {
                _delay = RandomDelay;
                _targetPosition = AIHelper.RandomWalk(UnitController, 5);
            }
            
            AIHelper.MoveToTargetPoint(UnitController, PathFinder, _targetPosition, 0.5f, 1f);
            AIHelper.CheckEnemies(UnitController, deltaTime);
        }
    }
}
