/*
 * Serializable list of typed float multipliers; NonConsumableIapProduct uses it as its Rewards.
 */
namespace Milelix.Rpg
{
    [System.Serializable]
    public class GameplayParameters
    {
        public GameplayMultiplier[] Multipliers;
    }

    [System.Serializable]
    public class GameplayMultiplier
    {
        public GameplayMultiplierTypes Type;
        public float Value;
    }
}
