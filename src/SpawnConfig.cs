/*
 * Holds the list of region respawn assets and picks one by id and level.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "SpawnConfig", menuName = "RpgBase/Spawn/SpawnConfig")]
    public class SpawnConfig : ScriptableObject
    {
        public List<RegionRespawn> RegionUnitRespawns;
        public RegionRespawn Get(int id, int level)
        {
            RegionRespawn result = null;
            foreach (var regionUnitRespawn in RegionUnitRespawns)
            {
                if (regionUnitRespawn.Id == id)
                {
                    if (result == null)
                        result = regionUnitRespawn;

                    // Among entries with the id, this keeps the highest level not above the
                    // requested one; if none qualifies, the first match stays. For example, levels
                    // 1, 3 and 5 with request 4 give 3. No id match returns null.
                    if (regionUnitRespawn.Level <= level && (result.Level > level || regionUnitRespawn.Level > result.Level))
                        result = regionUnitRespawn;
                }
            }

            return result;
        }
    }
}
