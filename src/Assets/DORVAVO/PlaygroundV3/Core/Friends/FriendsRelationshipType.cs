/*
 * Relationship to another profile; kNoRelationship is zero, the default.
 */
namespace Playground
{
  public enum FriendsRelationshipType
  {
    kNoRelationship,
    kPendingSentInvite,
    kPendingReceivedInvite,
    kFriends,
    kCurrentUser,
    kUnknown
  }
}
