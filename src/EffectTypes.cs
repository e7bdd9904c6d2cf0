/*
 * Visual effect kinds: sparks and a small blood splash.
 */
namespace Milelix.Rpg
{
    public enum EffectTypes
    {
        Sparks,
        SmallBlood,
    }
}
