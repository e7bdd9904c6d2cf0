/*
 * Base item asset with icon, price and weight. Its type is None, and using it does nothing unless
 * a subclass overrides TryUseByUnit.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class InventoryItemConfig : VisibleObjectConfig
    {
        public Sprite Icon;
        public int Price = 1;
        public float Weight = 1;

        public virtual InventoryItemTypes Type => InventoryItemTypes.None;

        public virtual void TryUseByUnit(UnitState unit)
        {
        }
    }
}
