/*
 * Hit zone with a position, a half size (0.5 by default) and a damage multiplier;
 * UnitConfig.Colliders lists these per unit.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [System.Serializable]
    public class HitCollider
    {
        public Vector3 Position;
        public float HalfSize = 0.5f;
        public float DamageMultiplier = 1f;
    }
}
