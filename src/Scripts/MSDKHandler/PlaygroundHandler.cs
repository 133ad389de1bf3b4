using Assets.Scripts.NetworkClasses;
using UnityEngine;

/// <summary>
/// Logs the player in to his Ubisoft account (or Facebook) through the Playground screens
/// </summary>
public class PlaygroundHandler : MonoBehaviour
{
    public PlaygroundInitializer _playgroundInitializer;

    private PlaygroundLoginData _loginData;
    private MsdkHandler.delegate_PlaygroundLoginDone _onLoginDone;

    public bool isLoggedIn
    {
        get { return _loginData != null && _loginData.IsLoggedIn; }
    }

    public PlaygroundLoginData GetLoginData()
    {
        return _loginData;
    }

    public void LaunchAuthentication(bool useFacebookOnly, MsdkHandler.delegate_PlaygroundLoginDone onLoginCompleted)
    {
        _onLoginDone = onLoginCompleted;
        _playgroundInitializer.StartAuthentication(useFacebookOnly, AuthenticationCompletedHandler);
    }

    public void Logout()
    {
        _playgroundInitializer.Logout();
        _loginData = null;
    }

    private void AuthenticationCompletedHandler(PlaygroundAuthenticationResult result)
    {
        PlaygroundLoginData loginData = new PlaygroundLoginData();

        if (result.Success)
        {
            string previousId = _loginData != null ? _loginData.VallaraId : null;

            loginData.IsLoggedIn = true;
            loginData.VallaraId = result.Account.ProfileId;
            loginData.VallaraTicket = result.Account.Ticket;
            loginData.UserName = result.Account.Username;
            loginData.IsFacebookAccount = result.Account.IsFacebook;
            _loginData = loginData;
            VallaraSession session = VallaraSession.GetInstanceBySource(VallaraSessionSource.PLAYGROUND);
            session.UserId = loginData.VallaraId;
            session.VallaraTicket = loginData.VallaraTicket;
            session.ProfileId = result.Account.ProfileId;
            session.Expiration = result.Account.Expiration;

            MsdkLogger.LogDebugMsg("Playground", "Logged in: " + loginData.UserName);

            if (previousId != loginData.VallaraId)
            {
                MsdkHandler.Instance.InvokePlaygroundDataChanged();
            }
        }
        else
        {
            loginData.IsLoggedIn = false;
            loginData.ErrorCode = result.ErrorCode;
            loginData.ErrorMessage = result.ErrorMessage;
            MsdkLogger.LogDebugMsg("Playground", "Login failed: " + result.ErrorMessage);
        }

        MsdkHandler.delegate_PlaygroundLoginDone callback = _onLoginDone;
        _onLoginDone = null;
        if (callback != null)
        {
            callback(loginData);
        }
    }
}
