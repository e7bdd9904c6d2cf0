/*
 * Gives a random point near this bone, within RandomRadius, where an arrow can stick.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class BoneView : MonoBehaviour
    {
        public float RandomRadius = 0.2f;

        public Vector3 GetRandomPosition()
        {
            return transform.position.GetRandom(RandomRadius);
        }
    }
}
