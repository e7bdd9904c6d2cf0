/*
 * Scene start-up component. It installs its BootConfig as the shared instance before anything
 * reads BootConfig.I, then sets up quality settings, coroutines, user state, UI and audio, and
 * finally disposes the current world.
 */
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace Milelix.Rpg
{
    public class EntryPoint : MonoBehaviour
    {
        public BootConfig BootConfig;

        private void Awake()
        {
            BootConfig.Init(BootConfig);
            QualitySettingsAdapter.Init();
            gameObject.AddComponent<CoroutineStarter>();
            Logic.InitUserState();
            Logic.InitUI();
            Logic.InitAudio();

            Logic.DisposeCurrentWorld();
        }
    }
}
