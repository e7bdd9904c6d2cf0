/*
 * Base for wearable items. Subclasses fix the slot type, and using the item toggles it on the
 * unit.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public abstract class HumanoidEquipConfig : InventoryItemConfig
    {
        public UnitParameterModifier[] Modifiers;
        
        public float Health = 50;

        public HumanoidEquipConfig[] CompatibleShells;

        public abstract EquipType EquipType { get; }

        public override InventoryItemTypes Type => InventoryItemTypes.Equipment;

        /// <summary>
        /// Use is a three-way choice. A unit that is not in the Idle fighting state only gets an
        /// action back to idle on this call. An equipped item is removed. Otherwise the item is
        /// equipped.
        /// </summary>
        public override void TryUseByUnit(UnitState unit)
        {
            if (unit.FightingState != UnitFightingStates.Idle)
            {
                unit.InitRandomAction(unit.GetFightingToIdleAction());
                return;
            }

            if (unit.IsEquipped(this))
            {
                unit.TryUnEquip(this);
                return;
            }

            unit.TryEquip(this);
        }
    }
}
