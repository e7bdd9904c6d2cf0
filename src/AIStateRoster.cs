/*
 * Factory that turns an AIStates value into a fresh AI state bound to a unit controller. Each call
 * allocates a new instance, so no state object is shared between units or between calls. Values
 * without a case fall back to BaseAIState, whose Update does nothing. The returned object has
 * already run Init, so its path finder is reset and its controller set before the caller's first
 * Update.
 */
namespace Milelix.Rpg
{
    public static class AIStateRoster
    {
        public static BaseAIState Get(AIStates aiState, UnitController unitController)
        {
            BaseAIState state;

            switch (aiState)
            {
                case AIStates.SpiderAIIdleRandomWalk:
                    state = new SpiderIdleAIState();
                    break;

                case AIStates.SpiderAIAttack:
                    state = new SpiderAttackAIState();
                    break;

                case AIStates.RatAIIdleRandomWalk:
                    state = new RatIdleAIState();
                    break;

                case AIStates.RatAIAttack:
                    state = new RatAttackAIState();
                    break;

                case AIStates.Player:
                    state = new PlayerInputAIState();
                    break;

                case AIStates.PeopleAIIdle:
                    state = new PeopleIdleAIState();
                    break;

                case AIStates.PeopleAIAttack:
                    state = new PeopleAttackAIState();
                    break;

                case AIStates.GuidToPlace:
                    state = new PeopleGuidToPlaceAIState();
                    break;

                case AIStates.EscortUnit:
                    state = new PeopleEscortUnitAIState();
                    break;

                default:
                    state = new BaseAIState();
                    break;
            }

            // Init returns the same instance, letting construction and binding happen in one
            // expression.
            return state.Init(unitController);
        }
    }
}
