using UnityEngine;

namespace Milelix.Rpg
{
    /// <summary>
    /// Points to the world prefab that is used for this world.
    /// </summary>
    [CreateAssetMenu(fileName = "WorldConfig", menuName = "RpgBase/WorldConfig")]
    public class WorldConfig : EntityConfig
    {
        public WorldGameObject WorldGameObject;
    }
}
