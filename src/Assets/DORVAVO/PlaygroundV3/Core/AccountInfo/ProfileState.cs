/*
 * Marks a profile as the user's own or a friend's.
 */
namespace Playground
{
  public enum ProfileState
  {
    kUserProfile,
    kFriendProfile
  }
}
