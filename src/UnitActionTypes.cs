/*
 * Unit actions grouped in numeric bands: attacks from 20, dodges from 60, movement and landing
 * from 100, weapon switches from 121, hits from 160, blocks from 200, and item, eating and dialog
 * actions above 220.
 */
namespace Milelix.Rpg
{
    public enum UnitActionTypes
    {
        None,

        SimpleAttackOneHand = 20,
        PowerAttackOneHand=21,

        SimpleAttackTwoHand=22,
        PowerAttackTwoHand=23,
        
        SimpleAttackBow=24,
        SimpleAttackCrossbow = 25,

        Kick=26,
        Punch=27,
        
        DodgeRight = 60,
        DodgeLeft=61,

        /// <summary>
        /// Without explicit values these follow DodgeLeft, so DodgeForward is 62 and DodgeBack is
        /// 63.
        /// </summary>
        DodgeForward,
        DodgeBack,

        Jump = 100,
        Landing=101, LandingHard=102,

        Climb=103, ClimbBig=104,

        ToUnderWater=105,
        
        IdleToMeleeFighting = 121,
        IdleToMeleeOneHand = 122,
        IdleToMeleeTwoHand=123,
        IdleToRangeBow=124,
        IdleToRangeCrossbow=125,

        MeleeFightingToIdle = 126,
        MeleeOneHandToIdle=127, 
        MeleeTwoHandToIdle=128,
        RangeBowToIdle=129,
        RangeCrossbowToIdle=130,

        Hit=160, BigHit = 161, FatalHit = 162,

        BlockBySword = 200, BlockByShield =201,

        PickUp=221, 
        Drop=222,

        Eating=225,

        DialogWithNpc=229,
    }
}
