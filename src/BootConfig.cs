using UnityEngine;

namespace Milelix.Rpg
{
    [CreateAssetMenu(fileName = "BootConfig", menuName = "RpgBase/BootConfig")]
    public class BootConfig : ScriptableObject
    {
        private static BootConfig _inst;
        public static BootConfig I
        {
            get
            {
                // Unity's bool conversion treats a destroyed asset as false, so a destroyed cached
                // instance is loaded again.
                if(_inst) return _inst;
                else return _inst = Resources.Load<BootConfig>("BootConfig");
            }
        }
        
        public static void Init(BootConfig bootConfig)
        {
            _inst = bootConfig;
        }

        public WorldConfig World;
        public SimulationConfig Simulation;
        public PrefabsRoster PrefabsRoster;
        public GameplaySettings GameplaySettings;
        public ConfigRoster ConfigRoster;
        public SoundtrackRoster SoundtrackRoster;
    }
}
