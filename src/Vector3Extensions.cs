/*
 * Returns the position moved by an independent random offset on each axis, so the result lies in a
 * cube centred on it with half-size halfSize.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public static class Vector3Extensions
    {
        public static Vector3 GetRandom(this Vector3 position, float halfSize)
        {
            position.x += Random.Range(-halfSize, halfSize);
            position.y += Random.Range(-halfSize, halfSize);
            position.z += Random.Range(-halfSize, halfSize);
            return position;
        }
    }
}
