/*
 * Collects session and purchase data in three tracking classes and reports them, along with
 * arbitrary named events, through the MSDK analytics calls. The MonoBehaviour times the current
 * session with a stopwatch that starts in Start and restarts on every resume. It forwards pause
 * and quit to a session-end callback, and resume to a session-resume callback, both registered by
 * other code. Start, end and purchase events turn every public field of their data object into a
 * string dictionary keyed by field name. Only the start event is delayed until MSDK initialization
 * completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Class for data common to all tracking events
/// </summary>
public class CommonTrackingData
{
    public int Session_nb = 1;
    public int XP = 1;
}

/// <summary>
/// Class for start session event
/// </summary>
public class StartSessionTrackingData : CommonTrackingData
{
    public String Connection_Type = string.Empty;
    public String Game_Language = string.Empty;
    public float Global_Playtime = 1;
    public String Operating_System = string.Empty;
    public String Player_Gains = string.Empty;
    public String Push_Impact = string.Empty;
    public String User_Country = string.Empty;
    /// <summary>
    /// This field is set when the object is constructed, not when the event is sent, using the same
    /// pattern as DATETIME_FORMAT and the invariant culture.
    /// </summary>
    public String User_LocalTime = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ", System.Globalization.CultureInfo.InvariantCulture);
}

/// <summary>
/// Class for end session event
/// </summary>
public class EndSessionTrackingData : CommonTrackingData
{
    public String Game_Completed = string.Empty;
    public String Last_Map = string.Empty;
    public String Max_Map = string.Empty;
    public String Player_Coins = string.Empty;
    public String Player_First_Connection = string.Empty;
    public String Player_Last_Connection = string.Empty;
    public float Global_Playtime = 0;
    public int Pack_Collection = 0; //Nb of New cards
}

/// <summary>
/// Class for In App Purchase event
/// </summary>
public class IAPTrackingData : CommonTrackingData
{
    public String Connection_Type = string.Empty;
    public String Last_Map = string.Empty;
    public String Money_Currency = string.Empty;
    public String Objects_Ids = string.Empty;
    public String Promation_ID = string.Empty;
    public String Transaction_ID = string.Empty;
    public int Money_Spent = 0;
    public int PStore_Visits = 0;
}

public class FlurryAnalyticsHandler : MonoBehaviour
{
    public const string DATETIME_FORMAT = "yyyy-MM-ddTHH:mm:ss.fffZ";

    /// <summary>
    /// These are multicast delegates: each registration is appended with +=, so registering the
    /// same action twice makes it run twice per pause or resume.
    /// </summary>
    UnityAction FlurryOnSessionEnd;
    UnityAction FlurryOnSessionResume;

    DateTime applicationMaximizedTimeStamp = DateTime.UtcNow;

    Stopwatch _sessionDuration = new Stopwatch();
    /// <summary>
    /// The cast truncates rather than rounds, so 59.9 seconds elapsed reads as 59. Pausing does not
    /// stop the stopwatch, so time spent paused counts until the next resume resets it.
    /// </summary>
    public int Duration
    {
        // On Calcule que les secondes du timepan, il ne nous faut pas de milliseconds
        get
        {
            return (int)_sessionDuration.Elapsed.TotalSeconds;
        }
    }

    void Start()
    {
        _sessionDuration.Start();
    }

    public void SetFlurryOnSessionEnd(UnityAction action)
    {
        this.FlurryOnSessionEnd += action;
    }

    public void SetFlurryOnSessionResume(UnityAction action)
    {
        this.FlurryOnSessionResume += action;
    }

    #region FROM CMP // Attach
    void OnApplicationQuit()
    {
        MsdkLogger.LogDebugMsg("Flurry", "OnApplicationQuit");
        // Quitting is routed through the pause path so that the session-end callback also fires on
        // quit.
        OnApplicationPause(true);
    }

    void OnApplicationPause(bool pauseStatus)
    {
        MsdkLogger.LogDebugMsg("Flurry", "OnApplication" + (pauseStatus ? "Pause" : "Resume"));
        if (pauseStatus)
        {
            if (FlurryOnSessionEnd != null)
                FlurryOnSessionEnd();
        }
        else
        {
            // Reset followed by Start makes Duration count from the resume moment instead of from
            // the original Start.
            _sessionDuration.Reset();
            _sessionDuration.Start();

            if (FlurryOnSessionResume != null)
                FlurryOnSessionResume();
        }


    }

    /// <summary>
    /// Each pair is attached to the event name as a parameter before the send. The false flag marks
    /// the event as untimed.
    /// </summary>
    public void sendFlurryEvent(string eventName, Dictionary<string, string> keys)
    {
        foreach (var pair in keys)
        {
            string value = pair.Value.ToString();
            MSDK.Analytics_AddEventParameter(eventName, pair.Key, value);
        }
        MsdkLogger.LogDebugMsg("Flurry", "Send Event : " + eventName);
        MSDK.Analytics_SendEvent(eventName, false);
    }

    /// <summary>
    /// Passing true to the send opens a timed event, which endFlurryTimedEvent later closes by
    /// using the same event name.
    /// </summary>
    public void sendFlurryTimedEvent(string eventName, Dictionary<string, string> keys)
    {
        foreach (var pair in keys)
        {
            string value = pair.Value.ToString();
            MSDK.Analytics_AddEventParameter(eventName, pair.Key, value);
        }
        MsdkLogger.LogDebugMsg("Flurry", "Send Timed Event : " + eventName);
        MSDK.Analytics_SendEvent(eventName, true);
    }

    /// <summary>
    /// End the flurry timed event
    /// </summary>
    /// <param name="eventName"></param>
    public void endFlurryTimedEvent(String eventName)
    {
        MsdkLogger.LogDebugMsg("Flurry", "End Timed Event : " + eventName);
        MSDK.Analytics_EndEvent(eventName);
    }

    public void SendStartSessionEvent(StartSessionTrackingData data)
    {
        StartCoroutine(InitAndSendStartEvent(data));
    }

    IEnumerator InitAndSendStartEvent(StartSessionTrackingData data)
    {
        // This checks once per frame until MSDK reports that initialization is done. The end and
        // IAP events do not wait like this.
        while (MsdkHandler.Instance.IsMsdkInitDone == false)
            yield return null;


        String eventId = "01_" + FlurryEventType.START_SESSION.ToString();
        Type enumClass = typeof(StartSessionTrackingData);
        Dictionary<string, string> dict = new Dictionary<string, string>();
        // GetFields returns public fields, including the inherited Session_nb and XP, so the
        // dictionary holds both the common and the start-specific values. Float values are
        // formatted with the current culture when ToString is called.
        foreach (var fi in enumClass.GetFields())
        {
            dict.Add(fi.Name, fi.GetValue(data).ToString());
        }
        MSDK.Analytics_TrackCustomEvt(eventId, dict, false);
        MsdkLogger.LogDebugMsg("Flurry", "Event Sent Start : " + eventId);
    }

    public void SendEndSessionEvent(EndSessionTrackingData data)
    {
        // The event id is the numeric prefix followed by the enum member's name, for example "02_"
        // plus END_SESSION.
        String eventId = "02_" + FlurryEventType.END_SESSION.ToString();
        Type enumClass = typeof(EndSessionTrackingData);
        Dictionary<string, string> dict = new Dictionary<string, string>();
        foreach (var fi in enumClass.GetFields())
        {
            dict.Add(fi.Name, fi.GetValue(data).ToString());
        }
        MSDK.Analytics_TrackCustomEvt(eventId, dict, false);
        MsdkLogger.LogDebugMsg("Flurry", "Event Sent End : " + eventId);
    }

    public void SendIAPEvent(IAPTrackingData data)
    {
        String eventId = "03_" + FlurryEventType.IAP.ToString(); ;
        Type enumClass = typeof(IAPTrackingData);
        Dictionary<string, string> dict = new Dictionary<string, string>();
        foreach (var fi in enumClass.GetFields())
        {
            dict.Add(fi.Name, fi.GetValue(data).ToString());
        }
        MSDK.Analytics_TrackCustomEvt(eventId, dict, false);
        MsdkLogger.LogDebugMsg("Flurry", "Event Sent IAP");
    }

    void AddParametersToEvent(String eventId, String _key, object _value, System.Type itemType)
    {
        // A null value is sent as the text "null". itemType appears only in the log line.
        MSDK.Analytics_AddEventParameter(eventId, _key, _value == null ? "null" : _value.ToString());
        MsdkLogger.LogDebugMsg("Flurry", " - " + _key + ": " + (_value == null ? "null" : _value.ToString()) + " | Type:" + itemType.ToString());
    }
    #endregion
}
