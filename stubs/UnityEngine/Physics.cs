// Plain stand-in for the Unity engine, written from what the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        [SerializeField] private int _mask;

        public int value
        {
            get => _mask;
            set => _mask = value;
        }

        public static implicit operator int(LayerMask mask) => mask._mask;

        public static implicit operator LayerMask(int mask) => new LayerMask { _mask = mask };
    }

    public struct RaycastHit
    {
        internal Collider _collider;

        public Vector3 point { get; set; }

        /// <summary>The normal of the hit triangle, on the side the ray came from.</summary>
        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider => _collider;

        /// <summary>
        /// Unity gives the Rigidbody's transform when the hit collider is attached to one; this
        /// stub always gives the collider's own transform.
        /// </summary>
        public Transform transform => _collider == null ? null : _collider.transform;
    }

    /// <summary>
    /// Answers from the MeshColliders live in the scene whose GameObject layer is in the mask
    /// (no mask means every layer), testing rays against their triangles in world space.
    /// Sphere and capsule casts use the shape's centre line.
    /// </summary>
    public static class Physics
    {
        /// <summary>
        /// Unity's default mask, Physics.DefaultRaycastLayers, leaves out the Ignore Raycast layer;
        /// -1 keeps every layer, so colliders on that layer are hit here too.
        /// </summary>
        private const int AllLayers = -1;
        private const float EdgeTolerance = 1e-5f;

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            return Raycast(origin, direction, out _, maxDistance, layerMask);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = AllLayers)
        {
            List<RaycastHit> hits = CastAll(origin, direction, maxDistance, layerMask, 0f);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity,
            int layerMask = AllLayers)
        {
            // Unity does not order the hits of RaycastNonAlloc or CapsuleCastNonAlloc; here they
            // come nearest first, so a buffer that is too short keeps the nearest.
            return Fill(CastAll(origin, direction, maxDistance, layerMask, 0f), results);
        }

        /// <summary>The centre line of the sphere; the distance is how far the sphere travels before its front touches.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            List<RaycastHit> hits = CastAll(origin, direction, maxDistance, layerMask, radius);
            hitInfo = hits.Count > 0 ? hits[0] : default;
            return hits.Count > 0;
        }

        /// <summary>The centre line from the midpoint of point1-point2, as SphereCast.</summary>
        public static int CapsuleCastNonAlloc(Vector3 point1, Vector3 point2, float radius, Vector3 direction, RaycastHit[] results,
            float maxDistance = float.PositiveInfinity, int layerMask = AllLayers)
        {
            return Fill(CastAll((point1 + point2) * 0.5f, direction, maxDistance, layerMask, radius), results);
        }

        /// <summary>Colliders with a triangle within radius of position; a null buffer gives 0.</summary>
        public static int OverlapSphereNonAlloc(Vector3 position, float radius, Collider[] results, int layerMask = AllLayers)
        {
            if (results == null)
            {
                return 0;
            }
            int count = 0;
            foreach (MeshCollider collider in Candidates(layerMask))
            {
                if (count >= results.Length)
                {
                    break;
                }
                if (!WorldTriangles(collider, out Vector3[] world, out int[] triangles))
                {
                    continue;
                }
                for (int i = 0; i + 2 < triangles.Length; i += 3)
                {
                    if (!ValidTriangle(triangles, i, world.Length))
                    {
                        continue;
                    }
                    Vector3 closest = ClosestPointOnTriangle(position, world[triangles[i]], world[triangles[i + 1]], world[triangles[i + 2]]);
                    if (Vector3.Distance(closest, position) <= radius)
                    {
                        results[count++] = collider;
                        break;
                    }
                }
            }
            return count;
        }

        private static int Fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            if (results == null)
            {
                return 0;
            }
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++)
            {
                results[i] = hits[i];
            }
            return count;
        }

        private static IEnumerable<MeshCollider> Candidates(int layerMask)
        {
            foreach (MeshCollider collider in Object.FindLive<MeshCollider>())
            {
                if (((1 << collider.gameObject.layer) & layerMask) != 0)
                {
                    yield return collider;
                }
            }
        }

        /// <summary>
        /// The nearest hit of each collider along the ray, nearest first. With a radius above 0 the ray is the
        /// centre line of a swept sphere: it reaches radius further and each distance is shortened by radius.
        /// </summary>
        private static List<RaycastHit> CastAll(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, float radius)
        {
            var hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir == Vector3.zero || !(maxDistance >= 0f))
            {
                return hits;
            }
            radius = MathF.Max(radius, 0f);
            float reach = maxDistance + radius;
            foreach (MeshCollider collider in Candidates(layerMask))
            {
                if (!WorldTriangles(collider, out Vector3[] world, out int[] triangles))
                {
                    continue;
                }
                float best = reach;
                bool found = false;
                Vector3 bestNormal = default;
                for (int i = 0; i + 2 < triangles.Length; i += 3)
                {
                    if (!ValidTriangle(triangles, i, world.Length))
                    {
                        continue;
                    }
                    Vector3 a = world[triangles[i]];
                    Vector3 b = world[triangles[i + 1]];
                    Vector3 c = world[triangles[i + 2]];
                    if (IntersectTriangle(origin, dir, a, b, c, out float t) && t <= best)
                    {
                        best = t;
                        found = true;
                        bestNormal = Vector3.Cross(b - a, c - a).normalized;
                    }
                }
                if (!found)
                {
                    continue;
                }
                // Unity skips back faces of mesh colliders by default, because
                // Physics.queriesHitBackfaces is false; here a back-face hit counts, and its
                // normal is turned to face the ray.
                if (Vector3.Dot(bestNormal, dir) > 0f)
                {
                    bestNormal = -bestNormal;
                }
                // For sphere and capsule casts the point is where the centre line meets the
                // triangle, while Unity reports where the swept shape touches.
                hits.Add(new RaycastHit
                {
                    point = origin + dir * best,
                    normal = bestNormal,
                    distance = MathF.Max(0f, best - radius),
                    _collider = collider
                });
            }
            hits.Sort((x, y) => x.distance.CompareTo(y.distance));
            return hits;
        }

        private static bool WorldTriangles(MeshCollider collider, out Vector3[] world, out int[] triangles)
        {
            world = null;
            triangles = null;
            Mesh mesh = collider.sharedMesh;
            if (mesh == null)
            {
                return false;
            }
            // The mesh is read at every query, so edits to it count at once; Unity bakes a
            // MeshCollider's shape when sharedMesh is assigned and sees later edits only after a
            // new assignment.
            Vector3[] local = mesh.SharedVertices;
            triangles = mesh.SharedTriangles;
            if (local.Length == 0 || triangles.Length < 3)
            {
                return false;
            }
            Transform transform = collider.transform;
            world = new Vector3[local.Length];
            for (int i = 0; i < local.Length; i++)
            {
                // Each query uses the transform as it is now; Unity, with autoSyncTransforms off
                // by default, sees moves only after the next simulation step or
                // Physics.SyncTransforms.
                world[i] = transform.TransformPoint(local[i]);
            }
            return true;
        }

        private static bool ValidTriangle(int[] triangles, int start, int vertexCount)
        {
            for (int k = start; k < start + 3; k++)
            {
                if (triangles[k] < 0 || triangles[k] >= vertexCount)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>Möller–Trumbore ray/triangle test, both faces; t is the distance along the unit direction.</summary>
        private static bool IntersectTriangle(Vector3 origin, Vector3 dir, Vector3 a, Vector3 b, Vector3 c, out float t)
        {
            t = 0f;
            Vector3 edge1 = b - a;
            Vector3 edge2 = c - a;
            Vector3 p = Vector3.Cross(dir, edge2);
            float det = Vector3.Dot(edge1, p);
            if (MathF.Abs(det) < 1e-12f)
            {
                return false;
            }
            float inverse = 1f / det;
            Vector3 s = origin - a;
            float u = Vector3.Dot(s, p) * inverse;
            if (u < -EdgeTolerance || u > 1f + EdgeTolerance)
            {
                return false;
            }
            Vector3 q = Vector3.Cross(s, edge1);
            float v = Vector3.Dot(dir, q) * inverse;
            if (v < -EdgeTolerance || u + v > 1f + EdgeTolerance)
            {
                return false;
            }
            t = Vector3.Dot(edge2, q) * inverse;
            return t >= 0f;
        }

        /// <summary>The point of triangle abc nearest to p.</summary>
        private static Vector3 ClosestPointOnTriangle(Vector3 p, Vector3 a, Vector3 b, Vector3 c)
        {
            Vector3 ab = b - a, ac = c - a, ap = p - a;
            float d1 = Vector3.Dot(ab, ap), d2 = Vector3.Dot(ac, ap);
            if (d1 <= 0f && d2 <= 0f)
            {
                return a;
            }
            Vector3 bp = p - b;
            float d3 = Vector3.Dot(ab, bp), d4 = Vector3.Dot(ac, bp);
            if (d3 >= 0f && d4 <= d3)
            {
                return b;
            }
            float vc = d1 * d4 - d3 * d2;
            if (vc <= 0f && d1 >= 0f && d3 <= 0f)
            {
                return a + ab * (d1 / (d1 - d3));
            }
            Vector3 cp = p - c;
            float d5 = Vector3.Dot(ab, cp), d6 = Vector3.Dot(ac, cp);
            if (d6 >= 0f && d5 <= d6)
            {
                return c;
            }
            float vb = d5 * d2 - d1 * d6;
            if (vb <= 0f && d2 >= 0f && d6 <= 0f)
            {
                return a + ac * (d2 / (d2 - d6));
            }
            float va = d3 * d6 - d5 * d4;
            if (va <= 0f && d4 - d3 >= 0f && d5 - d6 >= 0f)
            {
                return b + (c - b) * ((d4 - d3) / (d4 - d3 + d5 - d6));
            }
            float denominator = 1f / (va + vb + vc);
            return a + ab * (vb * denominator) + ac * (vc * denominator);
        }
    }
}
