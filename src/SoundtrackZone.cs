/*
 * Asset pairing one soundtrack config with the world-space boxes where it applies; any box
 * containing the player selects it.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "SoundtrackZone", menuName = "RpgBase/Audio/SoundtrackZone")]
    public class SoundtrackZone : ScriptableObject
    {
        public SoundtrackConfig SoundtrackConfig;
        public Bounds[] Bounds;
    }
}
