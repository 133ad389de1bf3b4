using System;
using UnityEngine;

/// <summary>
/// Asks the player to rate the game after a won game, until he rates it or asks never to be asked again
/// </summary>
public class ReviewReminderHandler : MonoBehaviour
{
    private const string STOP_ASKING_KEY = "ReviewReminder.StopAsking";
    private const string NEXT_ASK_DATE_KEY = "ReviewReminder.NextAskDate";
    private const string PREVIOUS_GAME_WON_KEY = "ReviewReminder.PreviousGameWon";
    private const int DAYS_BEFORE_ASKING_AGAIN = 3;

    public bool isAmazonAppStore;
    public string RateAppURL_Android = string.Empty;
    public string RateAppURL_IOS = string.Empty;

    public bool ShouldAskForReview
    {
        get
        {
            if (PlayerPrefs.GetInt(STOP_ASKING_KEY) == 1 || PlayerPrefs.GetInt(PREVIOUS_GAME_WON_KEY) == 0)
            {
                return false;
            }

            return DateTime.UtcNow >= NextAskDate;
        }
    }

    private DateTime NextAskDate
    {
        get
        {
            long ticks;
            if (long.TryParse(PlayerPrefs.GetString(NEXT_ASK_DATE_KEY), out ticks))
            {
                return new DateTime(ticks, DateTimeKind.Utc);
            }
            return DateTime.MinValue;
        }
        set
        {
            PlayerPrefs.SetString(NEXT_ASK_DATE_KEY, value.Ticks.ToString());
        }
    }

    public void SetPreviousGameResult(bool hasWon)
    {
        PlayerPrefs.SetInt(PREVIOUS_GAME_WON_KEY, hasWon ? 1 : 0);
    }

    public void ShowRateAndReview()
    {
#if UNITY_IOS
        string url = RateAppURL_IOS;
#else
        string url = RateAppURL_Android;
#endif
        MsdkLogger.LogDebugMsg("ReviewReminder", "Rate the app" + (isAmazonAppStore ? " on the Amazon app store: " : ": ") + url);
        Application.OpenURL(url);
        StopAskingForReview();
    }

    public void StopAskingForReview()
    {
        PlayerPrefs.SetInt(STOP_ASKING_KEY, 1);
    }

    public void RescheduleTheReviewReminder()
    {
        NextAskDate = DateTime.UtcNow.AddDays(DAYS_BEFORE_ASKING_AGAIN);
        PlayerPrefs.SetInt(PREVIOUS_GAME_WON_KEY, 0);
    }
}
