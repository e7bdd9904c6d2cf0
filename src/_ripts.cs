using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Milelix.Rpg
{
    /// <summary>
    /// Keeps a 3x3 block of grass zones around the camera, each zone a square grid of particles
    /// dropped onto the layers in LayerMask inside a shared particle array.
    /// </summary>
    public class GrassByMeshCollider : SharedParticlesController
    {
        /// <summary>
        /// Zone slots are laid out row by row: index % 3 is the x column and index / 3 is the z
        /// row, with the camera zone at index 4.
        /// </summary>
        private const int ParticlesZoneCount = 9;
        [Range(0.1f, 10f)] public float CheckInterval = 2;
        public LayerMask LayerMask;
        public MeshCollider MeshCollider;
        public float ParticlesInterval = 2;
        public float ParticleZoneSize = 20;
        private ParticleSystem.Particle[] _allParticles;
        private Transform _cameraTransform;
        /// <summary>
        /// int.MaxValue means no zone is placed yet, so the first check always ends in MoveAll.
        /// </summary>
        private int _currentX = int.MaxValue;
        private int _currentZ = int.MaxValue;
        private int[][] _zones;
        private float _yUpPoint;
        private float _rayLength;
        private Vector3 _upOffset = new Vector3(0, .5f, 0);
        
        /// <summary>
        /// Integer cut: with the defaults, 20 / 2 gives 10 particles per side, 100 per zone and 900
        /// in total.
        /// </summary>
        private int ZoneSizeInParticles => (int) (ParticleZoneSize / ParticlesInterval);
        private int ZoneLengthInParticles => ZoneSizeInParticles * ZoneSizeInParticles;
        private int MaxParticlesCount => ZoneLengthInParticles * ParticlesZoneCount;
        
        public override int RequiredParticlesCount => MaxParticlesCount;

        public override void Init(int offset, ParticleSystem.Particle[] particles) {
            _allParticles = particles;
            Offset = offset;
            _currentX = int.MaxValue;
            _currentZ = int.MaxValue;
            var bounds = MeshCollider.sharedMesh.bounds;
            // The rays start 1 unit above the top of the collider mesh bounds and run 2 units past
            // its bottom, so every surface in the bounds is crossed.
            _yUpPoint = bounds.center.y + bounds.extents.y + 1f;
            _rayLength = bounds.extents.y * 2 + 2;
            _zones = new int[ParticlesZoneCount][];

            // Each zone owns a fixed run of indices in the shared array starting at Offset. Later
            // moves only swap whole zone arrays, so no two zones ever share a particle.
            for (var i = 0; i < ParticlesZoneCount; i++) {
                var zone = new int[ZoneLengthInParticles];
                for (var j = 0; j < ZoneLengthInParticles; j++)
                    zone[j] = Offset + (i * ZoneLengthInParticles) + j;
                _zones[i] = zone;
            }

            StartCoroutine(Work());
        }

        public override void Dispose() {
            StopAllCoroutines();
            _allParticles = null;
        }


        private void SwitchZone(int x, int z) {
            // Steps to a neighbouring zone only rebuild the row or column that came into view.
            // Diagonal steps do both shifts, and any longer jump rebuilds all nine zones.
            if (x == _currentX && z == _currentZ + 1) MoveForward(x, z);
            else if (x == _currentX && z == _currentZ - 1) MoveBack(x, z);
            else if (x == _currentX + 1 && z == _currentZ) MoveRight(x, z);
            else if (x == _currentX - 1 && z == _currentZ) MoveLeft(x, z);
            else if (x == _currentX + 1 && z == _currentZ + 1) {
                MoveRight(x, _currentZ);
                MoveForward(x, z);
            }
            else if (x == _currentX - 1 && z == _currentZ - 1) {
                MoveLeft(x, _currentZ);
                MoveBack(x, z);
            }
            else if (x == _currentX - 1 && z == _currentZ + 1) {
                MoveLeft(x, _currentZ);
                MoveForward(x, z);
            }
            else if (x == _currentX + 1 && z == _currentZ - 1) {
                MoveRight(x, _currentZ);
                MoveBack(x, z);
            }
            else MoveAll(x, z);
            _currentX = x;
            _currentZ = z;
            IsDirty = true;
        }

        /// <summary>
        /// Camera moved one zone in +z: rows shift down and the freed row 0 arrays are reused for
        /// the new far row 6..8.
        /// </summary>
        private void MoveForward(int x, int z) {
            var z0 = _zones[0];
            var z1 = _zones[1];
            var z2 = _zones[2];
            _zones[0] = _zones[3];
            _zones[1] = _zones[4];
            _zones[2] = _zones[5];
            _zones[3] = _zones[6];
            _zones[4] = _zones[7];
            _zones[5] = _zones[8];
            _zones[6] = z0;
            _zones[7] = z1;
            _zones[8] = z2;
            Place(6, x, z);
            Place(7, x, z);
            Place(8, x, z);
        }

        /// <summary>
        /// Camera moved one zone in -z: rows shift up and the freed row 6 arrays become the new
        /// near row 0..2.
        /// </summary>
        private void MoveBack(int x, int z) {
            var z6 = _zones[6];
            var z7 = _zones[7];
            var z8 = _zones[8];
            _zones[6] = _zones[3];
            _zones[7] = _zones[4];
            _zones[8] = _zones[5];
            _zones[3] = _zones[0];
            _zones[4] = _zones[1];
            _zones[5] = _zones[2];
            _zones[0] = z6;
            _zones[1] = z7;
            _zones[2] = z8;
            Place(0, x, z);
            Place(1, x, z);
            Place(2, x, z);
        }

        /// <summary>
        /// Camera moved one zone in +x: columns shift left and the freed column 0 arrays become the
        /// new column 2.
        /// </summary>
        private void MoveRight(int x, int z) {
            var z0 = _zones[0];
            var z3 = _zones[3];
            var z6 = _zones[6];
            _zones[0] = _zones[1];
            _zones[3] = _zones[4];
            _zones[6] = _zones[7];
            _zones[1] = _zones[2];
            _zones[4] = _zones[5];
            _zones[7] = _zones[8];
            _zones[2] = z0;
            _zones[5] = z3;
            _zones[8] = z6;
            Place(2, x, z);
            Place(5, x, z);
            Place(8, x, z);
        }

        /// <summary>
        /// Camera moved one zone in -x: columns shift right and the freed column 2 arrays become
        /// the new column 0.
        /// </summary>
        private void MoveLeft(int x, int z) {
            var z2 = _zones[2];
            var z5 = _zones[5];
            var z8 = _zones[8];
            _zones[2] = _zones[1];
            _zones[5] = _zones[4];
            _zones[8] = _zones[7];
            _zones[1] = _zones[0];
            _zones[4] = _zones[3];
            _zones[7] = _zones[6];
            _zones[0] = z2;
            _zones[3] = z5;
            _zones[6] = z8;
            Place(0, x, z);
            Place(3, x, z);
            Place(6, x, z);
        }

        private void MoveAll(int x, int z) {
            for (var i = 0; i < ParticlesZoneCount; i++) Place(i, x, z);
        }

        private IEnumerator Work() {
            while (true) {
                // The wait uses real time, so checks still run when timeScale is 0. The camera is
                // looked up lazily because Camera.main can be null early on.
                yield return new WaitForSecondsRealtime(CheckInterval);
                if (_cameraTransform == null) {
                    if (Camera.main != null)
                        _cameraTransform = Camera.main.transform;
                    continue;
                }
                // Sampling 2 units ahead of the camera leans the zone grid toward the view
                // direction.
                var pos = _cameraTransform.position + _cameraTransform.forward * 2; 
                var x = Mathf.FloorToInt(pos.x / ParticleZoneSize);
                var z = Mathf.FloorToInt(pos.z / ParticleZoneSize);
                if (x == _currentX)
                    if (z == _currentZ)
                        continue;

                SwitchZone(x, z);
            }
        }

        private void Place(int zoneIndex, int zoneX, int zoneZ) {
            float Offset() => Random.Range(-ParticlesInterval, ParticlesInterval);
            // Turns the slot index into a cell offset from -1 to 1. For example slot 6 gives x-1
            // and z+1.
            zoneX += zoneIndex % 3 - 1;
            zoneZ += zoneIndex / 3 - 1;
            var particlesCursor = 0;
            for (var i = 0; i < ZoneSizeInParticles; i++)
            for (var j = 0; j < ZoneSizeInParticles; j++) {
                // Each particle is jittered up to one interval either way, so neighbouring cells
                // can overlap.
                var position = new Vector3(zoneX * ParticleZoneSize + i * ParticlesInterval + Offset(), _yUpPoint,
                    zoneZ * ParticleZoneSize + j * ParticlesInterval + Offset());
                var hitsCount = Physics.RaycastNonAlloc(position, Vector3.down, PhysicHelper.Hits, _rayLength, LayerMask);
                // A particle with no ground under it is parked at the world origin, not removed.
                if (hitsCount <= 0) position = Vector3.zero;
                else position = PhysicHelper.Hits[Random.Range(0, hitsCount)].point + _upOffset;
                var particlesIndex = _zones[zoneIndex][particlesCursor];
                _allParticles[particlesIndex].position = position;
                particlesCursor++;
            }
        }
    }
}

namespace Milelix.Rpg
{
    /// <summary>
    /// Builds a collider mesh from only the triangles whose three vertices all match FilterColor
    /// exactly.
    /// </summary>
    public class MeshColliderByVertexColor : MonoBehaviour
    {
        public MeshFilter SourceMesh;
        public Color FilterColor;
        public MeshCollider MeshCollider;
        
        [ContextMenu("Create")]
        private void OnEnable()
        {
            // Reading .mesh makes an instance copy of the mesh. The colors array must be as long
            // as the vertices array, or the lookups below go out of range.
            var colors = SourceMesh.mesh.colors;
            var triangles = SourceMesh.mesh.triangles;
            var vertices = SourceMesh.mesh.vertices;
            var newTriangles = new System.Collections.Generic.List<int>();
            for (var i =0 ; i+2 < triangles.Length; i+=3)
            {
                var v1Index = triangles[i];
                var v2Index = triangles[i+1];
                var v3Index = triangles[i+2];
                var v1Color = colors[v1Index];
                var v2Color = colors[v2Index];
                var v3Color = colors[v3Index];
                if (v1Color != FilterColor || v2Color != FilterColor || v3Color != FilterColor) continue;
                newTriangles.Add(v1Index);
                newTriangles.Add(v2Index);
                newTriangles.Add(v3Index);
            }
            // The whole vertex array is kept, so the triangle indices stay valid without
            // remapping.
            var newMesh = new Mesh
            {
                vertices = vertices,
                triangles = newTriangles.ToArray()
            };
            MeshCollider.sharedMesh = newMesh;
        }
    }
}

namespace Milelix.Rpg
{
    /// <summary>
    /// Emits a single pool of particles and gives each controller a slice of it. A controller
    /// writes into its slice and raises IsDirty, and the pool is pushed to the ParticleSystem at
    /// most every 0.1 s.
    /// </summary>
    public class ParticlesCash : MonoBehaviour
    {
        public ParticleSystem ParticleSystem;
        public SharedParticlesController[] Controllers;

        private ParticleSystem.Particle[] _allParticles;

        private void OnEnable()
        {
            var allCount = Controllers.Sum(x => x.RequiredParticlesCount);
            _allParticles = new ParticleSystem.Particle[allCount];
            // GetParticles only returns particles that exist, so they are emitted first. Positions
            // are then zeroed so unplaced slots sit at the origin.
            ParticleSystem.Emit(allCount);
            ParticleSystem.GetParticles(_allParticles);
            
            for (var i = 0; i < _allParticles.Length; i++) {
                var particles = _allParticles[i];
                particles.position = Vector3.zero;
                _allParticles[i] = particles;
            }
            ParticleSystem.SetParticles(_allParticles);

            // The slices follow the order of Controllers and line up with RequiredParticlesCount.
            // The count must stay fixed after this point.
            var offset = 0;
            foreach (var controller in Controllers) {
                controller.Init(offset, _allParticles);
                offset += controller.RequiredParticlesCount;
            }

            InvokeRepeating(nameof(Check), 1, 0.1f);
        }

        private void OnDisable()
        {
            CancelInvoke();
            foreach (var controller in Controllers)
                controller.Dispose();
        }

        private void Check()
        {
            // One dirty controller is enough to push the whole shared array, and the push then
            // clears every flag.
            foreach (var controller in Controllers)
                if (controller.IsDirty) {
                    ApplyChanges();
                    return;
                }
        }

        private void ApplyChanges()
        {
            ParticleSystem.SetParticles(_allParticles);
            foreach (var controller in Controllers) controller.IsDirty = false;
        }
    }

    /// <summary>
    /// Base for a user of a ParticlesCash slice. It writes only inside [offset, offset +
    /// RequiredParticlesCount).
    /// </summary>
    public abstract class SharedParticlesController : MonoBehaviour, IDisposable
    {
        public abstract int RequiredParticlesCount { get; }

        public bool IsDirty { get; set; }
        protected int Offset { get; set; }

        public abstract void Init(int offset, ParticleSystem.Particle[] particles);
        public abstract void Dispose();
    }
}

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
        private Transform Prefab => Prefabs[_random.Range(0, Prefabs.Length)];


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
            for (float l = -Radius; l < Radius; l += Step) 
            for (float k = -Radius; k < Radius; k += Step) 
                if (l * l + k * k <= Radius * Radius && _random.Value <= Chance &&
                    Physics.Raycast(new Vector3(l, 0f, k) + transform.position, Vector3.down, out var hitInfo, RayCastLength) && // ray to find ground under grass
                    (Target == null || Target == hitInfo.collider))
                {
                    var prefab = Prefab;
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

namespace Milelix.Rpg
{
    public class PropsByVertexSpawner : MonoBehaviour
    {
        public Transform Transform;
        public MeshFilter Mesh;
        public Color TargetVertexColor;
        public Transform[] PropsVariants;
        public RandomConfig RandomConfig;
        private DZRandom _random;

        public void OnEnable()
        {
            Spawn();
        }

        private void Spawn()
        {
            foreach (var position in GetPositions())
            {
                SpawnAtPosition(position);
            }
        }
        
        private IEnumerable<Vector3> GetPositions()
        {
            _random = new DZRandom(RandomConfig);
            // Reading colors and vertices on a mesh returns a new copy each time, so this loop
            // copies the arrays once per vertex.
            for (var i = 0; i < Mesh.sharedMesh.colors.Length; i++)
            {
                if (Mesh.sharedMesh.colors[i] != TargetVertexColor) continue;
                var vertexPos = Mesh.sharedMesh.vertices[i];
                var position = Transform.TransformPoint(vertexPos);
                yield return position;
            }
        }
        
        private void SpawnAtPosition(Vector3 pos)
        {
            // The result is passed to PropsVariants without an index check.
            var incex = _random.Range(0, PropsVariants.Length);
            Instantiate(PropsVariants[incex], pos, Quaternion.identity, transform);
        }
    }
}
