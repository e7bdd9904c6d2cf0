/*
 * Keeps one ObjectView alive for each world object the player can see. Start sets the static I,
 * adds WeaponEffects, creates the camera controller under the world root and schedules SpawnViews
 * at a fixed interval. Each pass destroys views whose states are no longer visible. It then
 * creates views for the player unit, the visible list and visible units, skipping any state that
 * already has a view. Only the player's view initialises the camera.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class WorldViewer : MonoBehaviour
    {
        private readonly Dictionary<VisibleObjectState, ObjectView> createdViews = new Dictionary<VisibleObjectState, ObjectView>();
        private readonly List<VisibleObjectState> removeList = new List<VisibleObjectState>();
        private CameraController _cameraController;

        public CameraController CameraController => _cameraController;
        public static WorldViewer I { get; private set; }
        
        /// <summary>
        /// Returns null when no view exists for the state.
        /// </summary>
        public ObjectView TryGetView(VisibleObjectState state)
        {
            if (!createdViews.ContainsKey(state)) return null;
            return createdViews[state];
        }

        private void Start()
        {
            I = this;
            gameObject.AddComponent<WeaponEffects>();
            _cameraController = Instantiate(PrefabsRoster.I.CameraController, Logic.WorldRoot);
            InvokeRepeating(nameof(SpawnViews), 0, SimulationConfig.I.PlayerUpdateVisibleListMinInterval);
        }

        private void SpawnViews()
        {
            // Stale states are collected first, because removing dictionary entries while looping
            // over its keys would throw.
            removeList.Clear();
            foreach (var state in createdViews.Keys)
            {
                if (!Logic.WorldController.PlayerUnitController.IsVisible(state)) removeList.Add(state);
            }
            foreach (var state in removeList) Remove(state);
            
            // The player comes first and sets up the camera. This only happens when the player's
            // view is created, since existing views are skipped.
            TryAdd(Logic.GameState.World.PlayerUnit, true);
            foreach (var visibleObjectState in Logic.WorldController.PlayerUnitController.VisibleList)
                TryAdd(visibleObjectState);
            
            
            foreach (var unit in Logic.WorldController.PlayerUnitController.VisibleUnits)
                TryAdd(unit);
        }

        private void TryAdd(VisibleObjectState visibleObjectState, bool setupCamera = false)
        {
            if (createdViews.ContainsKey(visibleObjectState)) return;
            var objectView = Logic.ObjectViewFactory.Create(visibleObjectState);
            if (setupCamera) _cameraController.Init(objectView);
            createdViews.Add(visibleObjectState, objectView);
        }
        
        private void Remove(VisibleObjectState visibleObjectState)
        {
            // Destroys the view's GameObject and then drops its entry, so a later pass can create
            // a new view for the same state.
            Destroy(createdViews[visibleObjectState].gameObject);
            createdViews.Remove(visibleObjectState);
        }
    }
}
