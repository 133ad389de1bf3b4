// Stands in for the Wwise sound engine's Unity API (AkSoundEngine) that SoundManager calls. Plays nothing:
// it keeps the calls it was given (the last ones and a short history) so that tests can read them.
using System.Collections.Generic;
using UnityEngine;

public enum AKRESULT
{
    AK_Success = 1,
    AK_Fail = 2
}

public static class AkSoundEngine
{
    private static readonly object _lock = new object();
    private static readonly List<string> _calls = new List<string>();
    private static readonly Dictionary<string, float> _rtpcValues = new Dictionary<string, float>();
    private static readonly Dictionary<string, string> _states = new Dictionary<string, string>();
    private static readonly Dictionary<string, string> _switches = new Dictionary<string, string>();
    private static uint _lastPlayingId;

    public static uint LastPostedEventId { get; private set; }

    public static GameObject LastPostedEventGameObject { get; private set; }

    // "PostEvent 123", "SetRTPCValue MusicVolume 0", "SetSwitch Group State", "SetState Group State".
    public static List<string> Calls
    {
        get
        {
            lock (_lock)
            {
                return new List<string>(_calls);
            }
        }
    }

    public static uint PostEvent(uint eventId, GameObject gameObject)
    {
        lock (_lock)
        {
            LastPostedEventId = eventId;
            LastPostedEventGameObject = gameObject;
            Record("PostEvent " + eventId);
            _lastPlayingId++;
            return _lastPlayingId;
        }
    }

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        lock (_lock)
        {
            LastPostedEventGameObject = gameObject;
            Record("PostEvent " + eventName);
            _lastPlayingId++;
            return _lastPlayingId;
        }
    }

    public static AKRESULT SetRTPCValue(string rtpcName, float value)
    {
        lock (_lock)
        {
            _rtpcValues[rtpcName] = value;
            Record("SetRTPCValue " + rtpcName + " " + value);
            return AKRESULT.AK_Success;
        }
    }

    public static AKRESULT SetSwitch(string switchGroup, string switchState, GameObject gameObject)
    {
        lock (_lock)
        {
            _switches[switchGroup] = switchState;
            Record("SetSwitch " + switchGroup + " " + switchState);
            return AKRESULT.AK_Success;
        }
    }

    public static AKRESULT SetState(string stateGroup, string state)
    {
        lock (_lock)
        {
            _states[stateGroup] = state;
            Record("SetState " + stateGroup + " " + state);
            return AKRESULT.AK_Success;
        }
    }

    public static float GetRTPCValue(string rtpcName)
    {
        lock (_lock)
        {
            float value;
            return _rtpcValues.TryGetValue(rtpcName, out value) ? value : 0f;
        }
    }

    public static string GetState(string stateGroup)
    {
        lock (_lock)
        {
            string value;
            return _states.TryGetValue(stateGroup, out value) ? value : null;
        }
    }

    public static string GetSwitch(string switchGroup)
    {
        lock (_lock)
        {
            string value;
            return _switches.TryGetValue(switchGroup, out value) ? value : null;
        }
    }

    public static void ClearRecord()
    {
        lock (_lock)
        {
            _calls.Clear();
            _rtpcValues.Clear();
            _states.Clear();
            _switches.Clear();
            LastPostedEventId = 0;
            LastPostedEventGameObject = null;
        }
    }

    private static void Record(string call)
    {
        _calls.Add(call);
        if (_calls.Count > 200)
        {
            _calls.RemoveAt(0);
        }
    }
}
