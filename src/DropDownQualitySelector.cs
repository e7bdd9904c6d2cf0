/*
 * Fills a TMP dropdown with the engine's quality level names, localized and upper-cased, and
 * preselects the current level. Each later selection is forwarded to
 * QualitySettingsAdapter.SwitchTo.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;

namespace Milelix.Rpg
{
    public class DropDownQualitySelector : MonoBehaviour
    {
        public TMP_Dropdown Dropdown;

        private void Awake()
        {
            // Options are added in quality order after clearing, so an option index equals a
            // quality index and OnSelect can pass it straight through.
            Dropdown.options.Clear();
            for (var i = 0; i < QualitySettingsAdapter.Names.Length; i++)
            {
                var qualityName = QualitySettingsAdapter.Names[i];
                Dropdown.options.Add(new TMP_Dropdown.OptionData(qualityName.Localize().ToUpper()));
                if (i == QualitySettingsAdapter.CurrentQuality)
                    Dropdown.value = Dropdown.options.Count - 1;
            }
            
            Dropdown.onValueChanged.AddListener(OnSelect);
        }

        private void OnDestroy()
        {
            Dropdown.onValueChanged.RemoveAllListeners();
        }

        private void OnSelect(int qualityIndex)
        {
            QualitySettingsAdapter.SwitchTo(qualityIndex);
        }
    }
}
