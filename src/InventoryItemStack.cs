/*
 * Serializable pairing of an item config with a count, the stack form that the inventory extension
 * helpers read and produce.
 */
namespace Milelix.Rpg
{
    [System.Serializable]
    public class InventoryItemStack
    {
        public InventoryItemConfig ItemConfig;
        public int Count;
    }
}
