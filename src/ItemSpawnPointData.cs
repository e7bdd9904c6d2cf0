/*
 * Item spawn point whose Spawn creates an item object state with the world's next id, converting
 * the stored Euler angles to a rotation. It requires Logic.GameState.World to be set.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [System.Serializable]
    public class ItemSpawnPointData : SpawnPointData
    {
        public InventoryItemConfig InventoryItemConfig;
        public override VisibleObjectConfig Config => InventoryItemConfig;

        public override VisibleObjectState Spawn()
        {
            return new ItemObjectState(Logic.GameState.World.GetNextId(), InventoryItemConfig, Position, Quaternion.Euler(Angles));
        }
    }
}
