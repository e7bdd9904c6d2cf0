/*
 * While enabled, waits one second and then every ten seconds sets the game clock to local time,
 * updates the town and saves the user state.
 */
using Logic = Milelix.Rpg.Logic;
using UnityEngine;

namespace Milelix.Rpg
{
    public class UserStateController : MonoBehaviour
    {
        private void OnEnable()
        {
            InvokeRepeating(nameof(UpdateUserState), 1, 10);
        }

        private void UpdateUserState()
        {
            Logic.GameState.Now = System.DateTime.Now;
            Logic.GameState.Town.Update();
            
            Logic.SaveUserState();
        }
    }
}
