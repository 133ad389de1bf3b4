using UnityEngine;

/// <summary>
/// Game Center social network handler in MSDK
/// </summary>
public class GameCenterHandler : SocialHandler
{
    void Awake()
    {
        OnAwake();
    }

    void OnAwake()
    {
        // Set in Awake so the id is in place before any Start runs.
        msdkNetworkId = MSDK.msdk_NetworkId.NETWORK_GAMECENTER;
    }

    // Use this for initialization
    void Start()
    {

    }
}
