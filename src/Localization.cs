/*
 * On each enable, replaces the TMP label's text with the translation of Key, upper-cased if
 * requested; an empty key leaves the label untouched.
 */
using TMPro;
using UnityEngine;

namespace Milelix.Rpg
{
    public class Localization : MonoBehaviour
    {
        public TMP_Text Text;
        public string Key;
        public bool ToUpper;

        private void OnEnable()
        {
            if (string.IsNullOrEmpty(Key))
                return;
            var localized = Key.Localize();
            
            if (ToUpper)
                localized = localized.ToUpper();
            
            Text.text = localized;
        }
    }
}
