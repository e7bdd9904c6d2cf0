/*
 * Serializable pair of a time value and a world position.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [System.Serializable]
    public struct MoveTargetPoint
    {
        public float Time;
        public Vector3 Position;
    }
}
