/*
 * Tracks how many of each item a container holds, keeps a cached total weight, and checks every
 * change against the held counts and the owning container's weight limit. Changes go through
 * TryModify, which asks CanModify first unless forced, applies the delta, recalculates the weight
 * and raises OnChanged. For saving, OnBeforeSerialize flattens the counts into InvData keyed by
 * item id, and OnAfterDeserialize rebuilds them by looking each id up in ConfigRoster. Container
 * has to be set before MaxContainerWeight or any unforced positive change is used.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Milelix.Rpg
{
	[Serializable]
	public class ContainerData : ISerializable
	{
		[JsonIgnore]
		private Dictionary<InventoryItemConfig, int> _inventory = new Dictionary<InventoryItemConfig, int>();
		/// <summary>
		/// Saved form of the counts, keyed by item id; it is rebuilt only in OnBeforeSerialize, so
		/// between saves it can lag behind the live counts.
		/// </summary>
		public Dictionary<int, int> InvData = new Dictionary<int, int>();

		[JsonIgnore]
		public float InventoryWeight { get; private set; }

		[JsonIgnore]
		public IContainer Container { get; set; }

		[JsonIgnore]
		public float MaxContainerWeight { get { return Container.MaxContainerWeight; } }

		public event System.Action OnChanged;

		public ContainerData()
		{
		}

		public ContainerData(IContainer container)
		{
			Container = container;
		}

		public void Clear()
		{
			_inventory.Clear();
			RecalculateInventoryWeight();
			OnChanged?.Invoke();
		}

		/// <summary>
		/// Forcing skips both the deficit and weight checks. A forced count of 3 with delta -5
		/// becomes -2 and the entry is dropped, so counts never stay at zero or below. A zero delta
		/// on an absent item adds and then removes the entry but still raises OnChanged.
		/// </summary>
		public ContainerModifyResult TryModify(InventoryItemConfig item, int deltaCount, bool force = false)
		{
			if (!force)
			{
				ContainerModifyResult result = CanModify(item, deltaCount);
				if (result != ContainerModifyResult.Successfully)
				{
					return result;
				}
			}
			if (!_inventory.ContainsKey(item))
			{
				_inventory.Add(item, 0);
			}
			_inventory[item] += deltaCount;
			if (_inventory[item] <= 0)
			{
				_inventory.Remove(item);
			}
			RecalculateInventoryWeight();
			OnChanged?.Invoke();
			return ContainerModifyResult.Successfully;
		}

		public ContainerModifyResult TryModify(InventoryItemStack inventoryItemStack, bool force = false)
		{
			return TryModify(inventoryItemStack.ItemConfig, inventoryItemStack.Count, force);
		}

		public ContainerModifyResult TryModify(IEnumerable<InventoryItemStack> values, bool force = false)
		{
			if (!force)
			{
				ContainerModifyResult result = CanModify(values);
				if (result != ContainerModifyResult.Successfully)
				{
					return result;
				}
			}
			foreach (InventoryItemStack itemStack in values.OrderByDescending(x => x.Count))
			{
				// The whole batch was checked above, so each stack is applied with force; one
				// failing stack cannot leave the batch half applied. Additions go first, so no
				// entry is dropped at zero midway.
				TryModify(itemStack, true);
			}
			return ContainerModifyResult.Successfully;
		}

		/// <summary>
		/// Checks run in a fixed order: null item gives Error, zero delta gives Successfully, then
		/// deficit, then overload. With weight 8, max 10, item weight 1.5 and delta 2, 8 + 3 = 11
		/// exceeds 10, so the result is Overload; landing exactly on the limit is allowed.
		/// </summary>
		public ContainerModifyResult CanModify(InventoryItemConfig item, int deltaCount)
		{
			if (item == null)
			{
				Debug.LogWarning("TryModify null item");
				return ContainerModifyResult.Error;
			}
			if (deltaCount == 0)
			{
				return ContainerModifyResult.Successfully;
			}
			if (deltaCount < 0 && (-deltaCount) > GetCount(item))
			{
				return ContainerModifyResult.Deficit;
			}
			if (deltaCount > 0 && InventoryWeight + item.Weight * deltaCount > MaxContainerWeight)
			{
				return ContainerModifyResult.Overload;
			}
			return ContainerModifyResult.Successfully;
		}

		/// <summary>
		/// Stacks of the same item are netted before checking, so +3 and -2 of one item count as
		/// +1. Weight is tested only on the net total, so removing heavy items in a batch can make
		/// room for items added in the same batch.
		/// </summary>
		public ContainerModifyResult CanModify(IEnumerable<InventoryItemStack> values)
		{
			Dictionary<InventoryItemConfig, int> diffCountDictionary = new Dictionary<InventoryItemConfig, int>();
			foreach (InventoryItemStack itemStack in values)
			{
				if (!diffCountDictionary.ContainsKey(itemStack.ItemConfig))
				{
					diffCountDictionary.Add(itemStack.ItemConfig, 0);
				}
				diffCountDictionary[itemStack.ItemConfig] += itemStack.Count;
			}
			float diffCountWeight = 0;
			foreach (var kvp in diffCountDictionary)
			{
				// Each netted removal is checked against the held count before any weight is
				// considered, so a deficit wins over an overload.
				if (kvp.Value < 0 && (-kvp.Value) > GetCount(kvp.Key))
				{
					return ContainerModifyResult.Deficit;
				}
				diffCountWeight += kvp.Key.Weight * kvp.Value;
			}
			if (diffCountWeight > 0 && InventoryWeight + diffCountWeight > MaxContainerWeight)
			{
				return ContainerModifyResult.Overload;
			}
			return ContainerModifyResult.Successfully;
		}

		/// <summary>
		/// Lazy iterator over the live dictionary; changing the container while it is being
		/// enumerated makes the dictionary throw InvalidOperationException.
		/// </summary>
		public IEnumerable<InventoryItemStack> GetInventory()
		{
			foreach (var kvp in _inventory)
			{
				yield return new InventoryItemStack { ItemConfig = kvp.Key, Count = kvp.Value };
			}
		}

		public int GetCount(InventoryItemConfig item)
		{
			if (!_inventory.ContainsKey(item))
			{
				return 0;
			}
			return _inventory[item];
		}

		private void RecalculateInventoryWeight()
		{
			InventoryWeight = 0;
			foreach (var kvp in _inventory)
			{
				InventoryWeight += kvp.Key.Weight * kvp.Value;
			}
		}

		public void OnBeforeSerialize()
		{
			InvData = new Dictionary<int, int>();
			foreach (InventoryItemStack itemStack in GetInventory())
			{
				// If two configs share an id, only the first one enumerated is saved.
				if (!InvData.ContainsKey(itemStack.ItemConfig.Id) && itemStack.Count > 0)
				{
					InvData.Add(itemStack.ItemConfig.Id, itemStack.Count);
				}
			}
		}

		public void OnAfterDeserialize()
		{
			_inventory = new Dictionary<InventoryItemConfig, int>();
			foreach (var kvp in InvData)
			{
				InventoryItemConfig itemConfig = ConfigRoster.I.TryGet<InventoryItemConfig>(kvp.Key);
				int count = kvp.Value;

				// Ids that no longer resolve to a config and non-positive counts are dropped
				// silently.
				if (itemConfig == null || count <= 0)
				{
					continue;
				}
				_inventory.Add(itemConfig, count);
			}
			// Weight is refreshed here but OnChanged is not raised.
			RecalculateInventoryWeight();
		}
	}
}
