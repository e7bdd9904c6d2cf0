/*
 * Input buttons read by the UI and controllers, with fixed values from 0 to 11.
 */
namespace Milelix.Rpg
{
    public enum ButtonTypes
    {
        Jump = 0,
        SimpleAttack = 1,
        PowerAttack = 2,
        KickAttack = 3,

        SwitchToIdle=4,
        SwitchToMelee = 5,
        SwitchToRange=6,

        Tab=7, Accept=8, Cancel=9,

        DodgeLeft = 10,
        DodgeRight=11,
    }
}
