/*
 * Press-and-hold button: a short click raises OnClick once, while holding fires repeated, growing
 * bursts of OnClick from Update. Pointer exit, drag start and disabling end the hold; OnDispose
 * also drops all subscribers so the button can be reused.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Milelix.Rpg
{
    public class UIButton : MonoBehaviour, IPointerDownHandler, IPointerExitHandler, IBeginDragHandler,
        IPointerClickHandler
    {
        public event Action OnClick;

        private bool _pressed;
        private float _delayToAutoAction;
        private int _autoActionTicker;

        public void OnPointerDown(PointerEventData eventData)
        {
            print("OnPointerDown");
            
            _pressed = true;
            _delayToAutoAction = 0.5f;
            _autoActionTicker = 0;
        }
        
        public void OnPointerClick(PointerEventData eventData)
        {
            print("OnPointerClick");
            
            // Only a click with no auto-repeat yet counts, so releasing after a hold adds no extra
            // click.
            if (_pressed && _autoActionTicker <= 0)
            {
                OnClick?.Invoke();
            }
            
            Reset();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            print("OnPointerExit");
            
            Reset();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            print("OnBeginDrag");
            
            Reset();
        }

        private void Update()
        {
            if (!_pressed)
            {
                return;
            }

            // Unscaled time keeps repeating working when Time.timeScale is zero.
            _delayToAutoAction -= Time.unscaledDeltaTime;
            
            if (_delayToAutoAction > 0)
            {
                return;
            }

            _delayToAutoAction = 0.1f;
            _autoActionTicker++;

            // Burst size grows with the tick count: ticks 1 to 4 fire once, 5 to 9 ten times, 10
            // to 19 a hundred times, then a thousand. With the 0.5 s first delay and 0.1 s between
            // ticks, tick 5 arrives about 0.9 s after pressing.
            int count = _autoActionTicker < 5
                ? 1 : _autoActionTicker < 10
                    ? 10 : _autoActionTicker < 20
                        ? 100 : 1000;
            
            for (int i = 0; i < count; i++)
            {
                OnClick?.Invoke();
            }
        }

        private void OnDisable()
        {
            Reset();
        }

        private void Reset()
        {
            _pressed = false;
        }
        
        public void OnDispose()
        {
            _pressed = false;
            OnClick = null;
        }
    }
}
