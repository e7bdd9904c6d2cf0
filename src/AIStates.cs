/*
 * Lists unit AI states, numbered in bands: player at 0, idle states from 10, attack states from
 * 110, guiding and escort from 210.
 */
namespace Milelix.Rpg
{
    public enum AIStates
    {
        Player = 0,

        RatAIIdleRandomWalk = 10,
        SpiderAIIdleRandomWalk = 20,
        PeopleAIIdle = 30,

        RatAIAttack = 110,
        SpiderAIAttack = 120,
        PeopleAIAttack = 130,

        GuidToPlace = 210,
        EscortUnit = 215
    }
}
