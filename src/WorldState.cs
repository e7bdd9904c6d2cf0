/*
 * Holds the runtime world. Units and other visible objects are kept in separate dictionaries by
 * id. Region spawn groups are keyed by region id, and the add and remove events announce changes.
 * Ids below 1000 are reserved, with 0 for the main player, and new ids count up from NextIdData.
 * For saving, the dictionaries are copied into lists, and loading rebuilds them from those lists.
 * Regions are linked to their loaded objects and are dropped if their config can no longer be
 * found.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Milelix.Rpg
{
    public class WorldState : ISerializable
    {
        public const ulong MainPlayerId = 0;
        const ulong ReservedIds = 1000;

        public ulong NextIdData = ReservedIds;
        /// <summary>
        /// World clock that respawn times are compared against; it starts at 400.
        /// </summary>
        public double CurrentTime = 400;

        public List<UnitState> UnitStatesData;
        public List<VisibleObjectState> VisibleStatesData;
        public List<RegionSpawnState> RegionStatesData;
        [JsonIgnore]
        public Dictionary<int, RegionSpawnState> RegionsSpawn { get; private set; } = new Dictionary<int, RegionSpawnState>();
        [JsonIgnore]
        private Dictionary<ulong, UnitState> _unitsDict = new Dictionary<ulong, UnitState>();
        [JsonIgnore]
        private Dictionary<ulong, VisibleObjectState> _visibleDict = new Dictionary<ulong, VisibleObjectState>();

        public event Action<VisibleObjectState> OnAddObject;
        public event Action<VisibleObjectState> OnRemoveObject;

        /// <summary>
        /// Null while no unit with the main player id has been added.
        /// </summary>
        [JsonIgnore]
        public UnitState PlayerUnit => _unitsDict.ContainsKey(MainPlayerId) ? _unitsDict[MainPlayerId] : null;

        public ulong GetNextId()
        {
            // Returns the current value and then increments, so the first call gives 1000.
            return NextIdData++;
        }

        [JsonIgnore]
        public IEnumerable<UnitState> AllUnits => _unitsDict.Values;
        [JsonIgnore]
        public IEnumerable<VisibleObjectState> AllStaticVisible => _visibleDict.Values;

        public bool CheckNeedRespawn(RegionRespawn region, out RegionSpawnState regionSpawnState)
        {
            regionSpawnState = null;

            if (!RegionsSpawn.ContainsKey(region.Id))
            {
                return false;
            }

            RegionSpawnState state = RegionsSpawn[region.Id];

            // A recovery interval of zero or less turns respawning off for the region; otherwise,
            // nothing happens before the region's respawn time.
            if (state.Config.RecoveryIntervalSeconds <= 0.0f || state.RespawnTime > CurrentTime)
            {
                return false;
            }

            // Regions do not respawn while the player is standing inside them.
            if (state.Config.RegionArea.Contains(PlayerUnit.Position))
            {
                return false;
            }
            
            var deathCount = 0;

            foreach (var visibleObjectState in state.States)
            {
                if (visibleObjectState.NeedRespawn)
                {
                    deathCount++;
                }
            }

            // Example: 4 of 10 objects needing respawn gives 0.4, which is below a limit of 0.5,
            // so the region is not respawned.
            if (deathCount / (float)state.States.Count < state.Config.NeedRespawnPercentLimit)
            {
                return false;
            }
            
            regionSpawnState = state;

            return true;
        }

        public void Respawn(IEnumerable<VisibleObjectState> states, RegionRespawn region, int level)
        {
            // Every object from the region's previous spawn is removed first, which raises
            // OnRemoveObject for each one.
            if (RegionsSpawn.ContainsKey(region.Id))
            {
                foreach (var state in RegionsSpawn[region.Id].States)
                {
                    Remove(state);
                }
                RegionsSpawn.Remove(region.Id);
            }

            // The new group records CurrentTime, which the region's later respawn timing builds
            // on.
            RegionSpawnState regionSpawnState = RegionSpawnState.Create(region, CurrentTime, states, level);
            
            foreach (VisibleObjectState state in regionSpawnState.States)
            {
                Add(state);
            }

            RegionsSpawn.Add(region.Id, regionSpawnState);
        }

        public void Add(VisibleObjectState visibleObjectState)
        {
            if (visibleObjectState is UnitState unitState)
            {
                // Adding an existing id replaces the stored object, and OnAddObject is still
                // raised.
                _unitsDict[unitState.Id] = unitState;
            }
            else
            {
                _visibleDict[visibleObjectState.Id] = visibleObjectState;
            }
            OnAddObject?.Invoke(visibleObjectState);
        }

        public void Remove(VisibleObjectState visibleObjectState)
        {
            if (visibleObjectState is UnitState unitState)
            {
                _unitsDict.Remove(unitState.Id);
            }
            else
            {
                _visibleDict.Remove(visibleObjectState.Id);
            }
            // Raised even when the id was not stored.
            OnRemoveObject?.Invoke(visibleObjectState);
        }

        public bool CheckObjectExisting(VisibleObjectState visibleObjectState)
        {
            // Looks only at non-unit objects; a unit always returns false here.
            return _visibleDict.ContainsKey(visibleObjectState.Id);
        }

        public void OnBeforeSerialize()
        {
            // The lists are rebuilt on every save, so objects removed since the last save are not
            // written.
            UnitStatesData = new List<UnitState>();
            foreach (UnitState unitState in AllUnits)
            {
                unitState.OnBeforeSerialize();
                UnitStatesData.Add(unitState);
            }

            VisibleStatesData = new List<VisibleObjectState>();
            foreach (VisibleObjectState visibleObjectState in AllStaticVisible)
            {
                visibleObjectState.OnBeforeSerialize();
                VisibleStatesData.Add(visibleObjectState);
            }

            RegionStatesData = new List<RegionSpawnState>();
            foreach (RegionSpawnState state in RegionsSpawn.Values)
            {
                state.OnBeforeSerialize();
                RegionStatesData.Add(state);
            }
        }

        public void OnAfterDeserialize()
        {
            _unitsDict = new Dictionary<ulong, UnitState>();
            foreach (UnitState unitState in UnitStatesData)
            {
                unitState.OnAfterDeserialize();
                // Dictionary.Add throws if the saved data holds two units with the same id.
                _unitsDict.Add(unitState.Id, unitState);
            }

            _visibleDict = new Dictionary<ulong, VisibleObjectState>();
            foreach (VisibleObjectState visibleObjectState in VisibleStatesData)
            {
                visibleObjectState.OnAfterDeserialize();
                _visibleDict.Add(visibleObjectState.Id, visibleObjectState);
            }

            RegionsSpawn = new Dictionary<int, RegionSpawnState>();
            foreach (RegionSpawnState state in RegionStatesData)
            {
                // Regions get the loaded object lists so they can link to those objects.
                state.OnAfterDeserialize(VisibleStatesData, UnitStatesData);
                // A region whose config can no longer be found is left out and will not respawn.
                if (state.Config != null)
                {
                    RegionsSpawn.Add(state.Config.Id, state);
                }
            }
        }
    }
}
