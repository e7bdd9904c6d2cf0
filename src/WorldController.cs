/*
 * Runs the loaded world. Init builds two spatial caches, one for units and one for other visible
 * objects, creates a UnitController per unit and subscribes to the world's add and remove events
 * to keep both in step. Update advances world time, updates only the units GetClosest returns
 * around the player, and checks one respawn region per world second. Init must come before Update
 * because it sets DialogController, the caches and PlayerUnitController.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class WorldController
    {
        public DialogController DialogController { get; private set; }
        public PositionsCash<VisibleObjectState> PositionsCash { get; private set; }
        public PositionsCash<UnitState> UnitPositionsCash { get; private set; }
        public UnitController PlayerUnitController;

        /// <summary>
        /// One controller per unit state; Add in OnAddObject throws if the same unit arrives twice.
        /// </summary>
        private Dictionary<UnitState, ObjectController> _unitControllers = new();

        /// <summary>
        /// Reused buffer: the near units are copied here first and then updated, so no new list is
        /// made each frame.
        /// </summary>
        readonly List<UnitState> _simulatedUnits = new();

        public void Init(Bounds worldBounds)
        {
            DialogController = new DialogController();

            PositionsCash = new PositionsCash<VisibleObjectState>(worldBounds);
            UnitPositionsCash = new PositionsCash<UnitState>(worldBounds);
            // Controllers from an earlier Init are disposed before the caches are filled again.
            foreach (var controller in _unitControllers.Values)
                controller.Dispose();
            _unitControllers.Clear();

            var playerState = Logic.GameState.World.PlayerUnit;
            if (playerState == null)
            {
                Debug.LogError("No Player State!!!");
            }
            else
            {
                // A dead player is revived at the town's restore spawn with full health and in the
                // air.
                if (playerState.IsDead)
                {
                    playerState.SetParameter(SpecificParameters.CurrentHealth, playerState.GetParameter(DependedParameters.MaxHealth));
                    playerState.PhysicSurfaceType = PhysicSurfaceTypes.InAir;
                    playerState.Position = GameplaySettings.I.PlayerTown.RestorePlayerSpawn.Position;
                }
            }

            // Runs after the player fix so the player is cached at its restored position.
            // OnAddObject also sets PlayerUnitController when it meets the player unit.
            foreach (var state in Logic.GameState.World.AllUnits)
                OnAddObject(state);
            foreach (var state in Logic.GameState.World.AllStaticVisible)
                OnAddObject(state);

            // Subscribed only after the existing objects are registered. Call Dispose before
            // another Init, or the handlers are added a second time.
            Logic.GameState.World.OnAddObject += OnAddObject;
            Logic.GameState.World.OnRemoveObject += OnRemoveObject;
        }

        public void Dispose()
        {
            Logic.GameState.World.OnAddObject -= OnAddObject;
            Logic.GameState.World.OnRemoveObject -= OnRemoveObject;
        }

        private void OnAddObject(VisibleObjectState obj)
        {
            // Units go only into the unit cache; everything else goes only into the general cache.
            if (obj is UnitState unit)
            {
                var ctrl = new UnitController(unit);
                if (ReferenceEquals(Logic.GameState.World.PlayerUnit, unit)) PlayerUnitController = ctrl;

                _unitControllers.Add(unit, ctrl);

                UnitPositionsCash.OnPositionUpdated(unit);
                return;
            }

            PositionsCash.OnPositionUpdated(obj);
        }

        private void OnRemoveObject(VisibleObjectState obj)
        {
            // A unit's controller is disposed if it has one, and the unit is dropped from the unit
            // cache.
            if (obj is UnitState unit)
            {
                if (_unitControllers.ContainsKey(unit))
                {
                    _unitControllers[unit].Dispose();
                    _unitControllers.Remove(unit);
                }
  
                UnitPositionsCash.OnDispose(unit);
            }

            // Runs for units as well, clearing the object from the general cache in every case.
            PositionsCash.OnDispose(obj);
        }

        public void Update(float deltaTime)
        {
            // The whole world, including its clock, pauses while a dialog is in progress.
            if (DialogController.InProcess) return;
            Logic.GameState.World.CurrentTime += deltaTime;

            
            // Only these units get Update; controllers of units outside the query are not updated
            // this frame.
            var nearUnits = UnitPositionsCash.GetClosest(PlayerUnitController.UnitState.Position, 30);
            _simulatedUnits.Clear();
            _simulatedUnits.AddRange(nearUnits);
            foreach (var nearUnit in _simulatedUnits)
                _unitControllers[nearUnit].Update(deltaTime);
            
            CheckRespawn();
        }

        /// <summary>
        /// World time of the next respawn check, and the round-robin index into the region list.
        /// </summary>
        private double _nextCheckRespawnTime;
        private int _nextCheckRespawnIndex;
        
        private void CheckRespawn()
        {
            // One region is checked per world second, cycling through the list; with 4 regions,
            // each is revisited every 4 seconds.
            if (_nextCheckRespawnTime > Logic.GameState.World.CurrentTime) return;
            _nextCheckRespawnTime = Logic.GameState.World.CurrentTime + 1;

            var allRespawnConfigs = Logic.CurrentWorldGameObject.SpawnConfig.RegionUnitRespawns;
            if (allRespawnConfigs.Count == 0) return;
            // Wraps the index, which also covers a list that shrank since the last check.
            if (_nextCheckRespawnIndex >= allRespawnConfigs.Count) _nextCheckRespawnIndex = 0;
            var respawnConfig = Logic.CurrentWorldGameObject.SpawnConfig.RegionUnitRespawns[_nextCheckRespawnIndex];
            _nextCheckRespawnIndex++;
            
            if (Logic.GameState.World.CheckNeedRespawn(respawnConfig, out var respawnState))
            {
                // Looks for the config with the same Id and a Level one higher. If none exists,
                // the current config is reused but still recorded at nextLevel. For example, a
                // state at level 2 picks that Id's level-3 entry.
                var nextLevel = respawnState.Level + 1;

                var nextRespawnConfig = respawnState.Config;

                foreach (var config in allRespawnConfigs)
                {
                    if (config.Id == respawnState.Config.Id && config.Level == nextLevel)
                    {
                        nextRespawnConfig = config;
                        break;
                    }
                }
                
                var objects = nextRespawnConfig.SpawnData.CreateStates();
                Logic.GameState.World.Respawn(objects, nextRespawnConfig, nextLevel);
                // Added on top of the 1 set above, so after a respawn the next check comes 11
                // world seconds later.
                _nextCheckRespawnTime += 10;
            }
        }
    }
}
