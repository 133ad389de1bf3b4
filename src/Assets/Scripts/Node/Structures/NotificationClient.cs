/*
 * Polls the online service for notifications on a coroutine and raises NotificationReceived once
 * per item. StartListening stores the token and starts a loop on the shared NetworkPrefab. The
 * loop waits two seconds, skips the round when the service is busy or the connection is down, and
 * otherwise posts the token. The reply is parsed into a buffer, each entry is raised in order, and
 * the buffer is then cleared.
 */
using BestHTTP;
using FullSerializer;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
	public class NotificationClient
	{
		private NodeOnlineService _service;
		private IEnumerator _pollNotificationCoroutine;
		private List<Notification> _notifications;
		private string _token;
		private NetworkPrefab _networkPrefab = NetworkPrefabManager.Default;

		public event Action<Notification> NotificationReceived;

		public NotificationClient()
		{
			_service = OnlineServiceLocator.CreateOnlineService();
			_notifications = new List<Notification>();
		}

		/// <summary>
		/// Each call starts another coroutine and keeps only the latest one for Dispose to stop.
		/// </summary>
		public void StartListening(string token)
		{
			_token = token;

			_pollNotificationCoroutine = PollNotification();
			_networkPrefab.StartCoroutine(_pollNotificationCoroutine);
		}

		public void Dispose()
		{
			_networkPrefab.StopCoroutine(_pollNotificationCoroutine);
			OnlineServiceLocator.DeleteOnlineService(_service);
		}

		private IEnumerator PollNotification()
		{
			while (true)
			{
				// The wait comes first, so the first request goes out about two seconds after
				// StartListening.
				yield return new WaitForSeconds(2.0f);

				if (_service.IsBusy || !Connection.IsUp)
					continue;

				BeginPollNotificationRequest();
			}
		}

		private void BeginPollNotificationRequest()
		{
			_service.Request<NotificationPollRequestData>(
				"notifications/v1/get",
				HTTPMethods.Post,
				new NotificationPollRequestData(_token),
				OnNotificationPolled
			);
		}

		private void OnNotificationPolled(OnlineRequest request, object o)
		{
			ParseNotifications(o);

			foreach (Notification notif in _notifications)
			{
				TriggerNotificationReceived(notif);
			}

			_notifications.Clear();
		}

		/// <summary>
		/// Any exception is swallowed, such as a reply that isn't fsData or lacks the notifications
		/// key. Entries parsed before the exception stay buffered and are still raised.
		/// </summary>
		private void ParseNotifications(object o)
		{
			try
			{
				var fsRawResponse = (fsData)o;
				var response = fsRawResponse.AsDictionary;

				List<fsData> notifResponse = response["notifications"].AsList;

				foreach (fsData raw in notifResponse)
				{
					Notification notif = NotificationFactory.Spawn(raw);

					if (notif != null)
						_notifications.Add(notif);
				}
			}
			catch
			{
			}
		}

		private void TriggerNotificationReceived(Notification notif)
		{
			if (NotificationReceived != null)
				NotificationReceived(notif);
		}
	}
}
