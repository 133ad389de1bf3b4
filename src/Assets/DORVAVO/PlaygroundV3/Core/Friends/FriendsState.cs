/*
 * Friends screen states numbered from 0, with kFriendsMenu first and the default.
 */
namespace Playground
{
  public enum FriendsState
  {
    kFriendsMenu,
    kFriendRequestsReceived,
    kFriendRequestsSent,
    kFriendsSearch,
    kFriendCard,
    kFriendProfile,
    kFriendsClosed,
    kFirstPartyFriendsImported
  }
}
