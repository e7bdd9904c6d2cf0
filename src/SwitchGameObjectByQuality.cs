/*
 * Activates only the object whose array index equals the current quality level and deactivates the
 * rest. The choice is reapplied on enable and on every level change.
 */
using UnityEngine;

namespace Milelix.Rpg
{
    public class SwitchGameObjectByQuality : MonoBehaviour
    {
        public GameObject[] GameObjects;

        private void OnEnable()
        {
            QualitySettingsAdapter.OnLevelChanged += OnLevelChanged;
            OnLevelChanged();
        }

        private void OnDisable()
        {
            QualitySettingsAdapter.OnLevelChanged -= OnLevelChanged;
        }

        private void OnLevelChanged()
        {
            // Null entries are skipped. If the level is past the end of the array, every object is
            // turned off.
            for (var i = 0; i < GameObjects.Length; i++)
            {
                var gameObject = GameObjects[i];
                if (gameObject == null)
                    continue;

                gameObject.SetActive(QualitySettingsAdapter.CurrentQuality == i);
            }
        }
    }
}
