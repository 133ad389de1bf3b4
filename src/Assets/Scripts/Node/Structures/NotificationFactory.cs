/*
 * Turns one raw fsData notification into its typed class. It reads the type field, creates the
 * matching subclass and lets fsSerializer fill its fields.
 */
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
	class NotificationFactory
	{
		public static Notification Spawn(fsData source)
		{
			// Null input, an unknown type and an exception all end in null; an exception comes,
			// for example, from data that isn't a dictionary or has no type field. Only the
			// exception path logs a warning, while every non-null input is logged first.
			if (source != null)
			{
				try
				{
					Debug.Log("NOTIF : " + source);

					var response = source.AsDictionary;
					string notif_type = response["type"].AsString;

					var serializer = new fsSerializer();

					switch (notif_type)
					{
						case NotificationType.SIMPLE_MESSAGE:
							var simpleMessage = new SimpleMessageNotification();
							// The TryDeserialize result is not checked, so a partly filled object
							// is still returned. The same holds for every case below.
							serializer.TryDeserialize(source, ref simpleMessage);
							return simpleMessage;

						case NotificationType.FRIEND_UPDATE:
							var friendUpdate = new FriendUpdateNotification();
							serializer.TryDeserialize(source, ref friendUpdate);
							return friendUpdate;


						case NotificationType.DUEL_UPDATE:
							var duelUpdate = new DuelUpdateNotification();
							serializer.TryDeserialize(source, ref duelUpdate);
							return duelUpdate;

						case NotificationType.DUEL_READY:
							var duelReady = new DuelReadyNotification();
							serializer.TryDeserialize(source, ref duelReady);
							return duelReady;

                        case NotificationType.STATUS_UPDATE:
                            var statusUpdate = new StatusUpdateNotification();
                            serializer.TryDeserialize(source, ref statusUpdate);
                            return statusUpdate;
                        case NotificationType.RANK_UPDATE:
	                            var rankUpdate = new RankUpdateNotification();
                            serializer.TryDeserialize(source, ref rankUpdate);
                            return rankUpdate;
                    }
				}
				catch
				{
					Debug.LogWarning("Could not unserialize this notification: " + source);
				}
			}

			return null;
		}
	}
}
