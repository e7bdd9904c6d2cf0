/*
 * Floating health bar for one unit that follows its focus point on screen and shows the recent
 * health change as a signed number. Health events add to a running delta, which is cleared once a
 * full second passes with no new change; the bar width is current over max health.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UIEnemyHealth : MonoBehaviour
    {
        public TMP_Text Text;
        public Image Progress;

        private UnitState _unit;
        private float _lastHealth;
        private float _healthDelta;
        private float _damageTimer;

        public void Init(UnitState unit)
        {
            _unit = unit;

            _lastHealth = _unit.GetParameter(SpecificParameters.CurrentHealth);
            _unit.OnParameterChanged += OnHealthChanged;

            // Parked far off-screen until the first Update positions it.
            transform.position = Vector3.up * 10000f;
        }

        private void OnDisable()
        {
            _unit.OnParameterChanged -= OnHealthChanged;
        }

        private void OnHealthChanged(SpecificParameters type, float value)
        {
            if (type != SpecificParameters.CurrentHealth)
            {
                return;
            }

            // Example: health going 100 to 80 then 70 within a second gives a delta of -30, shown
            // as "-30"; a heal of 5 shows "+5".
            _healthDelta += value - _lastHealth;
            // Any change restarts the one-second display window.
            _damageTimer = 0f;
            _lastHealth = value;
        }

        private void Update()
        {
            if (_unit == null)
            {
                return;
            }

            if (_damageTimer < 1f)
            {
                _damageTimer += Time.deltaTime;
            }
            else
            {
                _healthDelta = 0f;
            }

            Text.text = $"{(_healthDelta > 0f ? '+'.ToString() : string.Empty)}{(int)_healthDelta}";
            // Deltas smaller than 1 in size, which the int cast would print as 0, hide the text.
            Text.gameObject.SetActive(Mathf.Abs(_healthDelta) >= 1f);

            var screenPosition = Camera.main.WorldToScreenPoint(_unit.GetFocusPoint());

            // Negative z means the point is behind the camera, so the bar is moved off-screen
            // instead.
            if (screenPosition.z < 0)
            {
                screenPosition = Vector3.up * 10_000f;
            }
            
            transform.position = screenPosition;

            var currentHealth = _unit.GetParameter(SpecificParameters.CurrentHealth);
            var maxHealth = _unit.GetParameter(DependedParameters.MaxHealth);
            
            Progress.transform.localScale = new Vector3(currentHealth / maxHealth, 1f, 1f);
        }
    }
}
