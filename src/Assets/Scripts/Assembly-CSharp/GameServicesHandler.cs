/*
 * Sets this social handler's network id to Game Services when Start runs; its coroutine waits
 * twenty seconds, logs, then calls LoginToService.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameServicesHandler : SocialHandler {

    // Use this for initialization
    void Start()
    {
        OnAwake();
    }

    void OnAwake()
    {
        msdkNetworkId = MSDK.msdk_NetworkId.NETWORK_GAMESERVICES;
    }

    IEnumerator StartGameService()
    {
        yield return new WaitForSeconds(20);
        Debug.Log("MSDK Login To Game Services");
        LoginToService();
    }
}
