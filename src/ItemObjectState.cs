/*
 * A single inventory item lying in the world. A unit can only pick it up, and it asks to be
 * respawned once the world no longer contains it.
 */
using Newtonsoft.Json;
using UnityEngine;

namespace Milelix.Rpg
{
	public class ItemObjectState : VisibleObjectState
	{
		[JsonIgnore]
		public InventoryItemConfig InventoryItemConfig { get; private set; }

		[JsonIgnore]
		public override bool NeedRespawn { get { return !Logic.GameState.World.CheckObjectExisting(this); } }

		public ItemObjectState()
		{
		}

		public ItemObjectState(ulong id, InventoryItemConfig inventoryItemConfig, Vector3 position, Quaternion rotation) : base(id, inventoryItemConfig, position, rotation)
		{
			InventoryItemConfig = inventoryItemConfig;
		}

		public override void OnAfterDeserialize()
		{
			base.OnAfterDeserialize();
			// The typed config is not saved; it is recovered from the base config, and it is null
			// if that config is not an item.
			InventoryItemConfig = VisibleObjectConfig as InventoryItemConfig;
		}

		public override UnitActionTypes GetPossibleAction(UnitState unit)
		{
			return UnitActionTypes.PickUp;
		}
	}
}
