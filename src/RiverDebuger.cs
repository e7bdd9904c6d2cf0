/*
 * A component that only holds a reference to a WaterConfig.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class RiverDebuger : MonoBehaviour
    {
        public WaterConfig WaterConfig;
    }
}
