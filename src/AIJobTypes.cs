/*
 * Kinds of AI jobs, numbered explicitly with gaps between the values.
 */
namespace Milelix.Rpg
{
    public enum AIJobTypes
    {
        None,

        FollowToUnit = 5,
        EscortUnit = 6,
        GuidToPlace = 7,
        KillUnit = 8,
        TakeItem = 20,
    }
}
