/*
 * Changing per-unit values: current health, experience and the three attack energies.
 */
namespace Milelix.Rpg
{
    public enum  SpecificParameters
    {
        CurrentHealth = 0,

        Experience=10,

        SimpleAttackEnergy=30,
        PowerAttackEnergy=31,
        KickAttackEnergy=32
    }
}
