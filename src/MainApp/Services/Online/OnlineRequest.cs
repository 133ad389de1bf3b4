/*
 * Bundles one HTTP call: a path, a BestHTTP method, a payload object, headers, a completion
 * callback and a timeout. Those are fixed once built. The retry settings and the success flag are
 * public fields that other code can change.
 */
using BestHTTP;
using System.Collections.Generic;

namespace Assets.Scripts.NetworkClasses
{
	public class OnlineRequest
	{
		public string Path
		{
			get;
			private set;
		}

		public HTTPMethods Method
		{
			get;
			private set;
		}

		public Dictionary<string, string> Header
		{
			get;
			private set;
		}

		public object Data
		{
			get;
			private set;
		}

		public OnlineCallback Callback
		{
			get;
			private set;
		}

		public int Timeout
		{
			get;
			private set;
		}

		/// <summary>
		/// The constructor starts RetryTicks at zero and Success at false.
		/// </summary>
		public int RetryCount;

		public int RetryDelay;

		public long RetryTicks;

		public bool Success;

		public OnlineRequest(string path, HTTPMethods method, object data, OnlineCallback callback, int timeout, int retryCount, int retryDelay)
		{
			Path = path;
			Method = method;
			Data = data;
			// Each request gets its own empty header map.
			Header = new Dictionary<string, string>();
			Callback = callback;
			Timeout = timeout;
			RetryCount = retryCount;
			RetryDelay = retryDelay;
			RetryTicks = 0L;
			Success = false;
		}

		/// <summary>
		/// The indexer assignment means reusing a header name replaces its earlier value instead of
		/// throwing.
		/// </summary>
		public void AddHeaderVariable(string varName, string value)
		{
			Header[varName] = value;
		}
	}
}
