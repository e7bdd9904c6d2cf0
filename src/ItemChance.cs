/*
 * Serializable entry giving an item config together with a chance value and minimum and maximum
 * counts.
 */
namespace Milelix.Rpg
{
    [System.Serializable]
    public class ItemChance
    {
        public InventoryItemConfig ItemConfig;
        public float Chance;
        public int MinCount;
        public int MaxCount;
    }
}
