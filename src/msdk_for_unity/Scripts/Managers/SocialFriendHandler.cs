using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Retrieves the friends of the player on the social networks through MSDK
/// </summary>
public class SocialFriendHandler : MonoBehaviour
{
    public void GetFacebookFriendsList(Action<FacebookGetFriendsResult> callback)
    {
        StartCoroutine(GetFriends(MSDK.msdk_NetworkId.MSDK_NETWORKID_FACEBOOK, callback));
    }

    IEnumerator GetFriends(MSDK.msdk_NetworkId networkId, Action<FacebookGetFriendsResult> callback)
    {
        MSDK.SocialFriends_CallGetFriends(networkId);

        while (MSDK.SocialFriends_StatusGetFriends(networkId) == MSDK.msdk_Status.MSDK_PENDING)
        {
            yield return new WaitForSeconds(0.1f);
        }

        FacebookGetFriendsResult result = new FacebookGetFriendsResult();
        result.IsSuccess = MSDK.SocialFriends_StatusGetFriends(networkId) == MSDK.msdk_Status.MSDK_SUCCESS;
        if (result.IsSuccess)
        {
            result.Friends.AddRange(MSDK.SocialFriends_ResultGetFriends(networkId));
        }
        MSDK.SocialFriends_ReleaseGetFriends(networkId);

        MsdkLogger.LogDebugMsg("SocialFriendHandler", "Friends retrieved: " + result.Friends.Count + " Success=" + result.IsSuccess);

        if (callback != null)
        {
            callback(result);
        }
    }
}
