/*
 * An asset listing soundtrack clips plus a separate night list. Night mode is allowed only when
 * NightlyClips has at least one entry.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = nameof(SoundtrackConfig), menuName = "RpgBase/Audio/" + nameof(SoundtrackConfig))]
    public class SoundtrackConfig : ScriptableObject
    {
        public AudioClip[] Clips;
        public AudioClip[] NightlyClips;

        public bool AllowNightlyMode => NightlyClips.Length != 0;
    }
}
