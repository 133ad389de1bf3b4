/*
 * Serializable record of an error reply: error and HTTP codes, message, context and transaction id
 * and time.
 */
using System;

namespace Assets.Scripts.NetworkClasses
{
	[Serializable]
	public class UbiserviceErrorResult
	{
		public int errorCode;

		public string errorContext;

		public int httpCode;

		public string message;

		public string moreInfo;

		public string transactionId;

		public DateTime transactionTime;
	}
}
