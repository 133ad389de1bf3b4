/*
 * Publishes Facebook wall posts through the MSDK social connection: each public Post coroutine
 * first waits for a full connection, then builds a message of one share type from the cached user
 * info, fills it and hands it to PostToWall. PostToWall starts the publish and a separate
 * coroutine that polls its status, logs the outcome and releases the publish, so a Post coroutine
 * finishes before the publish result is known. Awake sets the network id that every MSDK call here
 * uses.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Facebook social network handler in MSDK
/// </summary>
public class FacebookHandler : SocialHandler
{
    void Awake()
    {
        msdkNetworkId = MSDK.msdk_NetworkId.NETWORK_FACEBOOK;
    }

    public String FacebookId
    {
        get
        {
            return _userInfo.userId;
        }
    }

    /// <summary>
    /// Init Facebook network info
    /// </summary>
    /// <returns>
    /// This method does not block
    /// </returns>
    public void InitFacebookData()
    {
        // FacebookId and CreateMessage both read this snapshot, so it must run before them for
        // them to see current data.
        _userInfo = MSDK.SocialConnection_GetInfo(msdkNetworkId);
        MsdkLogger.LogDebugMsg("FacebookHandler", "INIT FB DATA : Loaded info : " + FacebookId);
    }

    IEnumerator EnsureFacebookConnection()
    {
        // Starts a login only when not already connected, then polls every 0.1 s until the
        // connection completes.
        if (!IsFullyConnected())
        {
            LoginToService();
            while (!IsFullyConnected())
            {
                yield return new WaitForSeconds(0.1f);
            }
        }

        yield return true;
    }

    MSDK.msdk_BaseMessage CreateMessage(MSDK.msdk_ShareType p_shareType)
    {
        MSDK.msdk_BaseMessage message = new MSDK.msdk_BaseMessage();
        message = MSDK.Message_Create(string.Empty, string.Empty, _userInfo);
        MSDK.Message_AddShareType(message, p_shareType);
        return message;
    }

    void PostToWall(MSDK.msdk_BaseMessage message)
    {
        MSDK.Wall_CallPublish(message);
        StartCoroutine(AwaitingStatusPublish());
    }

    IEnumerator AwaitingStatusPublish()
    {
        // Polls every 0.1 s while the publish is processing; any final status other than success
        // is logged as a failure.
        while (MSDK.Wall_StatusPublish() == MSDK.msdk_Status.STATUS_PROCESSING)
            yield return new WaitForSeconds(0.1f);

        if (MSDK.Wall_StatusPublish() == MSDK.msdk_Status.STATUS_SUCCESS)
        {
            MSDK.msdk_Result result = MSDK.Wall_ResultPublish();
            MsdkLogger.LogDebugMsg("FacebookHandler", "Wall Publish Result : " + result.ToString());
        }
        else
        {
            MsdkLogger.LogDebugMsg("FacebookHandler", "Wall Publish Failed");
        }
        // The release runs after either outcome.
        MSDK.Wall_ReleasePublish();

        yield return true;
    }

    public IEnumerator PostStoryToFacebook(string p_action, string p_objectType, string p_title, string p_imageURL, string p_launchURL, string p_Description, Dictionary<string, List<string>> p_properties, char isExplicit)
    {
        yield return StartCoroutine(EnsureFacebookConnection());

        MSDK.msdk_BaseMessage message = CreateMessage(MSDK.msdk_ShareType.SHARE_ACTION_FACEBOOK);
        MSDK.Message_AddActionObjectFacebook(message, p_action, p_objectType, null, isExplicit);
        MSDK.Message_CustomizeObjectfacebook(message, p_title, p_imageURL, p_launchURL, p_Description);
        // Each value under a key becomes its own property, so a key with six values adds six
        // properties of that name.
        foreach (var k in p_properties.Keys)
        {
            foreach (var v in p_properties[k])
            {
                MSDK.Message_AddObjectPropertyFacebook(message, k, v);
            }
        }

        PostToWall(message);
    }

    public IEnumerator PostLinkToFacebook(string url)
    {
        yield return StartCoroutine(EnsureFacebookConnection());

        MSDK.msdk_BaseMessage message = CreateMessage(MSDK.msdk_ShareType.SHARE_LINK);
        MSDK.Message_AddLink(message, url);
        PostToWall(message);
    }

    public IEnumerator PostImageToFacebook(String localURL)
    {
        yield return StartCoroutine(EnsureFacebookConnection());

        MSDK.msdk_BaseMessage message = CreateMessage(MSDK.msdk_ShareType.SHARE_PICTURE);
        MSDK.Message_AddLocalPicture(message, localURL);
        PostToWall(message);
    }
}
