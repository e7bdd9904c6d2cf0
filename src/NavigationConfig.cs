/*
 * Builds a navmesh once from the landscape's physics colliders, registers it with Unity's NavMesh
 * system and picks random reachable points for units. The built NavMeshData is kept in a static
 * field, so every instance after the first reuses it and does not rebuild. Generate must run
 * before GetRandomPoint, because NavMesh.SamplePosition only finds meshes that have been added.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Milelix.Rpg 
{
    public class NavigationConfig : MonoBehaviour
    {
        public WorldGameObject WorldGameObjectPrefab;
        public Transform Landscape;
        public NavigationClimbing Climbing;
        
        /// <summary>
        /// Static, so all instances share it. The first build is reused even if a later instance
        /// has a different Landscape or prefab.
        /// </summary>
        private static NavMeshData _navMeshData;
        private NavMeshData CreateNavMeshData()
        {
            if (_navMeshData != null)
                return _navMeshData;
            
            var sources = new List<NavMeshBuildSource>();
            var buildSettings = new NavMeshBuildSettings()
            {
                agentClimb = 0.5f,
                agentHeight = 1.8f,
                agentRadius = 0.5f,
                voxelSize = 0.3f,
                overrideVoxelSize = true,
                agentSlope = 60
            };
            var worldBounds = WorldGameObjectPrefab.Bounds;

            // Collects only colliders under Landscape on layer mask 1 (the Default layer), marks
            // them as area 0 and passes no markups.
            NavMeshBuilder.CollectSources(Landscape, 1, NavMeshCollectGeometry.PhysicsColliders, 0, new List<NavMeshBuildMarkup>(), sources);
            // Builds inside the world prefab's bounds, with the data placed at Vector3.down and no
            // rotation.
            _navMeshData = NavMeshBuilder.BuildNavMeshData(buildSettings, sources, worldBounds, Vector3.down, Quaternion.identity);
            return _navMeshData;
        }
        
        public void Generate()
        {
            NavMesh.AddNavMeshData(CreateNavMeshData());
        }

        public bool TryGetPath(Vector3 sourcePosition, Vector3 targetPosition, UnitState unitState, out List<Vector3> path)
        {
            path = new List<Vector3>();
            return false;
        }

        public bool TryGetMoveDir(Vector3 sourcePosition, Vector3 targetPosition, out Vector3 moveDir)
        {
            moveDir = Vector3.forward;
            return false;
        }

        public Vector3 GetRandomPoint(Vector3 sourcePosition, float radius, UnitState unitState, int areaMask = 1)
        {
            // The random offset is turned by the unit's rotation, so it lies in the unit's own
            // frame and has zero height.
            var targetPosition = sourcePosition + unitState.Rotation * new Vector3(radius.GetRandomWithMinus(), 0, radius.GetRandomWithMinus());

            // Snaps the point to the nearest navmesh position within the same radius, limited to
            // the areas in areaMask.
            if (NavMesh.SamplePosition(targetPosition, out NavMeshHit navMeshHit, radius, areaMask))
            {
                targetPosition = navMeshHit.position;
                
                // Wall-sticking units cast up to 10 units upward from the sampled point, on the
                // Default layer the navmesh is built from, and take the hit point instead.
                if (unitState.UnitConfig.CanStickingToWalls && Physics.Raycast(targetPosition, Vector3.up, out RaycastHit hit, 10, 1))
                {
                    targetPosition = hit.point;
                }
                
                return targetPosition;
            }
            // When no navmesh lies within the radius, the unit's own position comes back, so
            // callers get a point but no movement.
            return sourcePosition;
        }
    }
}
