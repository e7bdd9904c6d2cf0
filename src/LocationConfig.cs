/*
 * Entity config holding one world position, which dialog results pass to guide jobs.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "LocationConfig", menuName = "RpgBase/LocationConfig")]
    public class LocationConfig : EntityConfig
    {
        public Vector3 Position;
    }
}
