/*
 * When enabled, shows the test switch button and wires it to toggle the TestingUI object on and
 * off.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Milelix.Rpg
{
    public class TestActivator : MonoBehaviour
    {
        public Button SwitchTestUIButton;
        public Transform TestingUI;
        
        private void OnEnable()
        {
            SwitchTestUIButton.gameObject.SetActive(true);
            // Without this, a second enable would add a second toggle and each click would cancel
            // itself out.
            SwitchTestUIButton.onClick.RemoveAllListeners();
            SwitchTestUIButton.onClick.AddListener(() => TestingUI.gameObject.SetActive(!TestingUI.gameObject.activeSelf));
        }
    }
}
