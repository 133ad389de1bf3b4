/*
 * Two flow kinds, authentication and friends; authentication is the zero default.
 */
namespace Playground
{
  public enum Flows
  {
    kAuthenticationFlow,
    kFriendsFlow
  }
}
