/*
 * Where a unit is physically: on the ground, in the air, on the water or under it.
 */
namespace Milelix.Rpg
{
    public enum PhysicSurfaceTypes
    {
        OnGround,
        InAir,
        OnWater,
        UnderWater,
    }
}
