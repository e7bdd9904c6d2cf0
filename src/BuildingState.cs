/*
 * Keeps the saved state of one town building and runs its periodic production. StartProductionTime
 * set to DateTime.MaxValue means idle. Otherwise, one cycle is due once EndProductionTime has
 * passed. Check drives the cycle, and ExecuteAction rolls item spawns into the work container.
 * Production buildings put their output into the town warehouse's container instead of their own.
 * Config is not serialized: it is rebuilt from ConfigId in OnAfterDeserialize.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Milelix.Rpg
{
    [Serializable]
    public class BuildingState : IContainer, ISerializable
    {
        [JsonIgnore]
        public BuildingConfig Config { get; private set; }
        /// <summary>
        /// Warehouses scale the level's weight limit by the purchased warehouse multiplier; every
        /// other type uses the level limit unchanged.
        /// </summary>
        [JsonIgnore]
        public float MaxContainerWeight => Config.Type == BuildingTypes.Warehouse 
            ? LevelData.MaxInventoryWeight * Logic.Shop.GetGameplayMultiplier(GameplayMultiplierTypes.WarehouseInventoryMultiplier) 
            : LevelData.MaxInventoryWeight;
        [JsonIgnore]
        public string Name => Config.name;
        [JsonIgnore]
        public bool FreeMode => Config.Type != BuildingTypes.Marketplace;
        [JsonIgnore]
        public BuildingLevelData LevelData => Config.Levels[Level];
        /// <summary>
        /// A production building can work only while the warehouse container still has room for
        /// more weight; other types can always work.
        /// </summary>
        [JsonIgnore]
        public bool CanWork => Config.Type != BuildingTypes.Production 
                               || WorkContainerData.MaxContainerWeight > WorkContainerData.InventoryWeight;

        [JsonIgnore]
        public bool NeedExecuteAction => EndProductionTime <= Logic.GameState.Now;
        [JsonIgnore]
        public ContainerData WorkContainerData => Config.Type == BuildingTypes.Production 
            ? Logic.GameState.Town.Warehouse.ContainerData
            : ContainerData;

        public int ConfigId;
        public int Level;
        public DateTime StartProductionTime;
        public ContainerData ContainerData;

        [JsonIgnore] public DateTime EndProductionTime
        {
            get
            {
                // Example: an interval of 60 with a production multiplier of 2 gives 30 seconds.
                // The MaxValue sentinel is returned unchanged, which keeps idle buildings from
                // ever being due.
                float seconds = LevelData.UpdateInterval;
                if (Config.Type == BuildingTypes.Production)
                {
                    seconds /= Logic.Shop.GetGameplayMultiplier(GameplayMultiplierTypes.TownProductionMultiplier);
                }
                return StartProductionTime == DateTime.MaxValue ? StartProductionTime : StartProductionTime.AddSeconds(seconds);
            }
        }

        public BuildingState() { }
        public BuildingState(BuildingConfig config)
        {
            Config = config;
            // Starts idle; Check starts the timer once the building can work.
            StartProductionTime = DateTime.MaxValue;
            ContainerData = new ContainerData(this);

            // A marketplace is stocked at once, without waiting for the first cycle.
            if (Config.Type == BuildingTypes.Marketplace)
            {
                ExecuteAction();
            }
        }

        public void Check()
        {
            // Warehouses do not produce, so their timer is never touched.
            if (Config.Type == BuildingTypes.Warehouse)
            {
                return;
            }
            
            var now = Logic.GameState.Now; 

            if (!CanWork) StartProductionTime = DateTime.MaxValue;
            else if (StartProductionTime == DateTime.MaxValue)
            {
                StartProductionTime = now;
            }

            const int MAX_RETRIES = 3;
            // Runs at most three overdue cycles per call. Example: a 60-second interval that
            // started 10 minutes ago runs three cycles, which moves the start forward by 180
            // seconds. The building is still behind, so the start is reset to now and the rest of
            // the backlog is dropped.
            for (int i = 0; NeedExecuteAction; i++)
            {
                ExecuteAction();

                if (i >= MAX_RETRIES - 1)
                {
                    if (!NeedExecuteAction)
                    {
                        break;
                    }
                        
                    StartProductionTime = now;
                    break;
                }
            }
        }

        public void ExecuteAction()
        {
            if (Config.Type == BuildingTypes.Marketplace)
            {
                // A marketplace replaces its whole stock each cycle instead of adding to it.
                WorkContainerData.Clear();
            }
            
            for (int k = 0; k < LevelData.SpawnChanceData.Length; k++)
            {
                ItemChance itemChance = LevelData.SpawnChanceData[k];

                // An entry is rolled only when Random.value does not exceed Chance, so a Chance of
                // 0.3 passes about 30 percent of the time.
                if (itemChance.Chance < UnityEngine.Random.value)
                {
                    continue;
                }

                // The integer Range excludes its upper bound, hence the +1 to allow MaxCount
                // itself.
                int count = UnityEngine.Random.Range(itemChance.MinCount, itemChance.MaxCount + 1);

                WorkContainerData.TryModify(itemChance.ItemConfig, count, false);
            }

            // Moves the start forward by exactly one interval, not to now, so missed cycles stay
            // due for the next loop in Check.
            StartProductionTime = EndProductionTime;
    	}

        public void OnBeforeSerialize()
        {
            ConfigId = Config.Id;
            ContainerData.OnBeforeSerialize();
        }

        public void OnAfterDeserialize()
        {
            Config = ConfigRoster.I.TryGet<BuildingConfig>(ConfigId);
            // The back-reference from the container is not serialized and has to be restored
            // before the container itself is restored.
            ContainerData.Container = this;
            ContainerData.OnAfterDeserialize();
       	}
    }
}
