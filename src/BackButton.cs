/*
 * Closes the topmost screen held by UIScreenManager whenever this element receives a pointer
 * click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milelix.Rpg
{
    public class BackButton : MonoBehaviour, IPointerClickHandler
    {
        public void OnPointerClick(PointerEventData eventData)
        {
            UIScreenManager.I.CloseCurrent();
        }
    }
}
