/*
 * Unit parameters numbered in bands: melee attack values in the 20s, ranged in the 30s and at 50,
 * protection in the 60s, then inventory, vision, level, energy maximums and energy cooldowns.
 */
namespace Milelix.Rpg
{
    //Parameters
    public enum DependedParameters
    {
        MaxHealth = 0,
        
        //Melee
        KickAttackStopping = 20,

        /// <summary>
        /// Cutting, crushing, stabbing, stopping and poison keep the same order in the melee,
        /// ranged and protection bands. Each kind therefore sits at the same offset from its band
        /// start.
        /// </summary>
        MeleeAttackCutting = 21,
        MeleeAttackCrushing = 22,
        MeleeAttackStabbing = 23,
        MeleeAttackStopping = 24,
        MeleeAttackPoison = 25,
        
        MeleeAttackAngle = 29,
        MeleeAttackDist = 30,

        //Range
        RangeAttackCutting = 31,
        RangeAttackCrushing=32,
        RangeAttackStabbing=33,
        RangeAttackStopping=34,
        RangeAttackPoison=35,

        RangeAttackDist=50,

        //Protection
        ProtectionCutting=60,
        ProtectionCrushing=61,
        ProtectionStabbing=62,
        ProtectionStopping=63,
        ProtectionPoison=64,

        //Inventory
        InventoryMaxWeight = 70,

        VisionLightDist=80,
        VisionDarkDist=81,

        Level=90,

        /// <summary>
        /// Energy maximums at 110 to 112 and cooldowns at 120 to 122 both follow the simple, power,
        /// kick order.
        /// </summary>
        SimpleAttackEnergyMax=110,
        PowerAttackEnergyMax=111,
        KickAttackEnergyMax=112,
        
        SimpleAttackEnergyCoolDown=120,
        PowerAttackEnergyCoolDown=121,
        KickAttackEnergyCoolDown=122
    }
}
