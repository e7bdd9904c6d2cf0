/*
 * Town definition holding its view prefab, its buildings and two unit spawn points named for
 * initial and restore placement of the player.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "TownConfig", menuName = "RpgBase/TownConfig")]
    public class TownConfig : EntityConfig
    {
        public TownView TownView;
        public BuildingConfig[] Buildings;
        public UnitSpawnPointData InitPlayerSpawn;
        public UnitSpawnPointData RestorePlayerSpawn;
    }
}
