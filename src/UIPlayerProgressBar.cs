/*
 * Fills the Filler image with the ratio of a current player parameter to its maximum; for example
 * 30 of 120 health gives 0.25. It recalculates on enable and on every parameter change.
 */
using UnityEngine;
using UnityEngine.UI;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UIPlayerProgressBar : MonoBehaviour
    {
        public Image Filler;
        public DependedParameters MaxType;
        public SpecificParameters CurrentType;

        private UnitState _player;

        private void OnEnable()
        {
            _player = Logic.WorldController.PlayerUnitController.UnitState;

            if (_player != null)
            {
                _player.OnParameterChanged += OnParameterChanged;
                // The handler ignores its arguments and rereads both values, so this call just
                // forces a first draw.
                OnParameterChanged(CurrentType, _player.GetParameter(MaxType));
            }
        }

        private void OnDisable()
        {
            if (_player != null)
            {
                _player.OnParameterChanged -= OnParameterChanged;
            }
        }

        private void OnParameterChanged(SpecificParameters type, float value)
        {
            var currentValue = _player.GetParameter(CurrentType);
            var maxValue = _player.GetParameter(MaxType);

            Filler.fillAmount = currentValue / maxValue;
        }
    }
}
