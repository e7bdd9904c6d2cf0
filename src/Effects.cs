/*
 * Helper data for effects that the inspector can fill in. SpawnPointObject picks a random point
 * around a transform, and HitEffectData spawns a short-lived, randomly rolled effect prefab under
 * the world root.
 */
using System;
using UnityEngine;
using UnityEngine.Serialization;

namespace Milelix.Rpg
{
    public class Effects : MonoBehaviour
    {
        void GetEffect(MaterialTypes weaponMaterial, MaterialTypes targetMaterial)
        {
        }
    }

    [Serializable]
    public class SpawnPointObject
    {
        public Transform Transform;
        public float Size;
        
        public Vector3 Get()
        {
            return Transform.position.GetRandom(Size);
        }
    }
    
    [Serializable]
    public class HitEffectData
    {
        public Transform Prefab;
        /// <summary>
        /// Shown as a 0 to 1 slider in the inspector.
        /// </summary>
        [Range(0.0f, 1.0f)]
        public float MinDamagePercent;
        public float LifeTime;

        public void Spawn(Vector3 position, Vector3 dir)
        {
            // Random roll around the given direction, so that repeated hits look different.
            var rotation = Quaternion.AngleAxis(UnityEngine.Random.Range(0, 360), dir);
            Transform transform = UnityEngine.Object.Instantiate(Prefab, position, rotation, Logic.WorldRoot);
            // The spawned instance is scheduled to be destroyed after LifeTime seconds.
            UnityEngine.Object.Destroy(transform.gameObject, LifeTime);
        }
    }
}
