/*
 * Serializable pair of a time and a float value for an animation event.
 */
namespace Milelix.Rpg
{
    [System.Serializable]
    public struct UnitAnimationEvent
    {
        public float Time;
        public float Value;
    }
}
