using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    /// <summary>
    /// Puts pooled grass on a jittered-free grid within Radius while the camera is within twice
    /// that distance, and returns it to the pool when the camera leaves.
    /// </summary>
    public class GrassSpawner : MonoBehaviour
    {
        public float Step = 3;
        public float Chance = .8f;
        public float Radius = 10;
        public float RayCastLength = 10;
        public Collider Target;
        public Transform[] Prefabs;
        public RandomConfig RandomConfig;
        
        public float DistToCamera => Radius * 2;

        private readonly List<(Transform Prefab, Transform Instance)> _grass = new List<(Transform Prefab, Transform Instance)>();
        private Transform _cameraTransform;
        private bool _spawned;
        private DZRandom _random;
        private Transform RandomPrefab => Prefabs[_random.Range(0, Prefabs.Length)];


        private void Start() => InvokeRepeating(nameof(TrySpawn), 1, 1);

        private void TrySpawn() {
            if (_cameraTransform == null)
                if (Camera.main != null)
                    _cameraTransform = Camera.main.transform;
            if (_cameraTransform == null) return;
            var needSpawn = Vector3.Distance(_cameraTransform.position, transform.position) < DistToCamera;
            // Acts only on a change of state, so grass is never spawned twice or cleared twice.
            if(needSpawn == _spawned) return;
            _spawned = needSpawn;
            if (needSpawn) Spawn();
            else Clear();
        }

        [ContextMenu("Spawn")]
        private void Spawn() {
            // Reset replays the same sequence, so each respawn gives the same layout for one
            // RandomConfig.
            if (_random == null) _random = new DZRandom(RandomConfig);
            else _random.Reset();
            for (float dx = -Radius; dx < Radius; dx += Step) 
            for (float dz = -Radius; dz < Radius; dz += Step) 
                if (dx * dx + dz * dz <= Radius * Radius && _random.Value <= Chance &&
                    Physics.Raycast(new Vector3(dx, 0f, dz) + transform.position, Vector3.down, out var hitInfo, RayCastLength) && // ray to find ground under grass
                    (Target == null || Target == hitInfo.collider))
                {
                    var prefab = RandomPrefab;
                    var grassInstance = DetailsPool.Get(prefab);
                    grassInstance.position = hitInfo.point;
                    grassInstance.rotation = Quaternion.Euler(0f, 360f * _random.Value, 0f);
                    _grass.Add((prefab, grassInstance));
                }
        }

        [ContextMenu("ClearInEditor")]
        private void ClearInEditor() {
            foreach (var grass in _grass) DestroyImmediate(grass.Instance.gameObject);
            _grass.Clear();
        }
        
        private void Clear() {
            foreach (var grass in _grass) DetailsPool.Return(grass.Prefab, grass.Instance);
            _grass.Clear();
        }
        
        private void OnDrawGizmos() {
            Gizmos.DrawWireCube(transform.position + Vector3.down * RayCastLength / 2, new Vector3(Radius * 2, RayCastLength, Radius * 2));
        }
    }
}
