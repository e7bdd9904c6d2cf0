/*
 * Consumable item that changes unit parameters when eaten. TryUseByUnit does nothing if the food
 * heals and health is already full, or if eating is not available. Otherwise it starts an eating
 * action, applies every modifier at once and, for the player only, removes one item from the
 * inventory.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "FoodConfig", menuName = "RpgBase/Inventory/Food/FoodConfig")]
    public class FoodConfig : InventoryItemConfig
    {
        public UnitSpecificParameterModifier[] Modifiers;

        public override InventoryItemTypes Type => InventoryItemTypes.Food;

        public override void TryUseByUnit(UnitState unit)
        {
            // If any modifier adds to CurrentHealth while health is at or above MaxHealth, the
            // method returns and the item is kept.
            foreach (var modifier in Modifiers)
            {
                if (modifier.Type == SpecificParameters.CurrentHealth)
                {
                    if (unit.GetParameter(SpecificParameters.CurrentHealth) >= unit.GetParameter(DependedParameters.MaxHealth))
                        return;
                }
            }


            if (unit.IsActionAvailable(UnitActionTypes.Eating) == false)
                return;

            unit.InitRandomAction(UnitActionTypes.Eating);
            foreach (var modifier in Modifiers)
            {
                unit.AddParameter(modifier.Type, modifier.AdditionalValue);
            }

            // Only the player's inventory loses an item; NPCs eat without one being removed here.
            if (unit.UnitConfig.IsPlayer)
            {
                unit.ContainerData.TryModify(this, -1, false);
            }
        }
    }
}
