/*
 * In mobile mode, turns drag motion into look rotation. A drag across the full screen width adds
 * 180 turn units, and vertical motion is inverted.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milelix.Rpg
{
    public class UIInputLookTouchpad : MonoBehaviour, IDragHandler
    {
        public void OnDrag(PointerEventData eventData)
        {
            if (!Logic.UserInput.MobileMode)
                return;
                
            var delta = eventData.delta * 180 / Screen.width;
            delta.y = -delta.y;
            Logic.UserInput.AddTurn(delta);
        }
    }
}
