using System.Collections;
using UnityEngine;

/// <summary>
/// Base of the social network handlers in MSDK (Facebook, Game Center, Game Services)
/// </summary>
public class SocialHandler : MonoBehaviour
{
    protected MSDK.msdk_NetworkId msdkNetworkId;
    protected MSDK.msdk_UserInfo _userInfo = new MSDK.msdk_UserInfo();

    private bool _isConnecting;

    public MsdkHandler.delegate_LoginCompletedCallback LoginCompletedCallback;

    public string UserName
    {
        get
        {
            return _userInfo != null ? _userInfo.username : string.Empty;
        }
    }

    /// <summary>
    /// Starts the connection to the social network; LoginCompletedCallback is called when it ends
    /// </summary>
    public void LoginToService()
    {
        if (_isConnecting)
        {
            return;
        }

        _isConnecting = true;
        MsdkLogger.LogDebugMsg("SocialHandler", "Login to " + msdkNetworkId);
        MSDK.SocialConnection_CallConnect(msdkNetworkId);
        StartCoroutine(AwaitLoginCompletion());
    }

    IEnumerator AwaitLoginCompletion()
    {
        while (MSDK.SocialConnection_StatusConnect(msdkNetworkId) == MSDK.msdk_Status.MSDK_PENDING)
        {
            yield return new WaitForSeconds(0.1f);
        }

        bool isSuccess = MSDK.SocialConnection_StatusConnect(msdkNetworkId) == MSDK.msdk_Status.MSDK_SUCCESS;
        if (isSuccess)
        {
            _userInfo = MSDK.SocialConnection_ResultConnect(msdkNetworkId);
        }
        MSDK.SocialConnection_ReleaseConnect(msdkNetworkId);
        _isConnecting = false;

        MsdkLogger.LogDebugMsg("SocialHandler", "Login to " + msdkNetworkId + " done. Success=" + isSuccess);

        MsdkHandler.delegate_LoginCompletedCallback callback = LoginCompletedCallback;
        LoginCompletedCallback = null;
        if (callback != null)
        {
            callback(isSuccess, _userInfo);
        }
    }

    public void LogoutFromService()
    {
        MSDK.SocialConnection_Disconnect(msdkNetworkId);
        _userInfo = new MSDK.msdk_UserInfo();
    }

    public bool IsConnectedToService()
    {
        return MSDK.SocialConnection_IsConnected(msdkNetworkId) == MSDK.MSDK_TRUE;
    }

    /// <summary>
    /// Connected, and the user info of the network retrieved
    /// </summary>
    public bool IsFullyConnected()
    {
        return IsConnectedToService() && _userInfo != null && !string.IsNullOrEmpty(_userInfo.userId);
    }
}
