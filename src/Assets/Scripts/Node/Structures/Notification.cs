/*
 * Defines the notification payloads that FullSerializer fills from polled data. A base class
 * carries a type string naming the kind, each kind has its own subclass and fields, and string
 * constants hold the type and action values.
 */
using System;

namespace Assets.Scripts.NetworkClasses
{
	[Serializable]
	public class Notification
	{
		/// <summary>
		/// Holds one of the NotificationType values. NotificationFactory switches on it, so an
		/// unlisted value yields no notification.
		/// </summary>
		public string type;
	}

	#region Concrete notifications

	[Serializable]
	public class SimpleMessageNotification : Notification
	{
		public string msg;
	}

	[Serializable]
	public class FriendUpdateNotification : Notification
	{
		public string username;
		public string action;
	}

	[Serializable]
	public class DuelUpdateNotification : Notification
	{
		public string username;
		public string action;
		public DuelInfo info;
	}

	[Serializable]
	public class DuelReadyNotification : Notification
	{
		public DuelInfo info;
	}

    [Serializable]
    public class StatusUpdateNotification : Notification
    {
        public string username;
        public UserStatus status;
    }

    [Serializable]
    public class RankUpdateNotification : Notification
    {
        public string username;
        /// <summary>
        /// Rank and position arrive as strings, not numbers.
        /// </summary>
        public string rank;
        public string position;
    }
    #endregion

    #region Types mapping

    /// <summary>
    /// These constants are compared with ordinary string equality, so case must match exactly.
    /// </summary>
    public class NotificationType
	{
		public const string SIMPLE_MESSAGE = "simpleMessage";
		public const string FRIEND_UPDATE = "friendUpdate";
		public const string DUEL_UPDATE = "duelUpdate";
		public const string DUEL_READY = "duelReady";
        public const string STATUS_UPDATE = "statusUpdate";
        public const string RANK_UPDATE = "rankUpdate";
    }

	public class UpdateNotificationAction
	{
		public const string REQUEST = "request";
		public const string ACCEPT = "accept";
		public const string DECLINE = "decline";
		public const string CANCEL = "cancel";
		public const string REMOVE = "remove";
		public const string AWAIT = "await";
	}

	#endregion
}
