// Plain stand-in for the Unity engine, written from what the game calls.
using System.Collections.Generic;

namespace UnityEngine.AI
{
    /// <summary>Every point is walkable: positions sample to themselves and paths go straight.</summary>
    public static class NavMesh
    {
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // maxDistance and areaMask are ignored and the call always succeeds, while Unity
            // returns false when no NavMesh point lies within maxDistance.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }

        public static bool CalculatePath(Vector3 sourcePosition, Vector3 targetPosition, int areaMask, NavMeshPath path)
        {
            path.corners = new[] { sourcePosition, targetPosition };
            return true;
        }

        /// <summary>
        /// The body is empty, whereas Unity adds the data to the navigation system and returns an
        /// instance handle.
        /// </summary>
        public static void AddNavMeshData(NavMeshData navMeshData)
        {
        }
    }

    public struct NavMeshHit
    {
        public Vector3 position;
    }

    public class NavMeshPath
    {
        public Vector3[] corners { get; internal set; } = new Vector3[0];
    }

    public class NavMeshData : Object
    {
    }

    public enum NavMeshCollectGeometry
    {
        PhysicsColliders
    }

    public struct NavMeshBuildSettings
    {
        public float agentClimb;
        public float agentHeight;
        public float agentRadius;
        public float agentSlope;
        public float voxelSize;
        public bool overrideVoxelSize;
    }

    public struct NavMeshBuildSource
    {
    }

    public struct NavMeshBuildMarkup
    {
    }

    /// <summary>Nothing needs collecting or baking when every point is walkable.</summary>
    public static class NavMeshBuilder
    {
        public static void CollectSources(Transform root, int includedLayerMask, NavMeshCollectGeometry geometry, int defaultArea,
            List<NavMeshBuildMarkup> markups, List<NavMeshBuildSource> results)
        {
            results.Clear();
        }

        public static NavMeshData BuildNavMeshData(NavMeshBuildSettings buildSettings, List<NavMeshBuildSource> sources,
            Bounds localBounds, Vector3 position, Quaternion rotation)
        {
            return new NavMeshData();
        }
    }
}
