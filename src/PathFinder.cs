/*
 * Keeps a path from an agent to a target and turns it into a steering direction, a distance and
 * points along the way. Callers push positions through Update, UpdateMyPos or SetTarget. Each of
 * these calls OnSomeChange, which rebuilds the path at most once per update interval and then
 * drops the first waypoint once the agent reaches it. A path starts at the agent, snaps to nearby
 * NavMesh points and follows the NavMesh corners. It can take in the route to a climb when the
 * plain path ends far from the target. Static helpers sample the NavMesh for random points, close
 * points and whether a path exists.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;

namespace Milelix.Rpg
{
    public class PathFinder
    {
        /// <summary>
        /// A bit mask for NavMesh queries; 1 selects area index 0.
        /// </summary>
        private static int _areaMask = 1;
        private static int _waterAreaMask = 8;

        private Vector3 _agentPos = Vector3.zero;
        private Vector3 _targetPos = Vector3.zero;
        private Vector3 _direction = Vector3.zero;
        private float _distance;

        private float _updateInterval = 1.0f;
        /// <summary>
        /// -1 is below any Time.time value, so the next change forces a recalculation.
        /// </summary>
        private float _nextUpdateTime;

        /// <summary>
        /// Waypoints in travel order; index 0 is the next one to reach.
        /// </summary>
        private List<Vector3> _calculatedPath = new List<Vector3>();
        private static readonly NavMeshPath emptyNavMeshPath = new NavMeshPath();
        private NavMeshPath _navMeshPath = new NavMeshPath();

        private const float _simplePosDistance = 30.0f;

        private NavigationClimbData _climbingData;
        public NavigationClimbData Climbing => _climbingData;

        public PathFinder(float updateInterval = 1.0f)
        {
            _updateInterval = updateInterval;
            _nextUpdateTime = -1;
        }

        public void Reset()
        {
            _climbingData = null;
            _nextUpdateTime = -1;
            _calculatedPath.Clear();
        }

        public void Update(Vector3 myPos, Vector3 targetPos)
        {
            _agentPos = myPos;
            _targetPos = targetPos;
            OnSomeChange();
        }

        public void UpdateMyPos(Vector3 pos)
        {
            _agentPos = pos;
            OnSomeChange();
        }

        public void SetTarget(Vector3 pos)
        {
            _targetPos = pos;
            OnSomeChange();
        }

        public Vector3 GetDirection()
        {
            return _direction;
        }

        /// <summary>
        /// Walks the waypoints from index 0, not from the agent. For (0,0,0),(3,0,0),(3,0,4) and
        /// dist 5, dist becomes 2 and then -2 with i=2. It steps back to i=1 with dist 2 and
        /// returns (3,0,2). A distance beyond the path's length returns the last waypoint.
        /// </summary>
        public Vector3 GetPointOnPath(float dist)
        {
            Vector3 pos = _agentPos;
            if (dist <= 0 || _calculatedPath.Count == 0)
                return pos;
            int i = 0;
            while (dist > 0 && i < _calculatedPath.Count - 1)
            {
                dist -= Vector3.Distance(_calculatedPath[i], _calculatedPath[i + 1]);
                i++;
            }

            if (dist < 0)
            {
                i--;
                dist += Vector3.Distance(_calculatedPath[i], _calculatedPath[i + 1]);
                pos = _calculatedPath[i] + (_calculatedPath[i + 1] - _calculatedPath[i]).normalized * dist;
            }
            else
            {
                pos = _calculatedPath[_calculatedPath.Count - 1];
            }

            // Clearing the timer makes the next line rebuild the path right away, so every call
            // here pays for a full recalculation.
            _nextUpdateTime = -1;
            OnSomeChange();
            Debug.DrawRay(pos, Vector3.up, Color.green, _updateInterval);
            return pos;
        }

        public float GetDistance()
        {
            return _distance;
        }

        public bool HasBackNavMesh()
        {
            NavMeshHit hit;
            // Tests for NavMesh within 1 unit of a point 3 units behind the agent, against the
            // steering direction.
            return NavMesh.SamplePosition(_agentPos - GetDirection() * 3, out hit, 1, _areaMask);
        }

        public static Vector3 RandomPoint(Vector3 center, float radius)
        {
            // The integer Random.Range gives a whole-degree heading from 0 to 358. If no NavMesh
            // lies within the radius, the unsnapped offset point is returned.
            center += Quaternion.AngleAxis(Random.Range(0, 359), Vector3.up) * Vector3.forward * radius;
            NavMeshHit hit;
            if (NavMesh.SamplePosition(center, out hit, radius, _areaMask))
            {
                return hit.position;
            }

            return center;
        }

        void OnSomeChange()
        {
            if (Time.time > _nextUpdateTime)
            {
                _nextUpdateTime = Time.time + _updateInterval;
                RecalcPath();
            }

            // Runs on every change, even when the interval has not elapsed yet.
            PathCleaner();
        }

        public static bool HasPath(Vector3 start, Vector3 end)
        {
            return NavMesh.CalculatePath(start, end, _areaMask, emptyNavMeshPath);
        }

        /// <summary>
        /// Tries integer offsets in growing cubes: j=0 tests pos itself, and j=1 tests 27 offsets,
        /// the centre among them. The default dist of 2 makes at most 28 samples. It returns the
        /// first hit in loop order, which need not be the nearest, and falls back to pos.
        /// </summary>
        public static Vector3 GetClosestNavPoint(Vector3 pos, int dist = 2)
        {
            for (int j = 0; j < dist; j++)
                for (int k = -j; k <= j; k++)
                for (int l = -j; l <= j; l++)
                for (int m = -j; m <= j; m++)
                {
                    if (NavMesh.SamplePosition(pos + new Vector3(k * 1f, l * 1f, m * 1f), out var hit, 1.5f, _areaMask))
                    {
                        return hit.position;
                    }
                }

            return pos;
        }

        void PathCleaner()
        {
            // At least one waypoint always remains. _distance is not updated here, so GetDistance
            // reflects the last recalculation.
            if (_calculatedPath.Count > 1)
            {
                Vector3 delta = _calculatedPath[0] - _agentPos;
                delta.y = 0;
                var magnitude = delta.magnitude;
                if (magnitude < 0.1f)
                {
                    _calculatedPath.RemoveAt(0);
                    RecalcDir();
                }
            }
        }

        /// <summary>
        /// Sums agent to first waypoint, each segment, and last waypoint to target. It needs a
        /// non-empty path, which RecalcPath always builds.
        /// </summary>
        void RecalcDist()
        {
            _distance = 0;
            for (int i = 0; i < _calculatedPath.Count; i++)
            {
                if (i == 0)
                {
                    _distance += Vector3.Distance(_agentPos, _calculatedPath[i]);
                }
                else
                {
                    _distance += Vector3.Distance(_calculatedPath[i - 1], _calculatedPath[i]);
                }
            }

            // helps with path agains walls
            _distance += Vector3.Distance(_calculatedPath[_calculatedPath.Count - 1], _targetPos);
        }

        void RecalcDir()
        {
            if (_calculatedPath.Count == 0)
                return;

            _direction = _calculatedPath[0] - _agentPos;
            _direction.y = 0;
            // Drops waypoints lying straight above or below the agent, keeping the last one.
            while (_calculatedPath.Count > 1 && _direction == Vector3.zero)
            {
                _calculatedPath.RemoveAt(0);
                _direction = _calculatedPath[0] - _agentPos;
                _direction.y = 0;
            }

            _direction = _direction.normalized;

            // A zero direction with distance left, such as a target straight above, gets a random
            // horizontal heading so the agent moves off the spot.
            if (_direction == Vector3.zero && _distance > 0.5f)
            {
                _direction = Quaternion.AngleAxis(Random.Range(0, 359), Vector3.up) * Vector3.forward;
            }
        }

        void RecalcPath()
        {
            _climbingData = null;

            Vector3 closestAgentPoint = GetClosestNavPoint(_agentPos);
            Vector3 closestTargetPoint = GetClosestNavPoint(_targetPos);

            _calculatedPath.Clear();

            _calculatedPath.Add(_agentPos);
            _calculatedPath.Add(closestAgentPoint);
            // CalculatePath also returns true for a partial path, so the corners may stop short of
            // the target.
            if (NavMesh.CalculatePath(closestAgentPoint, closestTargetPoint, _areaMask, _navMeshPath))
            {
                foreach (Vector3 p in _navMeshPath.corners)
                {
                    _calculatedPath.Add(p);
                }
            }

            // A last point more than 5 units from the snapped target means a partial or failed
            // path, so a climb route is tried.
            if (Vector3.Distance(closestTargetPoint, _calculatedPath[_calculatedPath.Count - 1]) > 5)
            {
                TryAddClimbing(closestAgentPoint, closestTargetPoint);
            }

            _calculatedPath.Add(closestTargetPoint);
            _calculatedPath.Add(_targetPos);

            RecalcDist();
            RecalcDir();
        }

        private void TryAddClimbing(Vector3 closestAgentPoint, Vector3 closestTargetPoint)
        {
            NavigationClimbData climbing = Logic.CurrentWorldGameObject.NavigationConfig.Climbing.GetClosestClimbing(_agentPos);
            if (climbing == null)
            {
                return;
            }

            if (!NavMesh.CalculatePath(climbing.EndPosition, closestTargetPoint, _areaMask, _navMeshPath))
                return;
            // This call runs last, so _navMeshPath holds the leg from the agent to the climb start.
            // The climb is kept only if both legs exist.
            if (!NavMesh.CalculatePath(closestAgentPoint, climbing.StartPosition, _areaMask, _navMeshPath))
                return;

            _climbingData = climbing;
            // Only the leg to the climb start is appended; RecalcPath then adds the snapped
            // target, and the climb itself is exposed through Climbing.
            _calculatedPath.AddRange(_navMeshPath.corners);
        }
    }
}
