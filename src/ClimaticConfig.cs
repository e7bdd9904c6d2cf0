/*
 * Asset holding the sun lighting curve and the day length; DayDuration defaults to 1800 (60 × 30).
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "ClimaticConfig", menuName = "RpgBase/World/ClimaticConfig")]
    public class ClimaticConfig : ScriptableObject
    {
        public AnimationCurve SunLighting;
        public float DayDuration = 60 * 30;
    }
}
