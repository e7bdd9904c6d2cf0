/*
 * Lighting areas: bit 0 of the value marks light versus dark, and bit 1 marks closed versus open.
 */
namespace Milelix.Rpg
{
    public enum LightingAreaTypes
    {
        OpenDarkArea = 0,
        OpenLightArea = 1,
        ClosedDarkArea = 2,
        ClosedLightArea = 3
    }
}
