/*
 * Serializable unit and item spawn lists built on an abstract base that carries position, Euler
 * angles, a config and a Spawn factory. AllSpawns and CreateStates yield units first and then
 * items. CreateStates is lazy, so each enumeration calls Spawn again and produces new states.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    [System.Serializable]
    public class SpawnData
    {
        public List<UnitSpawnPointData> Units;
        public List<ItemSpawnPointData> Items;

        public IEnumerable<SpawnPointData> AllSpawns => Units.Concat<SpawnPointData>(Items);

        public IEnumerable<(SpawnPointData spawn, int index)> AllSpawnsWithIndex
        {
            get
            {
                // The index restarts at zero for items, so it gives a position within its own
                // list, not within AllSpawns.
                for (var i = 0; i < Units.Count; i++) 
                    yield return (Units[i], i);

                for (var i = 0; i < Items.Count; i++)
                    yield return (Items[i], i);
            }
        }

        public IEnumerable<VisibleObjectState> CreateStates()
        {
            foreach (var spawn in AllSpawns)
                yield return spawn.Spawn();
        }
    }
    public abstract class SpawnPointData
    {
        public Vector3 Position;
        public Vector3 Angles;

        public abstract VisibleObjectConfig Config { get; }
        public abstract VisibleObjectState Spawn();
    }
}
