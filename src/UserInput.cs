/*
 * Gathers desktop and touch input in one place for gameplay code to poll. Each button press is
 * stored with its time and consumed once by TakePressedButton, which reports only presses younger
 * than half a second. Turn deltas build up until TakeTurnDelta drains them. A move axis set by
 * on-screen controls overrides the keyboard axes for half a second after each set. In mobile mode
 * Update reads nothing, so only UI components feed this class.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UserInput : MonoBehaviour
    {
        /// <summary>
        /// Maps each button to the unscaled time of its latest press; a repeated press overwrites
        /// that time.
        /// </summary>
        private readonly Dictionary<ButtonTypes, float> _pressedButtons = new();

        private const float ButtonLifeTime = 0.5f;

        private Vector2 _turnDelta = Vector2.zero;

        private float _moveAxisExpireTime;
        private Vector2 _moveAxis;
        
        private bool _gameControllerEnable;
        public bool MobileMode;

        /// <summary>
        /// Example: SetMoveAxis at 10.0 s keeps the touch value until 10.5 s, after which the Input
        /// Manager axis is read again. On-screen sticks must therefore keep setting the axis every
        /// frame.
        /// </summary>
        public float MoveForwardAxis => _moveAxisExpireTime > Time.unscaledTime 
            ? _moveAxis.y 
            : Input.GetAxis("Vertical");
        
        public float MoveRightAxis => _moveAxisExpireTime > Time.unscaledTime 
            ? _moveAxis.x
            : Input.GetAxis("Horizontal");


        public bool GameControllerEnable
        {
            get => _gameControllerEnable;
            set
            {
                // Only real changes touch the cursor. On desktop, enabling locks and hides it, and
                // disabling frees and shows it.
                if (_gameControllerEnable == value)
                    return;

                _gameControllerEnable = value;
                if (!MobileMode)
                {
                    Cursor.lockState = _gameControllerEnable ? CursorLockMode.Locked : CursorLockMode.None;
                    Cursor.visible = !_gameControllerEnable;
                }
            }
        }

        /// <summary>
        /// Reset leaves the move-axis expiry time as it is, so a zeroed axis still overrides the
        /// keyboard until it expires.
        /// </summary>
        public void Reset()
        {
            _pressedButtons.Clear();
            _turnDelta = Vector2.zero;
            _moveAxis = Vector2.zero;
        }
        
        public bool TakePressedButton(ButtonTypes buttonType)
        {
            if (_pressedButtons.ContainsKey(buttonType))
            {
                // A stale press is still removed but reports false. Example: a press at 3.0 s
                // taken at 3.4 s gives true, and taken at 3.6 s gives false.
                var result = _pressedButtons[buttonType] + ButtonLifeTime > Time.unscaledTime;
                _pressedButtons.Remove(buttonType);
                return result;
            }

            return false;
        }

        private void Update()
        {
            if (MobileMode)
                return;
            // Mouse motion is scaled by 10 and its Y is inverted before it joins the accumulated
            // touch turns.
            AddTurn(new Vector2(Input.GetAxis("Mouse X") * 10, -Input.GetAxis("Mouse Y") * 10));
            
            // Axis-based buttons, and Return through GetKey, re-register every frame while held,
            // refreshing their timestamps. The GetKeyDown checks fire once per press.
            if (Input.GetAxis("Jump") > 0)
                SetButtonPressed(ButtonTypes.Jump);

            if (Input.GetAxis("Fire1") > 0)
                SetButtonPressed(ButtonTypes.SimpleAttack);

            if (Input.GetAxis("Fire2") > 0)
                SetButtonPressed(ButtonTypes.PowerAttack);
            
            if (Input.GetAxis("Fire3") > 0)
                SetButtonPressed(ButtonTypes.KickAttack);

            if (Input.GetKeyDown(KeyCode.E) || Input.GetKey(KeyCode.Return))
                SetButtonPressed(ButtonTypes.Accept);

            if (Input.GetKeyDown(KeyCode.Escape))
                SetButtonPressed(ButtonTypes.Cancel);
            
            if (Input.GetKeyDown(KeyCode.Tab))
                SetButtonPressed(ButtonTypes.Tab);
            
            if (Input.GetKeyDown(KeyCode.R))
                SetButtonPressed(ButtonTypes.SwitchToIdle);
            
            if (Input.GetKeyDown(KeyCode.A))
                SetButtonPressed(ButtonTypes.DodgeLeft);
            
            if (Input.GetKeyDown(KeyCode.D))
                SetButtonPressed(ButtonTypes.DodgeRight);
        }

        public void SetButtonPressed(ButtonTypes buttonType)
        {
            _pressedButtons[buttonType] = Time.unscaledTime;
        }

        public void SetMoveAxis(Vector2 value)
        {
            _moveAxis = value;
            _moveAxisExpireTime = Time.unscaledTime + ButtonLifeTime;
        }

        public Vector2 TakeTurnDelta()
        {
            var turnDelta = _turnDelta;
            _turnDelta = Vector2.zero;
            return turnDelta;
        }

        public void AddTurn(Vector2 value)
        {
            _turnDelta += value;
        }
    }
}
