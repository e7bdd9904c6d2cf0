/*
 * Serialized building definition: a type plus an array of levels. Each level holds an upgrade
 * cost, item spawn chances, a maximum inventory weight and an update interval.
 */
using UnityEngine;
using UnityEngine.Serialization;

namespace Milelix.Rpg
{
    [System.Serializable]
    public class BuildingLevelData
    {
        public InventoryItemStack[] UpgradeCost;
        /// <summary>
        /// The attribute lets assets saved under the earlier field name load into SpawnChanceData.
        /// </summary>
        [FormerlySerializedAs("MarketSpawnChanceData")]
        public ItemChance[] SpawnChanceData;
        public int MaxInventoryWeight;
        public float UpdateInterval = 600f;
    }

    [CreateAssetMenu(fileName = "BuildingConfig", menuName = "RpgBase/BuildingConfig")]
    public class BuildingConfig : EntityConfig
    {
        public BuildingTypes Type;
        public BuildingLevelData[] Levels;
    }
}
