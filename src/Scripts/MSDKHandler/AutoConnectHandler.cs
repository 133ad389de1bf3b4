/*
 * Starts an MSDK auto-connect request, then polls its status every 0.1 seconds in a coroutine
 * until it stops being pending. Any other status ends the request: it is released, the stored
 * callback gets true only for MSDK_SUCCESS, and the pending flag is cleared. Attempt starts a
 * coroutine, so this component must be active.
 */
using System;
using System.Collections;
using UnityEngine;

public class AutoConnectHandler : MonoBehaviour
{
    public void Attempt(Action<bool> callback)
    {
        MsdkLogger.LogDebugMsg("AutoConnectHandler", "Attempt at auto connect started");
        // The Facebook state is only logged and does not decide whether auto connect is called.
        bool facebookConnected = MSDK.SocialConnection_IsConnected(MSDK.msdk_NetworkId.MSDK_NETWORKID_FACEBOOK) == MSDK.MSDK_TRUE;
        MsdkLogger.LogDebugMsg("AutoConnectHandler", "Facebook was connected: " + facebookConnected);
        if (facebookConnected)
        {
            MSDK.msdk_UserInfo userInfo = MSDK.SocialConnection_GetInfo(MSDK.msdk_NetworkId.MSDK_NETWORKID_FACEBOOK);
            MsdkLogger.LogDebugMsg("AutoConnectHandler", "Facebook was connected with user: " + userInfo.userId + " with name: " + userInfo.username);
        }
        MSDK.SocialConnection_CallAutoConnect();

        // Set before the coroutine starts so the loop's first check passes.
        _requestPending = true;
        _callback = callback;

        StartCoroutine(WaitForRequestCompletion());
    }

    IEnumerator WaitForRequestCompletion()
    {
        while (_requestPending == true)
        {
            MSDK.msdk_Status requestStatus = MSDK.SocialConnection_StatusAutoConnect();

            if (requestStatus == MSDK.msdk_Status.MSDK_SUCCESS)
            {
                GracefulTerminateRequest(true);
                yield break;
            }
            else if (requestStatus != MSDK.msdk_Status.MSDK_PENDING)
            {
                GracefulTerminateRequest(false);
                yield break;
            }

            // If the status stays MSDK_PENDING, polling never times out.
            yield return new WaitForSeconds(0.1f);
        }
    }

    private void GracefulTerminateRequest(bool success)
    {
        MsdkLogger.LogDebugMsg("[AutoConnectHandler]", "Auto connect terminated. Success=" + success);
        MSDK.SocialConnection_ReleaseAutoConnect();
        TriggerCallback(success);
        _requestPending = false;
    }

    void TriggerCallback (bool result)
    {
        if (_callback != null)
        {
            _callback(result);
        }
    }

    private bool _requestPending;
    private Action<bool> _callback;
}
