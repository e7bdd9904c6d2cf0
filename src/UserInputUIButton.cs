/*
 * When clicked, records a press of the configured button type in UserInput, which is then consumed
 * through TakePressedButton like keyboard input.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milelix.Rpg
{
    public class UserInputUIButton : MonoBehaviour, IPointerClickHandler
    {
        public ButtonTypes ButtonType;

        public void OnPointerClick(PointerEventData eventData)
        {
            Logic.UserInput.SetButtonPressed(ButtonType);
        }
    }
}
