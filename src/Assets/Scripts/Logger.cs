/*
 * Forwards messages to Unity's Debug.Log and Debug.LogWarning, and drops them when the
 * DebugConstants flag is true.
 */
using UnityEngine;

namespace Assets.Scripts
{
    public class Logger
    {
        public static void Log(string message)
        {
            // An early return means a true flag discards the message entirely rather than
            // buffering it.
            if (DebugConstants.NoIDontWantToBeSpammedThankYou) return;
            Debug.Log(message);
        }

        public static void LogWarning(string message)
        {
            if (DebugConstants.NoIDontWantToBeSpammedThankYou) return;
            Debug.LogWarning(message);
        }
    }
}
