/*
 * A component with a Bounds box and an array of transforms named AreaParts, and no behaviour.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class WaterArea : MonoBehaviour
    {
        public Bounds Bounds;
        public Transform[] AreaParts;
    }
}
