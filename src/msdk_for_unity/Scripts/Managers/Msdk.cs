using UnityEngine;

/// <summary>
/// A simple utility to log debug messages and errors to the console.
/// </summary>
public class MsdkLogger
{
    public static string DefaultTag_Prefix = "MSDK";

    /// <summary>
    /// A flag which will really disable all Msdk's console debug messages/errors from displaying into the console when set to false. True by default.
    /// </summary>
    public static bool IsMsdkActive = true;

    /// <summary>
    /// Logs message to the Unity console (only if MSDK mode is on debug & Msdk's <c_ref>logError</c_ref> enabled from the Msdk Inspector)
    /// </summary>
    /// <param name="tag">Tag used to easily identify your message. e.g.: "Purchase"</param>
    /// <param name="message">The message to display in the console</param>
    public static void LogDebugMsg(string tag, string message)
    {
        if(IsMsdkActive && MsdkHandler.Instance.MsdkMode == MSDK.msdk_Mode.DEBUG)
        {
            switch(MsdkHandler.Instance.MsdkLogLevel)
            {
                case MSDK.msdk_LogLevel.ALL:
                case MSDK.msdk_LogLevel.LOG:
                case MSDK.msdk_LogLevel.DEBUG:
                {
                    if(tag.Length > 0) tag = "[" + tag + "]";
                    Debug.Log("[" + DefaultTag_Prefix + "]" + tag + message);
                }
                    break;
            }
        }
    }

    /// <summary>
    /// Logs warning to the Unity console (only if MSDK mode is on debug & Msdk's <c_ref>logWarning</c_ref> enabled from the Msdk Inspector)
    /// </summary>
    /// <param name="tag">Tag used to easily identify your message. e.g.: "Purchase"</param>
    /// <param name="message">The message to display in the console</param>
    public static void LogWarning(string tag, string message)
    {
        if(IsMsdkActive && MsdkHandler.Instance.MsdkMode == MSDK.msdk_Mode.DEBUG)
        {
            switch(MsdkHandler.Instance.MsdkLogLevel)
            {
                case MSDK.msdk_LogLevel.ALL:
                case MSDK.msdk_LogLevel.ERROR:
                {
                    if(tag.Length > 0) tag = "[" + tag + "]";
                    Debug.LogWarning("[" + DefaultTag_Prefix + "]" + tag + message);
                }
                    break;
            }
        }
    }

    /// <summary>
    /// Logs errors to the Unity console (only if MSDK mode is on debug & Msdk's <c_ref>logError</c_ref>/<c_ref>exceptions</c_ref> enabled from the Msdk Inspector)
    /// </summary>
    /// <param name="tag">Tag used to easily identify your message. e.g.: "Purchase"</param>
    /// <param name="message">The message to display in the console</param>
    public static void LogError(string tag, string message)
    {
        if(IsMsdkActive && MsdkHandler.Instance.MsdkMode == MSDK.msdk_Mode.DEBUG)
        {
            switch(MsdkHandler.Instance.MsdkLogLevel)
            {
                case MSDK.msdk_LogLevel.ALL:
                case MSDK.msdk_LogLevel.ASSERT:
                {
                    if(tag.Length > 0) tag = "[" + tag + "]";

                    Debug.LogError("[" + DefaultTag_Prefix + "]" + tag + message);
                }
                    break;
            }
        }
    }

    /// <summary>
    /// Logs message to the Unity console (only if MSDK mode is on debug & Msdk's <c_ref>exceptions</c_ref> enabled from the Msdk Inspector)
    /// </summary>
    /// <param name="tag">Tag used to easily identify your message. e.g.: "Purchase"</param>
    /// <param name="message">The message to display in the console</param>
    public static void LogException(string tag, string message)
    {
        if(IsMsdkActive && MsdkHandler.Instance.MsdkMode == MSDK.msdk_Mode.DEBUG)
        {
            switch(MsdkHandler.Instance.MsdkLogLevel)
            {
                case MSDK.msdk_LogLevel.ALL:
                {
                    if(tag.Length > 0) tag = "[" + tag + "]";
                    Debug.Log("[" + DefaultTag_Prefix + "]" + tag + message);
                }
                    break;
            }
        }
    }
}
