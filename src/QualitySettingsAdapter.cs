/*
 * Caches the engine's quality level and switches it. OnLevelChanged is raised so that listeners,
 * such as the per-level object toggles, can react.
 */
using System;
using UnityEngine;

namespace Milelix.Rpg
{
    public static class QualitySettingsAdapter
    {
        private static int _current;
        public static event Action OnLevelChanged;
        public static int CurrentQuality => _current;
        public static string[] Names => QualitySettings.names;

        public static void Init()
        {
            // Until Init runs, CurrentQuality reports 0 whatever the engine level actually is.
            _current = QualitySettings.GetQualityLevel();
        }

        public static void SwitchTo(int level)
        {
            _current = level;
            QualitySettings.SetQualityLevel(level);
            Debug.Log($"[{nameof(QualitySettingsAdapter)}] {nameof(SwitchTo)} {level}");
            OnLevelChanged?.Invoke();
        }
    }
}
