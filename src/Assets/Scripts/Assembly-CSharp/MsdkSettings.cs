using System;
using UnityEngine;

/// <summary>
/// Class return MSDK Settings 
/// </summary>
public class MsdkSettings : ScriptableObject
{
    public MSDK.msdk_Mode MsdkMode = MSDK.msdk_Mode.MODE_PROD;
    public MSDK.msdk_LogLevel MsdkLogLevel;

    /// <summary>
    /// Encryption key for all your msdk locale data 
    /// </summary>
    public string MsdkSqliteKey = string.Empty;

    /// <summary>
    /// Public key for IAP and InApp Purchase receipt validation 
    /// </summary>
    public string AndroidPublicKey = string.Empty;

    /// <summary>
    /// Valdemex Product Id
    /// </summary>
    public int ValdemexProductId;

    /// <summary>
    /// Enable or Disable Push Notification 
    /// </summary>
    public bool EnablePushNotification;

    /// <summary>
    /// Enable or Disable facebook
    /// </summary>
    public bool EnableFacebook;

    /// <summary>
    /// Enable or Disable Local notification Service 
    /// </summary>
    public bool EnableLocalNotification;

    /// <summary>
    /// Enable or Disable Flurry analytics
    /// </summary>
    public bool EnableFlurryAnalytics;

    /// <summary>
    /// Enable or Disable Reminder plugin
    /// </summary>
    public bool EnableReviewReminder;

    /// <summary>
    /// Final rate application URL in IOS
    /// </summary>
    public string RateAppURL_IOS = string.Empty;

    /// <summary>
    /// Final rate application URL in Android
    /// </summary>
    public string RateAppURL_Android = string.Empty;

    /// <summary>
    /// Enable or Disable GameCenter social network
    /// </summary>
    public bool EnableGameCenter;

    /// <summary>
    /// True if this device is Amazon else False 
    /// </summary>
    public bool IsAmazonAppStore;

    /// <summary>
    /// Enable or Disable Game Services social network
    /// </summary>
    public bool EnableGameServices;

    /// <summary>
    /// Returns True if Sqlite key and Public key not empty else False
    /// </summary>
    public bool IsValid
    {
        get
        {
            bool valid = false;
            // You need to generate a password with a safe key size 
            if ((MsdkSqliteKey != null && AndroidPublicKey != null) && (MsdkSqliteKey.Trim().Length > 0 && AndroidPublicKey.Trim().Length > 0))
            {
                valid = true;
            }
            return valid;
        }
    }

    /// <summary>
    /// Enable or Disable SilentLogin
    /// </summary>
    public bool EnableSilentLogin;
}
