/*
 * Computes the height of the water surface at a point and decides whether a point is in water. For
 * the sea height, a point whose x and z fall inside one of the ExcludeAreas boxes gets that box's
 * bottom as its surface. Any other point gets a wave around GlobalSeeLevel, animated by world
 * time. CheckPointInWater first compares the point with that sea surface, then falls back to a
 * downward raycast against river colliders, which also gives a flow velocity from the slope.
 */
using UnityEngine; 

namespace Milelix.Rpg
{
    public class WaterConfig : MonoBehaviour
    {
        public float GlobalSeeLevel = 100;
        public float Speed = 1;
        public float Amplitude = 1;
        public float Step = 1;
        public LayerMask RiverMask;
        public Bounds[] ExcludeAreas;
        public bool DrawGizmos = true;

        /// <summary>
        /// A cache of each exclude area's edges, built on the first call to GetSeeSurfacePoint and
        /// not rebuilt later.
        /// </summary>
        private float[] _excludeAreasXMins;
        private float[] _excludeAreasZMins;
        private float[] _excludeAreasXMaxs;
        private float[] _excludeAreasZMaxs;
        private float[] _excludeAreasYs;

        public static WaterConfig I => Logic.CurrentWorldGameObject.WaterConfig;

        public Vector3 GetSeeSurfacePoint(Vector3 point)
        {
            if (_excludeAreasXMins == null)
            {
                _excludeAreasXMins = new float[ExcludeAreas.Length];
                _excludeAreasZMins = new float[ExcludeAreas.Length];
                _excludeAreasXMaxs = new float[ExcludeAreas.Length];
                _excludeAreasZMaxs = new float[ExcludeAreas.Length];
                _excludeAreasYs = new float[ExcludeAreas.Length];
                for (int i = 0; i < ExcludeAreas.Length; i++)
                {
                    var area = ExcludeAreas[i];
                    _excludeAreasXMins[i] = area.center.x - area.extents.x;
                    _excludeAreasZMins[i] = area.center.z - area.extents.z;
                    _excludeAreasXMaxs[i] = area.center.x + area.extents.x;
                    _excludeAreasZMaxs[i] = area.center.z + area.extents.z;
                    // Inside an area the surface is the bottom of its box; for example, center y
                    // 50 with extent y 10 gives 40.
                    _excludeAreasYs[i] = area.center.y - area.extents.y;
                }
            }
            // Only x and z are tested, and the edges count as inside. The first matching area in
            // array order wins.
            for (int i = 0; i < ExcludeAreas.Length; i++)
            {
                if (point.x < _excludeAreasXMins[i]) continue;
                if (point.z < _excludeAreasZMins[i]) continue;
                if (point.x > _excludeAreasXMaxs[i]) continue;
                if (point.z > _excludeAreasZMaxs[i]) continue;
                return new Vector3(point.x, _excludeAreasYs[i], point.z);
            }
            var wavePhase = (float) Logic.GameState.World.CurrentTime * Speed; 
            // Averaging two sines and adding 1 keeps waveHeight in [0, 2]. The surface therefore
            // stays between GlobalSeeLevel and GlobalSeeLevel + 2 * Amplitude.
            var waveHeight = (Mathf.Sin(point.x / Step + wavePhase) + Mathf.Sin(point.z / Step + wavePhase)) / 2 + 1;
            // With phase 0, a point at x 0 and z 0 gives sines of 0, so waveHeight is 1 and the
            // level is 100 + 1 = 101 with the defaults.
            var levelWithAddons = GlobalSeeLevel + waveHeight * Amplitude;
            return new Vector3(point.x, levelWithAddons, point.z);
        }

        /// <summary>
        /// Sea water gives zero speed. If the river check fails, surfPoint keeps the sea surface
        /// point even though the result is false.
        /// </summary>
        public bool CheckPointInWater(Vector3 point, out Vector3 surfPoint, out Vector3 speed)
        {
            speed = Vector3.zero;
            surfPoint = GetSeeSurfacePoint(point);
            
            // check in deep water
            if (surfPoint.y >= point.y) return true;
            
            // check in rivers
            return CheckPointInRiver(point, ref surfPoint, ref speed);
        } 

        /// <summary>
        /// Casts down from GlobalRiverDeep above the point. Only the nearest hit is used, and its
        /// slope sets the flow.
        /// </summary>
        public bool CheckPointInRiver(Vector3 point, ref Vector3 surfPoint, ref Vector3 speed)
        {
            // The ray starts GlobalRiverDeep above the point and runs that distance plus
            // PhysicSafeDist, so it ends PhysicSafeDist below the point. On a miss, surfPoint and
            // speed are left as they were.
            if (!Physics.Raycast(
                point + Vector3.up * SimulationConfig.I.GlobalRiverDeep, Vector3.down,
                out var hit,
                SimulationConfig.I.GlobalRiverDeep + SimulationConfig.I.PhysicSafeDist, RiverMask)) return false;
            surfPoint = hit.point;
            var slopeRotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
            // The horizontal part of the normal points downhill. Rotating it by the slope rotation
            // tilts it to lie along the surface. On flat ground it is zero, so the speed is zero
            // too.
            var flowDirection = hit.normal; flowDirection.y = 0;
            flowDirection = slopeRotation * flowDirection.normalized;
            // The angle equals the slope in degrees. Below 0.2 degrees the flow is zero; otherwise
            // it is the angle times the multiplier, clamped between the river's minimum and
            // maximum speed.
            var angle = Quaternion.Angle(Quaternion.identity, slopeRotation);
            var flowSpeed = angle > 0.2f
                ? Mathf.Clamp(angle * SimulationConfig.I.GlobalRiverSpeedByAngleMultiplier, SimulationConfig.I.GlobalRiverMinSpeed,  SimulationConfig.I.GlobalRiverMaxSpeed)
                : 0;
            speed = flowDirection * flowSpeed; 
            return true;
        }

        /// <summary>
        /// Draws every exclude area as a half-transparent white box when DrawGizmos is set.
        /// </summary>
        private void OnDrawGizmos()
        {
            if (!DrawGizmos) return;
            
            Gizmos.color = new Color(1, 1, 1, .5f);
            foreach (var excludeArea in ExcludeAreas)
            {
                Gizmos.DrawCube(excludeArea.center, excludeArea.size);
            }
        }
    }
}
