/*
 * Central list of all entity configs, reached through BootConfig. It finds configs by numeric id
 * and turns elapsed time into a stack of gold coins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "ConfigRoster", menuName = "RpgBase/ConfigRoster")]
    public class ConfigRoster : ScriptableObject
    {
        public static ConfigRoster I
        {
            get { return BootConfig.I.ConfigRoster; }
        }

        public InventoryItemConfig GoldCoin;
        public EntityConfig[] AllGameConfigs;
        public float OneGoldSecondsCurrency = 2 * 60;
        public float OneGoldInRubleCurrency = 0.01f;

        /// <summary>
        /// Finds the first config with a matching id. Logs an error and returns null when none is
        /// found or it is of another type.
        /// </summary>
        public T TryGet<T>(int id) where T : EntityConfig
        {
            // With FirstOrDefault followed by as T, an id that belongs to a config of another type
            // also yields null. With duplicate ids, only the first match is considered.
            var result = AllGameConfigs.FirstOrDefault(x => x.Id == id) as T;
            if (result == null)
            {
                Debug.LogError($"Unknown Config ID {id}; {typeof(T).Name}");
            }

            return result;
        }

        public InventoryItemStack ConvertTimeToGold(TimeSpan time)
        {
            var totalSeconds = time.TotalSeconds;
            int gold;
            // Gold is counted in whole units per OneGoldSecondsCurrency seconds and truncated.
            // With the default of 120, a span of 300 seconds gives 2 gold and anything under 120
            // gives 0; negative spans also fall here and give 0.
            if (totalSeconds < OneGoldSecondsCurrency)
            {
                gold = 0;
            }
            else
            {
                gold = (int) (totalSeconds / OneGoldSecondsCurrency);
            }
            
            return new InventoryItemStack() { ItemConfig = GoldCoin, Count = gold };
        }


        /// <summary>
        /// Returns the smallest id from nextId upward that no config uses, restarting the scan with
        /// nextId + 1 on each hit. For example, ids {1, 2, 4} give 3. Recursion depth grows with
        /// the run of consecutive taken ids.
        /// </summary>
        private int GetNextId(IEnumerable<EntityConfig> configs, int nextId = 1)
        {
            foreach (var config in configs)
            {
                if (config.Id == nextId)
                    return GetNextId(configs, nextId + 1);
            }

            return nextId;
        }
    }
}
