/*
 * Request body for the notification poll, carrying only the token given to its constructor.
 */
using System;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
	[Serializable]
	class NotificationPollRequestData
	{
		public NotificationPollRequestData(string token)
		{
			this.token = token;
		}

		public string token { get; private set; }
	}
}
