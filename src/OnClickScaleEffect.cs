/*
 * Shrinks a target transform to 90% while the pointer is held on this element. Scale returns to
 * exactly one on release or when the pointer leaves.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milelix.Rpg
{
    public class OnClickScaleEffect : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
    {
        public Transform Scaled;

        private const float PressedScale = 0.9f;

        private bool _pressed;

        private void OnValidate()
        {
            // GetComponentInChildren also searches this object itself, and every GameObject has a
            // Transform, so this picks the component's own transform.
            if (Scaled == null)
                Scaled = GetComponentInChildren<Transform>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            SetPressed(true);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            SetPressed(false);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            SetPressed(false);
        }
        
        private void SetPressed(bool pressed)
        {
            // Repeated states are skipped, so exit followed by up does no extra work. Restoring
            // sets the scale to one rather than to any earlier scale.
            if (_pressed == pressed)
                return;
            _pressed = pressed;
            Scaled.localScale = _pressed ? Vector3.one * PressedScale : Vector3.one;
        }
    }
}
