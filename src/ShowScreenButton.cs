/*
 * On click, asks UIScreenManager to show the assigned screen as the next one.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milelix.Rpg
{
    public class ShowScreenButton : MonoBehaviour, IPointerClickHandler
    {
        public RectTransform Screen;

        public void OnPointerClick(PointerEventData eventData)
        {
            UIScreenManager.I.ShowNext(Screen);
        }
    }
}
