/*
 * Records one region respawn: its config, when it recovers, its level and the objects it spawned.
 * The config and objects are saved as ids. A load needs the two-argument OnAfterDeserialize, which
 * looks the config up again and relinks the objects by id.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Milelix.Rpg
{
	public class RegionSpawnState : ISerializable
	{
		public double RespawnTime;
		public int Level;
		public List<ulong> StatesIdData;
		public int ConfigId;

		[JsonIgnore]
		public RegionRespawn Config;

		[JsonIgnore]
		public List<VisibleObjectState> States;

		public static RegionSpawnState Create(RegionRespawn config, double time, IEnumerable<VisibleObjectState> states, int level)
		{
			return new RegionSpawnState
			{
				Config = config,
				RespawnTime = time + config.RecoveryIntervalSeconds,
				States = states.ToList(),
				Level = level
			};
		}

		public RegionSpawnState()
		{
		}

		public void OnBeforeSerialize()
		{
			ConfigId = Config.Id;
			StatesIdData = new List<ulong>();
			foreach (VisibleObjectState state in States)
			{
				StatesIdData.Add(state.Id);
			}
		}

		public void OnAfterDeserialize()
		{
		}

		/// <summary>
		/// States keep the order of the visible list followed by the unit list, not the saved
		/// order. Saved ids that match no passed state are left out.
		/// </summary>
		public void OnAfterDeserialize(List<VisibleObjectState> visibleStatesData, List<UnitState> unitStatesData)
		{
			Config = BootConfig.I.World.WorldGameObject.SpawnConfig.Get(ConfigId, Level);
			States = new List<VisibleObjectState>();
			foreach (VisibleObjectState state in visibleStatesData.Concat(unitStatesData))
			{
				if (StatesIdData.Contains(state.Id))
				{
					States.Add(state);
				}
			}
			OnAfterDeserialize();
		}
	}
}
