/*
 * Unit spawn point that creates a unit state with the world's next id and fills its container from
 * the listed inventory stacks. It then adds each equipment piece to the container and equips it
 * only when that addition reports success.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [System.Serializable]
    public class UnitSpawnPointData : SpawnPointData
    {
        public UnitConfig UnitConfig;
        public HumanoidEquipConfig[] Equipments;
        public InventoryItemStack[] Inventory;

        public override VisibleObjectConfig Config => UnitConfig;

        public override VisibleObjectState Spawn()
        {
            var unitState = new UnitState(Logic.GameState.World.GetNextId(), UnitConfig, Position, Quaternion.Euler(Angles));
            foreach (var inventoryItemStack in Inventory)
            {
                unitState.ContainerData.TryModify(inventoryItemStack);
            }
            foreach (var equipConfig in Equipments)
            {
                // Equipment whose addition to the container does not succeed is skipped without
                // being equipped.
                if (unitState.ContainerData.TryModify(equipConfig, 1) == ContainerModifyResult.Successfully)
                {
                    unitState.TryEquip(equipConfig, true);
                }
            }
            return unitState;
        }
    }
}
