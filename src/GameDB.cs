using System;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;

namespace Milelix.Rpg
{
    public class GameDB
    {
        public void Init()
        {
        }

        public void Login(Action onLogin)
        {
            LoginCustomId(onLogin);
        }

        public void Sync()
        {
        }

        /// <summary>
        /// Signs in anonymously by using the device's unique identifier as the custom ID, then calls
        /// onLogin or onError.
        /// </summary>
        private void LoginCustomId(Action onLogin, Action onError = null)
        {
            var deviceId = SystemInfo.deviceUniqueIdentifier;
            var request = new LoginWithCustomIDRequest {CustomId = deviceId};
            PlayFabClientAPI.LoginWithCustomID(request, result =>
            {
                onLogin?.Invoke();
            }, error =>
            {
                onError?.Invoke();
            });
        }
    }
}
