/*
 * Turns climb markers placed in the scene into plain data records and stores them in a position
 * cache, so an agent can look up the nearest climb. Each NavigationClimbPoint copies the world
 * positions of its two transforms and its own rotation. NavigationClimbing.Init creates the cache
 * and fills it, so it must run before GetClosestClimbing.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Milelix.Rpg
{
    [Serializable]
    public class NavigationClimbPoint : MonoBehaviour
    {
        public UnitActionTypes ActionType;
        public Transform StartPosition;
        public Transform EndPosition;
        /// <summary>
        /// Always returns true. StartPosition and EndPosition must both be assigned, because their
        /// positions are read when the record is built.
        /// </summary>
        public bool TryCreateData(out NavigationClimbData data)
        {
            data = new NavigationClimbData()
            {
                ActionType = ActionType,
                StartPosition = StartPosition.position,
                EndPosition = EndPosition.position,
                StartRotation = transform.rotation
            };
            return true;
        }
    }
    public class NavigationClimbData : IPositionGetter
    {
        public Vector3 StartPosition;
        public Vector3 EndPosition;
        public Quaternion StartRotation;
        public UnitActionTypes ActionType;
        /// <summary>
        /// Position returns the start point, so cache lookups measure distance to where the climb
        /// begins.
        /// </summary>
        public Vector3 Position => StartPosition;
    }

    

    public class NavigationClimbing : MonoBehaviour
    {
        public NavigationClimbPoint[] Points;
        private PositionsCash<NavigationClimbData> _climbCache;
        public void Init(Bounds worldBounds)
        {
            _climbCache = new PositionsCash<NavigationClimbData>(worldBounds, 10);
            foreach (var navigationClimbPoint in Points)
            {
                if (navigationClimbPoint.TryCreateData(out NavigationClimbData data))
                    _climbCache.OnPositionUpdated(data);
            }
        }

        public NavigationClimbData GetClosestClimbing(Vector3 agentPos)
        {
            // Passes 10f along with the agent position and takes the first result, or null when
            // the cache returns nothing.
            return _climbCache.GetClosest(agentPos, 10f).FirstOrDefault();
        }
    }
}
