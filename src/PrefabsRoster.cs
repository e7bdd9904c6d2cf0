using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "PrefabsRoster", menuName = "RpgBase/PrefabsRoster")]
    public class PrefabsRoster : ScriptableObject
    {
        public CameraController CameraController;
        public Transform Effect;
        public EffectsByTagRoster EffectsByTagRoster;
        
        public UI UI;
        
        /// <summary>
        /// Resolved through BootConfig.I, so it works only once that config is available.
        /// </summary>
        public static PrefabsRoster I => BootConfig.I.PrefabsRoster;
    }
}
