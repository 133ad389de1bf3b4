/*
 * Sends HTTP requests through BestHTTP one at a time, taking them from a FIFO queue and driving
 * them from a coroutine that the constructor starts on a network prefab. Request enqueues and
 * calls Dequeue, which makes the head of the queue the current request. The Process loop then
 * builds the URL from RootURL, which picks a service instance by priority and weighted load, sends
 * the request and routes its outcome. Responses go through HandleRequestResponse and process,
 * failures through HandleException and timeouts through HandleTimedoutRequest. These paths lead to
 * CompleteCurrentRequest, which calls the callback and clears the current request so the next one
 * can be dequeued.
 */
using BestHTTP;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
	public class OnlineService
	{
		/// <summary>
		/// Marker for "no payload"; Process compares against this instance by reference and sends
		/// "{}" as the POST body instead.
		/// </summary>
		public static NoRequestData NO_DATA = new NoRequestData();

		/// <summary>
		/// When set, SetupProxy uses it for every request unless a matching rule says "ignore".
		/// </summary>
		public static ProxyConfig PROXY_CONFIG = null;

		public static bool DEFAULT_VERBOSE_MODE = false;

		/// <summary>
		/// Static, so all service instances share one generator for the load-weighted instance draw
		/// in RootURL.
		/// </summary>
		protected static System.Random _random = new System.Random((int)DateTime.Now.Ticks);

		private Queue<OnlineRequest> _queuedRequests = new Queue<OnlineRequest>();

		/// <summary>
		/// Lock object guarding the queue, the current request and the current callback across
		/// Request, Dequeue, Retry and CancelAllRequests.
		/// </summary>
		private object _crcs = new object();

		/// <summary>
		/// True from the moment Dequeue promotes a request until CompleteCurrentRequest or
		/// CancelAllRequests clears it, including while a retry delay is pending.
		/// </summary>
		public bool IsBusy
		{
			get
			{
				return _currentRequest != null;
			}
		}

		public int QueueLength
		{
			get
			{
				return _queuedRequests.Count;
			}
		}

		public int ActiveServiceInstanceCount
		{
			get
			{
				int activeCount = 0;
				if (_serviceInstances != null)
				{
					for (int i = 0; i < _serviceInstances.Count; i++)
					{
						if (_serviceInstances[i].IsActive)
						{
							activeCount++;
						}
					}
				}
				return activeCount;
			}
		}

		/// <summary>
		/// Reading this has side effects: it picks and stores the service instance used for the
		/// next URL, and it may reactivate every instance.
		/// </summary>
		public string RootURL
		{
			get
			{
				if (_serviceInstances != null)
				{
					ServiceInstance serviceInstance = null;
					int count = _serviceInstances.Count;
					List<ServiceInstance> candidates = null;
					// Two passes at most: the first looks only at active instances; if none are
					// active, the second pass sets all of them active again and looks once more.
					for (int i = 0; i < 2; i++)
					{
						if (candidates == null)
						{
							candidates = new List<ServiceInstance>();
						}
						else
						{
							for (int j = 0; j < count; j++)
							{
								_serviceInstances[j].IsActive = true;
							}
						}
						// Starts at int.MinValue with >= so that any active instance, whatever its
						// priority, can set the maximum.
						int highestPriority = int.MinValue;
						for (int k = 0; k < count; k++)
						{
							serviceInstance = _serviceInstances[k];
							if (serviceInstance.IsActive && serviceInstance.Priority >= highestPriority)
							{
								highestPriority = serviceInstance.Priority;
							}
						}
						for (int l = 0; l < count; l++)
						{
							serviceInstance = _serviceInstances[l];
							if (serviceInstance.IsActive && serviceInstance.Priority == highestPriority)
							{
								candidates.Add(serviceInstance);
							}
						}
						if (candidates.Count > 0)
						{
							break;
						}
					}
					// Weighted draw by Load among the top-priority candidates; for example, loads
					// 1 and 3 give loadSum 4, a draw of 0 picks the first (cumulative 1 > 0) and a
					// draw of 1 to 3 picks the second (cumulative 4).
					count = candidates.Count;
					int loadSum = 0;
					for (int m = 0; m < count; m++)
					{
						loadSum += candidates[m].Load;
					}
					int drawnLoad = _random.Next(0, loadSum);
					loadSum = 0;
					for (int n = 0; n < count; n++)
					{
						serviceInstance = candidates[n];
						loadSum += serviceInstance.Load;
						if (loadSum > drawnLoad)
						{
							break;
						}
					}
					// Stored so that HandleException and HandleTimedoutRequest can mark this
					// instance inactive when it fails.
					_currentServiceInstance = serviceInstance;
					if (_currentServiceInstance != null)
					{
						return _currentServiceInstance.URL;
					}
					return _rootURL;
				}
				return _rootURL;
			}
			set
			{
				_rootURL = value;
			}
		}

		public virtual Uri FullURL
		{
			get
			{
				return _currentURL;
			}
		}

		public bool KeepConnectionAlive;

		public bool GetBinaryResponse;

		/// <summary>
		/// Milliseconds; used by createNewRequest when the caller passes a negative timeout.
		/// </summary>
		public int DefaultTimeout = 30000;

		public int DefaultRetryCount = 3;

		/// <summary>
		/// Milliseconds to wait before a retry; Retry converts it into ticks.
		/// </summary>
		public int DefaultRetryDelay = 3000;

		/// <summary>
		/// When true, Process does not send while Connection.IsDown and routes a
		/// ConnectionLostException to HandleException instead.
		/// </summary>
		public bool SuspendIfOffline = true;

		public bool HandleConnectionExceptions = true;

		public bool LogUnhandledExceptions = true;

		private IEnumerator _processRequestCoroutine;

		private bool _keepProcessingRequest;

		private OnlineCallback _currentCallback;

		private string _rootURL = string.Empty;

		protected OnlineRequest _currentRequest;

		protected ServiceInstance _currentServiceInstance;

		protected Uri _currentURL;

		protected HTTPRequest _bestHttpRequest;

		protected List<ServiceInstance> _serviceInstances;

		protected NetworkPrefab _networkPrefab;

		public bool VerboseMode;

		/// <summary>
		/// Starts the Process coroutine right away on the given prefab, or on the default one when
		/// null, so queued requests are picked up without further calls.
		/// </summary>
		public OnlineService(List<ServiceInstance> serviceInstances, NetworkPrefab networkPrefab)
		{
			VerboseMode = OnlineService.DEFAULT_VERBOSE_MODE;
			_serviceInstances = serviceInstances;
			_networkPrefab = networkPrefab ?? NetworkPrefabManager.Default;
			if (_processRequestCoroutine == null)
			{
				_keepProcessingRequest = true;
				_processRequestCoroutine = Process();
				_networkPrefab.StartCoroutine(_processRequestCoroutine);
			}
		}

		/// <summary>
		/// With PROXY_CONFIG set, rules are checked in order against the full URL and the last
		/// matching rule decides; with no match the proxy is used, and an unknown action leaves the
		/// earlier decision unchanged.
		/// </summary>
		protected void SetupProxy()
		{
			bool useProxy = false;
			if (OnlineService.PROXY_CONFIG != null)
			{
				useProxy = true;
				foreach (ProxyConfigRule rule in PROXY_CONFIG.rules)
				{
					Regex regex = new Regex(rule.pattern);
					Match match = regex.Match(_currentURL.AbsoluteUri);
					if (match.Success)
					{
						switch (rule.action)
						{
						case "use":
							useProxy = true;
							break;
						case "ignore":
							useProxy = false;
							break;
						default:
							Debug.LogWarning("Unknown proxy config action '" + rule.action + "'. Allowed actions are 'use' or 'ignore' only.");
							break;
						}
					}
				}
			}
			_bestHttpRequest.Proxy = (useProxy ? new HTTPProxy(PROXY_CONFIG.uri) : null);
		}

		/// <summary>
		/// Default returns the object itself; Process then calls ToString on the result to build
		/// the POST body.
		/// </summary>
		protected virtual object serialize<T>(T data)
		{
			return data;
		}

		protected virtual string AppendGetParams(OnlineRequest cr)
		{
			return null;
		}

		/// <summary>
		/// The SocketException branch fails over only when another instance is still active: it
		/// marks the current one inactive, and RetryCount 1 becomes 0 inside Retry, so the request
		/// gets one more attempt, chosen through RootURL.
		/// </summary>
		private void HandleException(Exception exception)
		{
			if (exception is SocketException && ActiveServiceInstanceCount > 1 && _currentServiceInstance != null)
			{
				_currentServiceInstance.IsActive = false;
				Debug.LogWarning("CONNECTION ERROR [on " + _currentURL + "]: Retrying once on another service instance...");
				_currentRequest.RetryCount = 1;
				Retry();
			}
			else
			{
				// A lost connection is logged and reported to OnUnhandledException but never
				// completed, so the request stays current and Process tries it again on its next
				// pass.
				bool connectionLost = false;
				if (HandleConnectionExceptions)
				{
					connectionLost = (exception is ConnectionLostException || Connection.MustCheckConnectionStatus(exception));
				}
				// When no URL has been built yet, one is rebuilt from RootURL only so that the log
				// lines can name it.
				Uri uri = _currentURL;
				if (uri == null && _currentRequest != null)
				{
					uri = new Uri(RootURL + _currentRequest.Path);
				}
				WebException ex;
				if ((ex = (exception as WebException)) != null && ex.Status == WebExceptionStatus.RequestCanceled)
				{
					Debug.Log("CANCELLED [on " + uri + "]: The request has been cancelled by the game.");
					CompleteCurrentRequest(false, new NodeOnlineServiceError(NOSEC.REQUEST_CANCELED, "The request has been cancelled by the game."));
				}
				else if (ex != null && ex.Status == WebExceptionStatus.Timeout)
				{
					Debug.LogError("TIMEOUT [on " + uri + "]: Aborting!");
					CompleteCurrentRequest(false, new NodeOnlineServiceError(NOSEC.TIMEOUT, "The request took too long to complete or the server never answered."));
				}
				else if (exception is UnknownBestHttpException)
				{
					CompleteCurrentRequest(false, new NodeOnlineServiceError(NOSEC.CONNECTION_ISSUE, "BestHTTP certainly encountered a connection issue."));
				}
				else
				{
					if (LogUnhandledExceptions)
					{
						string exceptionKind = connectionLost ? "CONNECTION" : "UNHANDLED";
						if (uri != null)
						{
							Debug.LogError(exceptionKind + " EXCEPTION [on " + uri + "]: " + exception.Message);
						}
						else
						{
							Debug.LogError(exceptionKind + " EXCEPTION: " + exception.Message);
						}
					}
					OnUnhandledException(exception);
					if (!connectionLost)
					{
						CompleteCurrentRequest(false, exception);
					}
				}
			}
		}

		protected virtual void OnUnhandledException(Exception exception)
		{
		}

		/// <summary>
		/// Negative timeout or retryCount select the service defaults; the request is sent later by
		/// the Process coroutine, not during this call.
		/// </summary>
		public void Request<T>(string path, HTTPMethods method, T data, OnlineCallback callback, int timeout = -1, int retryCount = -1)
		{
			OnlineRequest cr = createNewRequest(path, method, data, callback, timeout, retryCount);
			Request(cr);
		}

		/// <summary>
		/// For example, timeout -1 becomes DefaultTimeout (30000 ms) and retryDelay -1 becomes
		/// DefaultRetryDelay (3000 ms).
		/// </summary>
		public virtual OnlineRequest createNewRequest<T>(string path, HTTPMethods method, T data, OnlineCallback callback, int timeout = -1, int retryCount = -1, int retryDelay = -1)
		{
			if (timeout < 0)
			{
				timeout = DefaultTimeout;
			}
			if (retryCount < 0)
			{
				retryCount = DefaultRetryCount;
			}
			if (retryDelay < 0)
			{
				retryDelay = DefaultRetryDelay;
			}
			return new OnlineRequest(path, method, data, callback, timeout, retryCount, retryDelay);
		}

		public void Request(OnlineRequest request)
		{
			lock (_crcs)
			{
				_queuedRequests.Enqueue(request);
			}
			Dequeue();
		}

		/// <summary>
		/// Clears every pending request without calling its callback, then ends the Process loop.
		/// </summary>
		public void Dispose()
		{
			CancelAllRequests();
			_keepProcessingRequest = false;
			if (_processRequestCoroutine != null)
			{
				NetworkPrefabManager.Default.StopCoroutine(_processRequestCoroutine);
			}
		}

		public void CancelAllRequests()
		{
			CancelInternalRequest();
			lock (_crcs)
			{
				_currentRequest = null;
				_currentCallback = null;
				_queuedRequests.Clear();
			}
		}

		/// <summary>
		/// Aborts only a BestHTTP request that has neither finished nor failed; a completed one is
		/// left alone.
		/// </summary>
		private void CancelInternalRequest()
		{
			if (_bestHttpRequest != null && _bestHttpRequest.State != HTTPRequestStates.Finished && _bestHttpRequest.State != HTTPRequestStates.Error)
			{
				_bestHttpRequest.Abort();
			}
		}

		/// <summary>
		/// Does nothing while a request is current, while the queue is empty or while RootURL is
		/// empty, so at most one request is in flight at a time.
		/// </summary>
		private void Dequeue()
		{
			lock (_crcs)
			{
				if (_queuedRequests.Count == 0)
				{
					return;
				}
				if (_currentRequest != null)
				{
					return;
				}
				if (string.IsNullOrEmpty(RootURL))
				{
					return;
				}
				CancelInternalRequest();
				_currentRequest = _queuedRequests.Dequeue();
				_currentCallback = _currentRequest.Callback;
			}
		}

		private IEnumerator Process()
		{
			while (_keepProcessingRequest)
			{
				if (_currentRequest != null)
				{
					// Polls every 50 ms until the retry time set by Retry has passed; a
					// cancellation during the wait nulls the request, and the loop then continues.
					while (_currentRequest != null && _currentRequest.RetryTicks > DateTime.Now.Ticks)
					{
						yield return new WaitForSeconds(0.05f);
					}
					if (_currentRequest == null)
					{
						continue;
					}
					if (SuspendIfOffline && Connection.IsDown)
					{
						HandleException(new ConnectionLostException("The connection is down."));
					}
					else
					{
						// RootURL is read again here, so this send may target a different instance
						// from the one picked in Dequeue.
						_currentURL = new Uri(RootURL + _currentRequest.Path);
						if (_currentRequest.Method == HTTPMethods.Get)
						{
							_currentURL = new Uri(_currentURL, AppendGetParams(_currentRequest));
						}
						if (VerboseMode)
						{
							Debug.Log("[OnlineService] Preparing request to '" + _currentURL + "'...");
							Debug.Log("[OnlineService] Method: " + _currentRequest.Method);
						}
						_bestHttpRequest = new HTTPRequest(_currentURL, _currentRequest.Method);
						_bestHttpRequest.Timeout = TimeSpan.FromMilliseconds(_currentRequest.Timeout);
						SetupProxy();
						BuildRequestHeaders(_bestHttpRequest, _currentRequest.Header);
						if (_currentRequest.Method == HTTPMethods.Post)
						{
							string data;
							if (_currentRequest.Data != NO_DATA && _currentRequest.Data != null)
							{
								data = serialize(_currentRequest.Data).ToString();
							}
							else
							{
								data = "{}";
							}
							byte[] postData = Encoding.UTF8.GetBytes(data);
							_bestHttpRequest.RawData = postData;
							if (VerboseMode)
							{
								Debug.Log("[OnlineService] Payload: " + data);
							}
						}
						_bestHttpRequest.DisableRetry = false;
						_bestHttpRequest.IsKeepAlive = KeepConnectionAlive;
						_bestHttpRequest.Send();
						// Waits until BestHTTP finishes this request before the state switch below
						// reads its result.
						yield return _networkPrefab.StartCoroutine(_bestHttpRequest);
						if (VerboseMode)
						{
							Debug.Log("[OnlineService] Request complete: ");
							Debug.Log("  State = " + _bestHttpRequest.State);
							if (_bestHttpRequest.Response != null)
							{
								Debug.Log("  Data = " + _bestHttpRequest.Response.DataAsText);
								Debug.Log("  Code = " + _bestHttpRequest.Response.StatusCode);
							}
						}
						// Only these states are handled; any other state falls through with no
						// callback, and the request stays current.
						switch (_bestHttpRequest.State)
						{
						case HTTPRequestStates.Finished:
							HandleRequestResponse(_bestHttpRequest.Response);
							break;
						case HTTPRequestStates.Error:
							HandleException(InterpretBestHttpError(_bestHttpRequest.Exception));
							break;
						case HTTPRequestStates.ConnectionTimedOut:
						case HTTPRequestStates.TimedOut:
							HandleTimedoutRequest();
							break;
						case HTTPRequestStates.Aborted:
							HandleException(new WebException("Request Cancelled", WebExceptionStatus.RequestCanceled));
							break;
						}
					}
					// Dequeue only advances when the outcome cleared the current request; after a
					// retry or a lost connection the same request is handled again.
					_bestHttpRequest = null;
					Dequeue();
				}
				yield return new WaitForSeconds(0.01f);
			}
		}

		/// <summary>
		/// headers must not be null, because Count is read directly; values whose key contains
		/// "Authorization" are masked only in the log, and the identity encoding header is always
		/// added.
		/// </summary>
		private void BuildRequestHeaders(HTTPRequest request, Dictionary<string, string> headers)
		{
			if (headers.Count > 0)
			{
				if (VerboseMode)
				{
					Debug.Log("[OnlineService] Headers:");
				}
				foreach (KeyValuePair<string, string> header in headers)
				{
					if (VerboseMode)
					{
						bool isSecret = header.Key != null && header.Key.IndexOf("Authorization", StringComparison.OrdinalIgnoreCase) >= 0;
						Debug.Log("  " + header.Key + " = " + (isSecret ? "***" : header.Value));
					}
					request.AddHeader(header.Key, header.Value);
				}
			}
			request.AddHeader("Accept-Encoding", "identity");
		}

		protected virtual void HandleRequestResponse(HTTPResponse response)
		{
			if (response.IsSuccess)
			{
				if (GetBinaryResponse)
				{
					process(response.Data, _currentRequest);
				}
				else
				{
					process(response.DataAsText, _currentRequest);
				}
			}
			else if (response.StatusCode < 200 || 300 < response.StatusCode)
			{
				HandleException(new HttpException(response.Message, response.StatusCode));
			}
			else
			{
				HandleException(new Exception(response.DataAsText));
			}
		}

		/// <summary>
		/// Uses up the request's own retries first; once they are gone it marks the current
		/// instance inactive and, if another is still active, allows one retry there; otherwise the
		/// timeout is reported as a failure.
		/// </summary>
		private void HandleTimedoutRequest()
		{
			if (_currentRequest.RetryCount > 0)
			{
				Debug.LogWarning("TIMEOUT [on " + _currentURL + "]: Retrying... (" + _currentRequest.RetryCount + " left)");
				Retry();
			}
			else
			{
				if (_currentServiceInstance != null)
				{
					_currentServiceInstance.IsActive = false;
					if (ActiveServiceInstanceCount > 0)
					{
						Debug.LogWarning("TIMEOUT [on " + _currentURL + "]: Retrying once on another service instance...");
						_currentRequest.RetryCount = 1;
						Retry();
						return;
					}
				}
				HandleException(new WebException("Connection to server timed-out.", WebExceptionStatus.Timeout));
			}
		}

		private void Retry()
		{
			lock (_crcs)
			{
				if (_currentRequest == null)
				{
					return;
				}
				// One millisecond is 10000 ticks, so a RetryDelay of 3000 ms pushes RetryTicks
				// 30,000,000 ticks (3 s) ahead.
				_currentRequest.RetryTicks = DateTime.Now.Ticks + 10000 * _currentRequest.RetryDelay;
				_currentRequest.RetryCount--;
				// Rebuilds the queue so this request sits at its head, ahead of the requests that
				// were already waiting.
				OnlineRequest[] queued = _queuedRequests.ToArray();
				_queuedRequests.Clear();
				_queuedRequests.Enqueue(_currentRequest);
				foreach (OnlineRequest item in queued)
				{
					_queuedRequests.Enqueue(item);
				}
			}
		}

		/// <summary>
		/// A SocketException is passed through unchanged so HandleException can fail over; a null
		/// becomes an UnknownError WebException; anything else is wrapped so it ends as a
		/// CONNECTION_ISSUE error.
		/// </summary>
		private Exception InterpretBestHttpError(Exception bestHttpException)
		{
			if (bestHttpException == null)
			{
				return new WebException("Unknown request error.", WebExceptionStatus.UnknownError);
			}
			SocketException ex;
			if ((ex = (bestHttpException as SocketException)) != null)
			{
				return ex;
			}
			Debug.LogWarning("When trying to request '" + _currentURL + "', BestHTTP sent an exception that we do not handle yet:\n" + bestHttpException);
			return new UnknownBestHttpException("BestHTTP sent an exception and tryied to break our game :'(\n But we are smart and we rethrow it with a proper error code :)", bestHttpException);
		}

		/// <summary>
		/// Default hands the raw text or bytes to the callback as a success; overrides can parse
		/// the content first.
		/// </summary>
		protected virtual void process(object content, OnlineRequest request)
		{
			CompleteCurrentRequest(true, content);
		}

		/// <summary>
		/// Sets Success before the call so the callback can read it; exceptions thrown by the
		/// callback are logged and swallowed, and the finally block clears the current request so
		/// Dequeue can move on.
		/// </summary>
		protected void CompleteCurrentRequest(bool success, object content)
		{
			if (_currentCallback == null)
			{
				return;
			}
			if (_currentRequest != null)
			{
				_currentRequest.Success = success;
			}
			try
			{
				_currentCallback(_currentRequest, content);
			}
			catch (Exception ex)
			{
				Debug.LogError("Exception thrown by an online callback: " + ex.Message + " \n StackTrace: " + ex.StackTrace);
			}
			finally
			{
				_currentRequest = null;
				_currentCallback = null;
			}
		}
	}
}
