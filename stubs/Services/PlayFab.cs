// Plain stand-in for PlayFab (a sign-in service): no service is reachable here, so sign-in answers with an error.
// Written from what the game calls.
using System;

namespace PlayFab
{
    public class PlayFabError
    {
        public string ErrorMessage { get; set; }

        public override string ToString()
        {
            return ErrorMessage;
        }
    }

    public static class PlayFabClientAPI
    {
        public static void LoginWithCustomID(ClientModels.LoginWithCustomIDRequest request,
            Action<ClientModels.LoginResult> resultCallback, Action<PlayFabError> errorCallback)
        {
            errorCallback?.Invoke(new PlayFabError { ErrorMessage = "PlayFab service not reachable" });
        }
    }
}

namespace PlayFab.ClientModels
{
    public class LoginWithCustomIDRequest
    {
        public string CustomId { get; set; }
    }

    public class LoginResult
    {
    }
}
