/*
 * Extension helpers that pick a random element and handle inventories held either as
 * InventoryItemStack sequences or as dictionaries from item config to count. TryModify is the only
 * mutator here: it adds or removes an amount and drops an entry once its count reaches zero.
 * ToStacks and ToDictionary convert between the two forms, and the cost and weight sums read
 * either form without changing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public static class ArrayExtensions
    {
        public static T GetRandom<T>(this IList<T> list)
        {
            // Unity's integer Random.Range excludes the upper bound, so the index falls in
            // 0..Count-1. On an empty list, index 0 is out of range and the indexer throws.
            var randomIndex = UnityEngine.Random.Range(0, list.Count);
            return list[randomIndex];
        }
        public static T GetRandom<T>(this IEnumerable<T> iEnumerable)
        {
            // Copies the sequence into an array so the IList overload can index it, which
            // enumerates the whole sequence on every call.
            return iEnumerable.ToArray().GetRandom();
        }
        
        public static int GetTotalCost(this IEnumerable<InventoryItemStack> inventoryItemStacks)
        {
            // Sums Price times Count over the stacks. For example, stacks of price 10 count 3 and
            // price 5 count 2 give 30 + 10 = 40.
            return inventoryItemStacks.Sum(x => x.ItemConfig.Price * x.Count);
        }
        public static int GetTotalCost(this Dictionary<InventoryItemConfig, int> inventory)
        {
            return inventory.Sum(x => x.Key.Price * x.Value);
        }
        public static int GetCount(this Dictionary<InventoryItemConfig, int> inventory, InventoryItemConfig config)
        {
            // An absent item reads as zero instead of throwing.
            if (!inventory.ContainsKey(config))
                return 0;
            return inventory[config];
        }
        public static bool TryModify(this Dictionary<InventoryItemConfig, int> inventory, InventoryItemConfig config, int delta)
        {
            // A zero delta succeeds and changes nothing.
            if (delta == 0)
                return true;
            
            // A positive delta always succeeds, either creating the entry or adding to the
            // existing count.
            if (delta > 0)
            {
                if (!inventory.ContainsKey(config))
                {
                    inventory.Add(config, delta);
                }
                else
                {
                    inventory[config] += delta;
                }

                return true;
            }

            // A removal fails and leaves the dictionary untouched when the item is absent or holds
            // too few. For example, a count of 3 with delta -5 returns false.
            if (!inventory.ContainsKey(config))
                return false;
            if (inventory[config] < -delta)
                return false;

            // Subtracting -delta removes the magnitude. For example, a count of 5 with delta -5
            // leaves 0, and the check below then deletes the key.
            inventory[config] -= -delta;
            if (inventory[config] <= 0)
            {
                inventory.Remove(config);
            }
            return true;
        }
        public static IEnumerable<InventoryItemStack> ToStacks(this Dictionary<InventoryItemConfig,int> inventory, bool revert = false)
        {
            // The projection is lazy, so it reads the dictionary when it is enumerated. With
            // revert set, every count is negated, e.g. 3 becomes -3.
            return inventory.Select(x => new InventoryItemStack()
            {
                ItemConfig = x.Key,
                Count = revert ? -x.Value : x.Value
            });
        }
        public static Dictionary<InventoryItemConfig, int> ToDictionary(this IEnumerable<InventoryItemStack> stacks)
        {
            // Enumerable.ToDictionary throws on a repeated ItemConfig, so duplicate stacks are not
            // merged.
            return stacks.ToDictionary(x => x.ItemConfig, y => y.Count);
        }
        
        
        public static float GetWeight(this IEnumerable<InventoryItemStack> stacks)
        {
            return stacks.Sum(x=>x.Count * x.ItemConfig.Weight);
        }

        /// <summary>
        /// Lazily yields every stack of the first sequence and then of the second, without merging
        /// stacks of the same item.
        /// </summary>
        public static IEnumerable<InventoryItemStack> Combine(this IEnumerable<InventoryItemStack> stacks,
            IEnumerable<InventoryItemStack> otherStacks)
        {
            foreach (var a in stacks)
                yield return a;
            foreach (var a in otherStacks)
                yield return a;
        }


    }
}
