/*
 * Authentication display event ids, numbered from 4 to 19.
 */
namespace Playground
{
  public enum AuthenticationDisplayEventType
  {
    kOnLogin = 4,
    kOnCreateAccount = 5,
    kOnCreateUplayAccount = 6,
    kOnDisplayTOU = 7,
    kOnDisplayPrivacyPolicies = 8,
    kOnDisplayTOS = 9,
    kOnForgotPassword = 10,
    kOnLoginWithUplay = 11,
    kOnAcceptTOS = 12,
    kOnAcceptWelcome = 13,
    kOnResetPassword = 14,
    kOnConnectWithFirstParty = 15,
    kOnFirstPartyProcessing = 16,
    kOnFirstPartyIdle = 17,
    kOnFirstPartyCompletedInformation = 18,
    kOnFirstPartyLinkAccount = 19,
    /// <summary>
    /// One past the last id; because ids start at 4, it is not the number of events.
    /// </summary>
    kAuthenticationDisplayEventCount = 20
  }
}
