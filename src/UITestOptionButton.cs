/*
 * Test menu button: Init sets its label, replaces any earlier click handler with the given action
 * and returns itself for chaining.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Milelix.Rpg
{
    public class UITestOptionButton : MonoBehaviour
    {
        public TMP_Text Text;
        public Button Button;

        public UITestOptionButton Init(string name, Action onClick)
        {
            Button.onClick.RemoveAllListeners();
            Button.onClick.AddListener(() =>
            {
                onClick?.Invoke();
            });

            Text.text = name;

            return this;
        }
    }
}
