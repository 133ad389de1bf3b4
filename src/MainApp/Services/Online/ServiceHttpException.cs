/*
 * HTTP failure that keeps the response status code alongside the message.
 */
using System;

namespace Assets.Scripts.NetworkClasses
{
	public class HttpException : Exception
	{
		public int ErrorCode;

		public HttpException(string errorMessage, int statusCode)
			: base(errorMessage)
		{
			ErrorCode = statusCode;
		}

		public bool IsFailed()
		{
			return !(200 <= ErrorCode && ErrorCode <= 301);
		}
	}
}
