using UnityEngine;

public class LocalNotificationHandler : MonoBehaviour
{
    #region C# Exposed Functions

    /// <summary>
    /// Register for local notification. It'll display notification popup.
    /// </summary>
    public void RegisterForNotification()
    {
        //nothing to do
    }

    /// <summary>
    /// Creates and schedules a new local notification using the specified time interval.
    /// </summary>
    /// <param name="seconds">The number of seconds after which the notification will be fired.</param>
    public void SetLocalNotification(string title, string messageToShow, uint seconds)
    {
        MSDK.msdk_LocalNotification notification = MSDK.Notification_CreateLocalNotification();

        MSDK.Notification_SetTitle(notification, title);
        MSDK.Notification_SetBody(notification, messageToShow);
        MSDK.Notification_SetFireTime(notification, seconds);

        MSDK.Notification_ScheduleLocal(notification);
        MSDK.Notification_ReleaseLocal(notification);

        MsdkLogger.LogDebugMsg(
            "Notification",
            "Local notification [" + messageToShow + "] scheduled in " + seconds + " seconds.");
    }

    /// <summary>
    /// Retrieves an array of all scheduled and unfired local notifications.
    /// </summary>
    /// <returns>An array of local notifications.</returns>
    public MSDK.msdk_LocalNotification[] GetScheduledNotifications()
    {
        return MSDK.Notification_GetScheculedLocal();
    }

    /// <summary>
    /// Cancels all local notifications. 
    /// </summary>
    /// <returns>The length of cancelled local notifications.</returns>
    public int CancelAllLocalNotifications()
    {
        int notificationLenth = GetScheduledNotifications().Length;

        if (notificationLenth > 0)
        {
            MSDK.Notification_CancelAllLocalNotifications();
            MsdkLogger.LogDebugMsg("Notification", "Cancelled " + notificationLenth + " scheduled local notification(s).");
        }
        else
        {
            MsdkLogger.LogDebugMsg("Notification", "No local notification scheduled.");
        }

        return notificationLenth;
    }
    #endregion
}
