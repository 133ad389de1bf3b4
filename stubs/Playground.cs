// Plain stand-in for Ubisoft's Playground V3 SDK: the component that shows the Ubisoft-account (Uplay) and
// Facebook login screens and hands back the signed-in account. No screen is shown and no service is called:
// nobody is signed in until a test calls SignInAccount, and an authentication with nobody signed in is cancelled.
// An authentication gives the account's ticket ("playground-ticket-<profile id>", which the backend stand-in's
// sign-in knows) valid for three hours.
using System;
using UnityEngine;

public class PlaygroundAccount
{
    public string ProfileId;
    public string Username;
    public string Ticket;
    public DateTime Expiration;
    public bool IsFacebook;
}

public class PlaygroundAuthenticationResult
{
    public bool Success;
    public int ErrorCode;
    public string ErrorMessage;
    public PlaygroundAccount Account;
}

public class PlaygroundInitializer : MonoBehaviour
{
    public enum BlurMethod
    {
        NativeAlgorithm,
        UnityAlgorithm,
        NoBlur
    }

    public const int ERROR_CANCELLED = 65534;

    public string applicationIdIOS;
    public string applicationIdAndroid;
    public string applicationIdWinPhone;
    public string applicationIdEditor;
    public string buildId;
    public Color highlightColor;
    public bool useDevForFirstParty;
    public string facebookAppId;
    public string uplayEmailEditor;
    public string uplayPasswordEditor;
    public BlurMethod blurMethod;

    private static PlaygroundAccount _signedInAccount;
    private PlaygroundAccount _currentAccount;

    /// <summary>Signs an account in (tests only): the next authentication answers with it.</summary>
    public static void SignInAccount(string profileId, string username, bool isFacebook)
    {
        PlaygroundAccount account = new PlaygroundAccount();
        account.ProfileId = profileId;
        account.Username = username;
        account.Ticket = "playground-ticket-" + profileId;
        account.IsFacebook = isFacebook;
        _signedInAccount = account;
    }

    /// <summary>Signs the account out (tests only).</summary>
    public static void SignOutAccount()
    {
        _signedInAccount = null;
    }

    public bool IsLoggedIn
    {
        get { return _currentAccount != null; }
    }

    public PlaygroundAccount CurrentAccount
    {
        get { return _currentAccount; }
    }

    public void StartAuthentication(bool facebookOnly, Action<PlaygroundAuthenticationResult> onCompleted)
    {
        PlaygroundAuthenticationResult result = new PlaygroundAuthenticationResult();
        PlaygroundAccount account = _signedInAccount;

        if (account != null && (!facebookOnly || account.IsFacebook))
        {
            account.Expiration = DateTime.Now.AddHours(3);
            _currentAccount = account;
            result.Success = true;
            result.Account = account;
        }
        else
        {
            result.Success = false;
            result.ErrorCode = ERROR_CANCELLED;
            result.ErrorMessage = "Authentication cancelled: no account signed in.";
        }

        if (onCompleted != null)
        {
            onCompleted(result);
        }
    }

    public void Logout()
    {
        _currentAccount = null;
    }
}
