/*
 * Friends display event ids numbered 32 to 44, clear of the authentication ids 4 to 20.
 */
namespace Playground
{
  public enum FriendsDisplayEventType
  {
    kOnFriendsMenu = 32,
    kOnFriendsSearch = 33,
    kOnFriendRequestsReceived = 34,
    kOnFriendRequestsSent = 35,
    kOnFriendCard = 36,
    kOnFriendProfile = 37,
    kOnFriendsClosed = 38,
    kOnAcceptFriendRequests = 39,
    kOnDeclineFriendRequests = 40,
    kOnInviteFriendRequests = 41,
    kOnRefershFirstPartyToken = 42,
    kOnImportFirstPartyFriends = 43,
    kOnGetFriendsWithOptions = 44,
    /// <summary>
    /// One past the last id at 45, not the event count, which is 13.
    /// </summary>
    kFriendsDisplayEventCount = 45
  }
}
