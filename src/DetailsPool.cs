/*
 * Static pool of instances keyed by source prefab: Get reuses an inactive pooled instance or
 * instantiates a new one under the world root, and Return deactivates an instance and queues it
 * under its prefab.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public static class DetailsPool
    {
        static Dictionary<Transform, List<Transform>> Pool = new Dictionary<Transform, List<Transform>>();

        public static Transform Get(Transform prefab)
        {
            if (!Pool.ContainsKey(prefab))
                Pool.Add(prefab, new List<Transform>());
            // Instances destroyed with an old world are dropped.
            Pool[prefab].RemoveAll(inst => inst == null);

            if (Pool[prefab].Count <= 0)
            {
                return Object.Instantiate(prefab, Logic.WorldRoot);
            }
            else
            {
                var inst = Pool[prefab][0];
                Pool[prefab].RemoveAt(0);
                // Pooled instances are kept inactive and handed out active again.
                inst.gameObject.SetActive(true);
                return inst;
            }
        }

        public static void Return(Transform prefab, Transform inst)
        {
            inst.gameObject.SetActive(false);
            // The prefab key exists only once Get has been called for that prefab; otherwise this
            // indexer throws.
            Pool[prefab].Add(inst);
        }
    }
}
