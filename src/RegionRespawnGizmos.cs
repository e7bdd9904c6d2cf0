/*
 * Gizmo drawer that previews a region respawn by drawing the meshes of each spawn's view prefab at
 * that spawn's position and rotation. Nothing is drawn until Init supplies the region.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class RegionRespawnGizmos : MonoBehaviour
    {
        private RegionRespawn _regionRespawn;

        public void Init(RegionRespawn regionRespawn)
        {
            _regionRespawn = regionRespawn;
        }

        private void OnDrawGizmos()
        {
            if (_regionRespawn == null)
                return;

            foreach (var spawn in _regionRespawn.SpawnData.AllSpawns)
            {
                var config = spawn.Config;
                foreach (var meshFilter in config.View.GetComponentsInChildren<MeshFilter>())
                {
                    var sharedMesh = meshFilter.sharedMesh;
                    var trans = meshFilter.transform;
                    var rotation = Quaternion.Euler(spawn.Angles);
                    // The child's transform position is rotated by the spawn angles and then
                    // offset by the spawn position. For example, a child at (0,1,0) with no
                    // rotation under a spawn at (5,0,5) is drawn at (5,1,5).
                    Gizmos.DrawMesh(sharedMesh, spawn.Position + rotation*trans.position, rotation*trans.rotation);
                }
                foreach (var skinnedRenderer in config.View.GetComponentsInChildren<SkinnedMeshRenderer>())
                {
                    // Skinned meshes are drawn from their shared mesh with the same placement as
                    // above, not in an animated pose.
                    var sharedMesh = skinnedRenderer.sharedMesh;
                    var trans = skinnedRenderer.transform;
                    var rotation = Quaternion.Euler(spawn.Angles);
                    Gizmos.DrawMesh(sharedMesh, spawn.Position + rotation*trans.position, rotation*trans.rotation);
                }
            }
        }
    }
}
