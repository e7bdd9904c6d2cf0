/*
 * Attitude data: a UnitAttitude asset holds behaviour flags and distances, and a
 * UnitAttitudeConfig maps other unit configs to attitudes with a default.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "UnitAttitude", menuName = "RpgBase/UnitAttitude")]
    public class UnitAttitude : ScriptableObject
    {
        public int Priority;
        public bool ForcedAttack;
        public bool WarningIfAttacked;
        public bool WarningIfArmed;
        public bool EscapeForced;
        public bool NeverAttack;
        public bool Defeat;
        public bool Follow;
        public float MaxDistanceToBeginAttack = 5f;
        public float MaxDistanceToBeginWarning = 7f;
        public float WarningDuration = 5f;
        public float FollowDist = 5f;
    }

    [CreateAssetMenu(fileName = "UnitAttitudeConfig", menuName = "RpgBase/UnitAttitudeConfig")]
    public class UnitAttitudeConfig : ScriptableObject
    {
        public UnitAttitude DefaultUnitAttitude;
        public AttitudeData[] AttitudeData;

        public UnitAttitude Get(UnitAttitudeConfig otherUnit)
        {
            // Entries are scanned in array order, so only the first entry for a given unit counts.
            // Without a match, the default attitude is returned.
            foreach (var attitudeData in AttitudeData)
            {
                if(attitudeData.Unit == otherUnit)
                    return attitudeData.Attitude;
            }
            return DefaultUnitAttitude;
        }
    }
    
    [System.Serializable]
    public class AttitudeData
    {
        public UnitAttitudeConfig Unit;
        public UnitAttitude Attitude;
    }
}
