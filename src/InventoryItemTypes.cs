/*
 * Broad item categories, food and equipment, with None as the default value.
 */
namespace Milelix.Rpg
{
    public enum InventoryItemTypes
    {
        None,
        Food,
        Equipment
    }
}
