/*
 * Kinds of town buildings; warehouses and marketplaces get their own handling in the building UI.
 */
namespace Milelix.Rpg
{
    public enum BuildingTypes
    {
        Production,
        Warehouse,
        Marketplace
    }
}
