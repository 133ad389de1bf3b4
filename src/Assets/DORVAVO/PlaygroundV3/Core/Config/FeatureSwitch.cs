/*
 * Feature switch ids bracketed by Begin and End markers.
 */
namespace Playground
{
  public enum FeatureSwitchId
  {
    FeatureSwitchId_Begin,
    /// <summary>
    /// Shares 0 with FeatureSwitchId_Begin, so the ids run from 0 up to Everything at 28.
    /// </summary>
    ApplicationUsed = 0,
    Connection,
    ContentFiltering,
    EntitiesProfile,
    EntitiesSpace,
    Event,
    ExtendSession,
    FixAccountIssues,
    FriendsLookup,
    FriendsRequest,
    HttpClient,
    Messaging,
    News,
    Populations,
    Profiles,
    ProfilesExternal,
    PrimaryStore,
    SecondaryStore,
    SendPopulationsInPlayerStart,
    SendPrimaryStoreEvent,
    Socialfeed,
    UplayFriends,
    UplayLaunch,
    UplayWinActions,
    UplayWinRewards,
    Users,
    UsersManagement,
    WebSocketClient,
    Everything,
    /// <summary>
    /// Value 29, one past Everything, which is also the number of switch ids.
    /// </summary>
    FeatureSwitchId_End
  }
}
