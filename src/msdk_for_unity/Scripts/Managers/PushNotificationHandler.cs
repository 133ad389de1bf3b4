using UnityEngine;

/// <summary>
/// Sends push notifications to other players through MSDK
/// </summary>
public class PushNotificationHandler : MonoBehaviour
{
    /// <param name="isFederatedIds">True if the ids are the players' federated ids, false if they are device ids</param>
    public void SendPushNotificationToPlayers(string message, string[] ids, string title, bool isFederatedIds)
    {
        MSDK.Notification_SendPushNotification(message, ids, title, isFederatedIds);
        MsdkLogger.LogDebugMsg("PushNotification", "Push notification [" + message + "] sent to " + ids.Length + " player(s).");
    }
}
