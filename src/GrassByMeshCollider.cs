/*
 * Places grass particles on the collider's surface in a 3x3 grid of square zones around a point
 * just ahead of the camera. A coroutine checks the camera every CheckInterval seconds of real time
 * and turns that point into integer zone coordinates. When the zone changes, SwitchZone rotates
 * the zones' blocks of particle indices so that only newly exposed zones are placed again. Each
 * zone owns a fixed block of slots in the shared particle array passed to Init, starting at
 * Offset. Place raycasts down onto LayerMask to position each slot, then IsDirty is raised; Init
 * must run before anything is placed, and Dispose stops the polling.
 */
using System.Collections;
using UnityEngine;
using Random = UnityEngine.Random;

namespace Milelix.Rpg
{
    public class GrassByMeshCollider : SharedParticlesController
    {
        /// <summary>
        /// The nine zones form a 3x3 grid indexed row * 3 + column, where the row runs along z and
        /// the column along x, so index 4 is the camera's own zone.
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
        /// int.MaxValue means no zone has been placed yet. For ordinary zone coordinates no
        /// neighbour test in SwitchZone matches it, so the first switch places all nine zones.
        /// </summary>
        private int _currentX = int.MaxValue;
        private int _currentZ = int.MaxValue;
        private int[][] _zones;
        private float _rayStartY;
        private float _rayLength;
        private Vector3 _upOffset = new Vector3(0, .5f, 0);
        
        /// <summary>
        /// The cast truncates. With the defaults, 20 / 2 gives 10 particles per side, 100 per zone
        /// and 900 in total.
        /// </summary>
        private int ZoneSizeInParticles => (int) (ParticleZoneSize / ParticlesInterval);
        private int ZoneLengthInParticles => ZoneSizeInParticles * ZoneSizeInParticles;
        private int MaxParticlesCount => ZoneLengthInParticles * ParticlesZoneCount;
        
        /// <summary>
        /// The number of slots this controller needs in the shared particle array, which is 900
        /// with the defaults.
        /// </summary>
        public override int RequiredParticlesCount => MaxParticlesCount;

        public override void Init(int offset, ParticleSystem.Particle[] particles) {
            _allParticles = particles;
            Offset = offset;
            _currentX = int.MaxValue;
            _currentZ = int.MaxValue;
            var bounds = MeshCollider.sharedMesh.bounds;
            // The ray starts 1 unit above the top of the mesh bounds, and its length reaches 1
            // unit below their bottom.
            _rayStartY = bounds.center.y + bounds.extents.y + 1f;
            _rayLength = bounds.extents.y * 2 + 2;
            // Zone i starts with the contiguous block Offset + i * ZoneLengthInParticles onward.
            // Later moves only swap these arrays between grid positions and never create new ones.
            _zones = new int[ParticlesZoneCount][];

            for (var i = 0; i < ParticlesZoneCount; i++) {
                var zone = new int[ZoneLengthInParticles];
                for (var j = 0; j < ZoneLengthInParticles; j++)
                    zone[j] = Offset + (i * ZoneLengthInParticles) + j;
                _zones[i] = zone;
            }

            // Starts the polling loop that drives every later placement.
            StartCoroutine(Work());
        }

        /// <summary>
        /// Stops the polling coroutine and releases the reference to the shared particle array.
        /// </summary>
        public override void Dispose() {
            StopAllCoroutines();
            _allParticles = null;
        }


        /// <summary>
        /// A step of one zone along a single axis places only three zones again. A diagonal step
        /// runs two such moves, placing six zones, and any larger jump places all nine.
        /// </summary>
        private void SwitchZone(int x, int z) {
            if (x == _currentX && z == _currentZ + 1) MoveForward(x, z);
            else if (x == _currentX && z == _currentZ - 1) MoveBack(x, z);
            else if (x == _currentX + 1 && z == _currentZ) MoveRight(x, z);
            else if (x == _currentX - 1 && z == _currentZ) MoveLeft(x, z);
            else if (Mathf.Abs(x - _currentX) == 1 && Mathf.Abs(z - _currentZ) == 1) {
                // The x move runs first, using the old z, so that its placed column matches the
                // grid before the rows shift. The z move then uses the new x.
                if (x > _currentX) MoveRight(x, _currentZ);
                else MoveLeft(x, _currentZ);
                if (z > _currentZ) MoveForward(x, z);
                else MoveBack(x, z);
            }
            else MoveAll(x, z);
            _currentX = x;
            _currentZ = z;
            // Marks the shared particle positions as changed.
            IsDirty = true;
        }

        /// <summary>
        /// A step of +1 in z: rows slide down one row and keep their positions. The old bottom row
        /// (0-2) becomes the new top row (6-8) and is placed again.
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
        /// The mirror of MoveForward: the old top row becomes the new bottom row (0-2) and is
        /// placed again.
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
        /// A step of +1 in x: the old left column (0, 3, 6) becomes the new right column (2, 5, 8)
        /// and is placed again.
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
        /// The mirror of MoveRight: the old right column becomes the new left column (0, 3, 6) and
        /// is placed again.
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

        /// <summary>
        /// Used for the first placement and for any jump of more than one zone.
        /// </summary>
        private void MoveAll(int x, int z) {
            for (var i = 0; i < ParticlesZoneCount; i++) Place(i, x, z);
        }

        /// <summary>
        /// It waits in real time, so it keeps running when the time scale is zero. Until
        /// Camera.main exists, each pass only tries to cache its transform.
        /// </summary>
        private IEnumerator Work() {
            while (true) {
                yield return new WaitForSecondsRealtime(CheckInterval);
                if (_cameraTransform == null) {
                    if (Camera.main != null)
                        _cameraTransform = Camera.main.transform;
                    continue;
                }
                // The sample point is 2 units ahead of the camera. FloorToInt handles negative
                // values, so pos.x 45 gives zone 2 and pos.x -5 gives zone -1 when the zone size
                // is 20.
                var pos = _cameraTransform.position + _cameraTransform.forward * 2; 
                var x = Mathf.FloorToInt(pos.x / ParticleZoneSize);
                var z = Mathf.FloorToInt(pos.z / ParticleZoneSize);
                // Nothing is placed while the point stays in the same zone.
                if (x == _currentX)
                    if (z == _currentZ)
                        continue;

                SwitchZone(x, z);
            }
        }

        /// <summary>
        /// The zone's cell is the centre zone offset by (index % 3 - 1, index / 3 - 1); for
        /// example, index 5 is one zone further in x and at the same z. Each grid point is spaced
        /// ParticlesInterval apart and jittered by up to ±ParticlesInterval on both axes. The
        /// cursor fills the zone's index block in order.
        /// </summary>
        private void Place(int zoneIndex, int zoneX, int zoneZ) {
            float Jitter() => Random.Range(-ParticlesInterval, ParticlesInterval);
            zoneX += zoneIndex % 3 - 1;
            zoneZ += zoneIndex / 3 - 1;
            var particlesCursor = 0;
            for (var i = 0; i < ZoneSizeInParticles; i++)
            for (var j = 0; j < ZoneSizeInParticles; j++) {
                var position = new Vector3(zoneX * ParticleZoneSize + i * ParticlesInterval + Jitter(), _rayStartY,
                    zoneZ * ParticleZoneSize + j * ParticlesInterval + Jitter());
                // PhysicHelper.Hits is a shared buffer, so the hits are read straight away, before
                // any other cast can overwrite them.
                var hitsCount = Physics.RaycastNonAlloc(position, Vector3.down, PhysicHelper.Hits, _rayLength, LayerMask);
                // A grid point whose ray hits nothing puts its particle at the world origin.
                if (hitsCount <= 0) position = Vector3.zero;
                else position = PhysicHelper.Hits[Random.Range(0, hitsCount)].point + _upOffset;
                var particlesIndex = _zones[zoneIndex][particlesCursor];
                _allParticles[particlesIndex].position = position;
                particlesCursor++;
            }
        }
    }
}
