/*
 * Names of gameplay multipliers for inventories, town production and night vision.
 */
namespace Milelix.Rpg
{
    public enum GameplayMultiplierTypes
    {
        PlayerInventoryMultiplier,
        WarehouseInventoryMultiplier,
        TownProductionMultiplier,
        NightVision,
    }
}
