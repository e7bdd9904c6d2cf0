/*
 * Each physics step, places this UI element at the screen point 100 units along the player's look
 * vector from its focus point.
 */
using UnityEngine;
using Logic = Milelix.Rpg.Logic;

namespace Milelix.Rpg
{
    public class UILookVector : MonoBehaviour
    {
        private void FixedUpdate()
        {
            var playerState = Logic.WorldController.PlayerUnitController.UnitState;

            var point = playerState.GetFocusPoint() + playerState.LookVector * 100f;

            transform.position = Camera.main.WorldToScreenPoint(point);
        }
    }
}
