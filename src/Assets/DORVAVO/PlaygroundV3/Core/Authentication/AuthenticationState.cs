/*
 * States of the authentication screens, numbered from 0 in declaration order, with
 * kAuthenticationFinished last and highest.
 */
namespace Playground
{
  public enum AuthenticationState
  {
    kLanding,
    kCreateAccount,
    kDisplayTOS,
    kDisplayPrivacyPolicy,
    kDisplayTOU,
    kLogin,
    kAutologinWithUplayCredentials,
    kLoginWithFirstPartyCredentials,
    kForgotPassword,
    kLoginLinkFirstParty,
    kCreateAccountLinkFirstParty,
    kWelcome,
    kTOSReacceptance,
    kAuthenticationFinished,
  }
}
