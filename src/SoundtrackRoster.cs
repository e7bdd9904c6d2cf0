using UnityEngine;

namespace Milelix.Rpg
{
    /// <summary>
    /// Asset holding the clip pools and zone definitions for SoundtrackController.
    /// </summary>
    [CreateAssetMenu(fileName = "SoundtrackRoster", menuName = "RpgBase/Audio/SoundtrackRoster")]
    public class SoundtrackRoster : ScriptableObject
    {
        public AudioClip[] MenuClips;
        public AudioClip[] WarningClips;
        public AudioClip[] BattleClips;
        public AudioClip[] VictoryClips;
        public SoundtrackConfig DefaultZone;
        public SoundtrackZone[] Zones;

        /// <summary>
        /// Reached through BootConfig and not cached, so it follows whatever BootConfig currently
        /// holds.
        /// </summary>
        public static SoundtrackRoster I => BootConfig.I.SoundtrackRoster;
    }
}
