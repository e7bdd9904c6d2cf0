/*
 * Shows the one of three UI blocks that matches the player's fighting state (idle, melee or
 * range), updating on each OnFightingStateChanged event.
 */
using UnityEngine;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UIFighting : MonoBehaviour
    {
        public GameObject MeleeBlock;
        public GameObject RangeBlock;
        public GameObject IdleBlock;

        /// <summary>
        /// Cached on enable so OnDisable unsubscribes from the same unit state.
        /// </summary>
        private UnitState _playerState;

        private void OnEnable()
        {
            _playerState = Logic.WorldController.PlayerUnitController.UnitState;

            _playerState.OnFightingStateChanged += OnFightingStateChanged;
            // Called directly so the blocks match the current state at once.
            OnFightingStateChanged();
        }

        private void OnDisable()
        {
            _playerState.OnFightingStateChanged -= OnFightingStateChanged;
        }

        private void OnFightingStateChanged()
        {
            // A state outside the three listed cases leaves all blocks as they were.
            switch (_playerState.FightingState)
            {
                case UnitFightingStates.Idle:
                    MeleeBlock.SetActive(false);
                    RangeBlock.SetActive(false);
                    IdleBlock.SetActive(true);
                    break;
                case UnitFightingStates.Melee:
                    MeleeBlock.SetActive(true);
                    RangeBlock.SetActive(false);
                    IdleBlock.SetActive(false);
                    break;
                case UnitFightingStates.Range:
                    MeleeBlock.SetActive(false);
                    RangeBlock.SetActive(true);
                    IdleBlock.SetActive(false);
                    break;
            }
        }
    }
}
