/*
 * Keeps one UIEnemyHealth bar per unit in the player's AI attack list and reconciles once a
 * second: new units get a bar, and units that left the list lose theirs. Disabling destroys all
 * bars and stops the timer.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UIEnemyHealthSpawner : MonoBehaviour
    {
        public UIEnemyHealth UIEnemyHealthPrefab;

        private readonly Dictionary<UnitState, UIEnemyHealth> _spawnedHealth = new Dictionary<UnitState, UIEnemyHealth>();
        private readonly List<UnitState> _removeList = new List<UnitState>();

        /// <summary>
        /// Re-read on every access, so each use sees the current attack list.
        /// </summary>
        private IEnumerable<UnitState> AttackList => Logic.WorldController.PlayerUnitController.UnitState.UnitAIData.AttackList.Keys;

        private void OnEnable()
        {
            InvokeRepeating(nameof(Tick), 1f, 1f);
        }

        private void OnDisable()
        {
            Reset();
        }

        private void Reset()
        {
            foreach (var health in _spawnedHealth.Values)
            {
                Destroy(health.gameObject);
            }
            _spawnedHealth.Clear();
            
            // CancelInvoke with no name stops every pending invoke on this component, including
            // Tick.
            CancelInvoke();
        }

        private void Tick()
        {
            foreach (var unitState in AttackList)
            {
                if (!_spawnedHealth.ContainsKey(unitState))
                {
                    var spawned = Instantiate(UIEnemyHealthPrefab, transform);
                    spawned.Init(unitState);
                    _spawnedHealth.Add(unitState, spawned);
                }
            }

            _removeList.Clear();
            
            // Keys to drop are collected first because a Dictionary cannot be changed while its
            // keys are being enumerated.
            foreach (var spawnedUnit in _spawnedHealth.Keys)
            {
                if (!AttackList.Contains(spawnedUnit))
                {
                    _removeList.Add(spawnedUnit);
                }
            }

            foreach (var removeUnit in _removeList)
            {
                Destroy(_spawnedHealth[removeUnit].gameObject);
                _spawnedHealth.Remove(removeUnit);
            }
        }
    }
}
