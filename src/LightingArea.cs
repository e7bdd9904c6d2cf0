/*
 * Box volume for lighting classification. It deactivates itself on Start but still answers Contain
 * by converting the point into local space and testing it against a unit cube centred on the
 * origin.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class LightingArea : MonoBehaviour
    {
        public LightingAreaTypes Type;

        public void Start()
        {
            gameObject.SetActive(false);
        }

        public bool Contain(Vector3 point)
        {
            var v = transform.InverseTransformPoint(point);
            return v.x < 0.5f && v.x > -0.5f &&
                   v.y < 0.5f && v.y > -0.5f &&
                   v.z < 0.5f && v.z > -0.5f;
        }
    }
}
