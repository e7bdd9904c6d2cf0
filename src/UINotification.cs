/*
 * Shows a message by activating a target object, then hides that object five real-time seconds
 * later through the shared CoroutineStarter.
 */
using TMPro;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UINotification : MonoBehaviour
    {
        public GameObject GameObject;
        public TMP_Text Text;

        public void Show(string text)
        {
            Text.text = text;
            GameObject.SetActive(true);
            CoroutineStarter.I.Invoke(Clear, 5);
        }

        private void Clear()
        {
            GameObject.SetActive(false);
        }
    }
}
