/*
 * Holds the saved list of town buildings. It finds buildings by type or by config, creates the
 * starting set from the gameplay settings, and runs every building's production check through
 * Update. The serialization hooks pass through to each building.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Milelix.Rpg
{
    [Serializable]
    public class TownState : ISerializable
    {
        public List<BuildingState> Buildings = new List<BuildingState>();

        /// <summary>
        /// Returns the first warehouse in the list, or null if there is none; production output and
        /// shop rewards read this.
        /// </summary>
        [JsonIgnore]
        public BuildingState Warehouse => Buildings.FirstOrDefault(x => x.Config.Type == BuildingTypes.Warehouse);
        [JsonIgnore]
        public BuildingState Marketplace => Buildings.FirstOrDefault(x => x.Config.Type == BuildingTypes.Marketplace);

        public BuildingState GetBuilding(BuildingConfig config)
        {
            return Buildings.FirstOrDefault(x => x.Config == config);
        }
        
        public static TownState Create()
        {
            var result = new TownState();

            foreach (BuildingConfig config in GameplaySettings.I.PlayerTown.Buildings)
            {
                result.Buildings.Add(new BuildingState(config));
            }

            return result;
        }

        /// <summary>
        /// Each call lets every building run its overdue production cycles.
        /// </summary>
        public void Update()
        {
            foreach (BuildingState building in Buildings)
            {
                building.Check();
            }
        }

        public void OnBeforeSerialize()
        {
            foreach (BuildingState building in Buildings)
            {
                building.OnBeforeSerialize();
            }
        }

        public void OnAfterDeserialize()
        {
            foreach (BuildingState building in Buildings)
            {
                building.OnAfterDeserialize();
            }
        }
    }
}
