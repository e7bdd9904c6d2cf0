/*
 * Picks and spawns short-lived hit effects. An entry matches on the hit object's tag and on a
 * surface normal Y no higher than its MinYNormal; Default covers every other hit.
 */
using System.Linq;
using UnityEngine;

namespace Milelix.Rpg
{
    [System.Serializable]
    public class EffectsByTag
    {
        public Transform Effect;
        public string Tag = "Untagged";
        public float MinYNormal = 1;
    }

    [CreateAssetMenu(fileName = "EffectsByTagRoster", menuName = "RpgBase/EffectsByTagRoster")]
    public class EffectsByTagRoster : ScriptableObject
    {
        public static EffectsByTagRoster I => BootConfig.I.PrefabsRoster.EffectsByTagRoster;
        public Transform Default;
        public EffectsByTag[] Effects;

        public Transform GetPrefab(string tag, float surfaceNormalY)
        {
            // The first match in array order wins, so narrower entries belong earlier. A
            // MinYNormal of 1 accepts any surface, because the y of a unit normal never exceeds 1.
            return Effects.FirstOrDefault(x => x.Tag == tag && x.MinYNormal >= surfaceNormalY)?.Effect ?? Default;
        }

        public void Spawn(RaycastHit hit)
        {
            // Angle 0 gives an identity rotation, so the next line sets forward to face the effect
            // along the surface normal.
            var spawned = GameObject.Instantiate(GetPrefab(hit.transform.tag, hit.normal.y), hit.point, Quaternion.AngleAxis(0, hit.normal));
            spawned.transform.forward = hit.normal;
            GameObject.Destroy(spawned.gameObject, 5);
        }

        /// <summary>
        /// Always spawns Default, whatever was hit.
        /// </summary>
        public void SpawnSparks(Vector3 position, Vector3 forward)
        {
            var spawned = GameObject.Instantiate(Default, position, Quaternion.AngleAxis(0, forward));
            spawned.transform.forward = forward;
            GameObject.Destroy(spawned.gameObject, 5);
        }
    }
}
