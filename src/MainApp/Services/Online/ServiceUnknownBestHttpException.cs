/*
 * Wraps an unrecognised BestHTTP exception so it maps to a connection-issue error.
 */
using System;

namespace Assets.Scripts.NetworkClasses
{
	[Serializable]
	public class UnknownBestHttpException : Exception
	{
		public UnknownBestHttpException(string message)
			: base(message)
		{
		}

		public UnknownBestHttpException(string message, Exception inner)
			: base(message, inner)
		{
		}
	}
}
