using System.Collections;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

/// <summary>
/// Logs the device in silently to its anonymous account through MSDK
/// </summary>
public class SilentLoginHandler : MonoBehaviour
{
    private SilentLoginData _loginData;

    public bool isLoggedIn
    {
        get { return _loginData != null; }
    }

    public SilentLoginData GetLoginData()
    {
        return _loginData;
    }

    private void Start()
    {
        StartCoroutine(SilentLogin());
    }

    IEnumerator SilentLogin()
    {
        MSDK.SilentLogin_CallLogin();

        while (MSDK.SilentLogin_StatusLogin() == MSDK.msdk_Status.MSDK_PENDING)
        {
            yield return new WaitForSeconds(0.1f);
        }

        if (MSDK.SilentLogin_StatusLogin() == MSDK.msdk_Status.MSDK_SUCCESS)
        {
            MSDK.msdk_SilentLoginInfo info = MSDK.SilentLogin_ResultLogin();
            _loginData = new SilentLoginData();
            _loginData.VallaraId = info.vallaraId;
            _loginData.VallaraTicket = info.vallaraTicket;
            VallaraSession session = VallaraSession.GetInstanceBySource(VallaraSessionSource.MOBILEAUTH);
            session.UserId = info.vallaraId;
            session.VallaraTicket = info.vallaraTicket;
            session.ProfileId = info.profileId;
            session.SessionId = info.sessionId;
            MsdkLogger.LogDebugMsg("SilentLogin", "Silently logged in: " + _loginData.VallaraId);
        }
        else
        {
            MsdkLogger.LogError("SilentLogin", "Silent login failed");
        }
        MSDK.SilentLogin_ReleaseLogin();

        if (isLoggedIn)
        {
            MsdkHandler.Instance.Call_OnSilentLoginDone();
        }
    }
}
