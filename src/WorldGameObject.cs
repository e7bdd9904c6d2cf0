/*
 * The scene root of a world: it links the world's configs and drives the world simulation.
 * InitialSpawn spawns the player with the fixed main-player ID, plus every region group whose
 * level is zero or below. Run does the same region spawning only for regions not yet recorded in
 * RegionsSpawn. It then starts a coroutine that advances the world controller once per physics
 * step, using the fixed time step.
 */
using System.Collections;
using UnityEngine;

namespace Milelix.Rpg
{
    public class WorldGameObject : MonoBehaviour
    {
        public LightingController LightingController;
        public WaterConfig WaterConfig;
        public SpawnConfig SpawnConfig;
        public ClimaticConfig ClimaticConfig;
        public NavigationConfig NavigationConfig;
        public Bounds Bounds;
        public Transform[] TeleportPoints;
        
        public WorldState CreateNewWorld()
        {
            return new WorldState();
        }

        public void InitialSpawn()
        {
            var spawnedPlayer = GameplaySettings.I.PlayerTown.InitPlayerSpawn.Spawn();
            // The player gets the fixed main-player ID before being added to the world.
            spawnedPlayer.Id = WorldState.MainPlayerId;
            Logic.GameState.World.Add(spawnedPlayer);
            
            foreach (var regionRespawn in SpawnConfig.RegionUnitRespawns)
            {
                if (regionRespawn.Level <= 0)
                {
                    var states = regionRespawn.SpawnData.CreateStates();
                    Logic.GameState.World.Respawn(states, regionRespawn, 0);
                }
            }
        }

        public void Run()
        {
            foreach (var regionRespawn in SpawnConfig.RegionUnitRespawns)
            {
                // Regions already recorded in the world state are not spawned again.
                if (!Logic.GameState.World.RegionsSpawn.ContainsKey(regionRespawn.Id) 
                    && regionRespawn.Level <= 0)
                {
                    var states = regionRespawn.SpawnData.CreateStates();
                    Logic.GameState.World.Respawn(states, regionRespawn, 0);
                }
            }
            
            StartCoroutine(WorldTicker());
        }

        private IEnumerator WorldTicker()
        {
            while (true)
            {
                // The loop ends only when the coroutine stops, for example when Dispose destroys
                // the object.
                yield return new WaitForFixedUpdate();
                Logic.WorldController.Update(Time.fixedDeltaTime);
            }
        }

        public void Dispose()
        {
            Destroy(gameObject);
        }
    }
}
