/*
 * Enables the Fade image while the chosen player parameter is zero or below, checking on enable
 * and on every parameter change.
 */
using UnityEngine;
using UnityEngine.UI;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UIPlayerParamFade : MonoBehaviour
    {
        public Image Fade;
        public SpecificParameters CurrentType;

        private UnitState _player;

        private void OnEnable()
        {
            _player = Logic.WorldController.PlayerUnitController.UnitState;
            
            // With no player unit, no subscription is made and the fade keeps its state.
            if (_player != null)
            {
                _player.OnParameterChanged += OnParameterChanged;
                OnParameterChanged(CurrentType, _player.GetParameter(CurrentType));
            }
        }

        private void OnDisable()
        {
            if (_player != null)
            {
                _player.OnParameterChanged -= OnParameterChanged;
            }
        }

        /// <summary>
        /// Arguments are ignored: any parameter event rereads CurrentType, so changes to other
        /// parameters also recheck it.
        /// </summary>
        private void OnParameterChanged(SpecificParameters type, float value)
        {
            var currentValue = _player.GetParameter(CurrentType);

            Fade.enabled = currentValue <= 0;
        }
    }
}
