/*
 * Virtual joystick: the drag offset from the touch-down point is clamped per axis to 10% of the
 * screen height and scaled to [-1, 1]. While pressed, Update sends it to UserInput every frame,
 * either as forward movement plus horizontal turning or as a full move axis. Release zeroes the
 * move axis.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milelix.Rpg
{
    public class UserInputJoystick : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
    {
        public bool HorizontalToTurn = true;

        private float MaxDeltaLengthPercent = 0.1f;

        private bool _pressed;
        private Vector2 _value;
        private Vector2 _dragStart;

        public void OnPointerDown(PointerEventData eventData)
        {
            _dragStart = eventData.position;
            _value = Vector2.zero;
            _pressed = true;
            // Calling Update directly sends a zero axis at once, before the first drag arrives.
            Update();
        }

        public void OnDrag(PointerEventData eventData)
        {
            var delta = eventData.position - _dragStart;
            var maxDelta = Screen.height * MaxDeltaLengthPercent;

            // Example: on a 1080-pixel-high screen maxDelta is 108, so a 200-pixel drag to the
            // right gives x = 1.
            delta.x = Mathf.Clamp(delta.x, -maxDelta, maxDelta);
            delta.y = Mathf.Clamp(delta.y, -maxDelta, maxDelta);

            _value = delta / maxDelta;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            Logic.UserInput.SetMoveAxis(Vector2.zero);
            _pressed = false;
        }

        private void Update()
        {
            if (!_pressed)
                return;

            if (HorizontalToTurn)
            {
                // Turning scales with frame time, so full deflection adds 90 turn units per
                // second.
                Logic.UserInput.AddTurn((new Vector2(_value.x, 0)) * 90 * Time.deltaTime);
                Logic.UserInput.SetMoveAxis(new Vector2(0, _value.y));
            }
            else
            {
                Logic.UserInput.SetMoveAxis(_value);
            }
        }
    }
}
