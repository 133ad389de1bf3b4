using System;
using System.Timers;
using BestHTTP;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
	class ConnectionOnlineService : NodeOnlineService
	{
		public ConnectionOnlineService() : base(null, null) {}
		
		protected override void OnUnhandledException(System.Exception exception)
		{
			NodeOnlineServiceError error = new NodeOnlineServiceError(NOSEC.REQUEST_EXCEPTION, exception.Message);
			CompleteCurrentRequest(false, error);
		}
	}
	
	public class ConnectionLostException : Exception
	{
		public ConnectionLostException(string msg) : base(msg) {}
	}

	/// <summary>
	/// Manages the connection status. Use it's static methods to check its current status.
	/// </summary>
	public class Connection
	{

		static ConnectionOnlineService	_service;
		static Timer					_timer;
		static bool						_isCheckingConnection;

		static bool						_isUp = true;

		static object					_tcs = new object();
		static object					_scs = new object();

		public static event EventHandler<EventArgs>	Up;
		public static event EventHandler<EventArgs>	Down;

		/// <summary>
		/// Gets a value indicating whether the connection is up.
		/// </summary>
		/// <value><c>true</c> if is up; otherwise, <c>false</c>.</value>
		public static bool	IsUp
		{
			get { return _isUp; }
		}

		/// <summary>
		/// Gets a value indicating whether this <see cref="Connection"/> is down.
		/// </summary>
		/// <value><c>true</c> if is down; otherwise, <c>false</c>.</value>
		public static bool	IsDown
		{
			get { return !_isUp; }
		}

		/// <summary>
		/// Abort the checking process if it was started and is still active
		/// </summary>
		public static void Abort()
		{
			lock(_tcs) {
				if(_timer != null)
				{
					_timer.Elapsed -= tickHandler;
					TimerFactory.Release(ref _timer);
					_isCheckingConnection = false;
				}
			}
		}

		/// <summary>
		/// Check the connection status.
		/// </summary>
		public static void Check()
		{
			lock(_scs) {
				if(_isCheckingConnection)
					return;
				
				lock(_tcs) {
					_isCheckingConnection = true;
					
					_timer = TimerFactory.Spawn(1000);
					_timer.Elapsed += tickHandler;
					_timer.Start();
				}
			}
		}

		/// <summary>
		/// Determines whether the exception passed as a parameter must trigger a connection status check.
		/// </summary>
		/// <returns><c>true</c> if this the exception passed as parameter must trigger a connection status check; otherwise, <c>false</c>.</returns>
		/// <param name="exception">Exception.</param>
		public static bool MustCheckConnectionStatus(Exception exception)
		{
			bool mustCheck = false;

			System.Net.WebException   webEx  = exception as System.Net.WebException;
			System.Net.Sockets.SocketException socketEx = exception as System.Net.Sockets.SocketException;

			if (webEx != null)
			{
				if(webEx.Status == System.Net.WebExceptionStatus.ConnectFailure)
				{
					mustCheck = true;
				}
			}
			else if (socketEx != null)
			{
				mustCheck = HandleSocketException(socketEx);
			}

			if(mustCheck == true) Check();
			return mustCheck;
		}

		static bool HandleSocketException(SocketException e)
		{
			switch(e.SocketErrorCode)
			{
				//connection refused. it's a must check.
				case SocketError.ConnectionRefused:
					return true;
				//host not found
				case SocketError.HostNotFound:
					return true;
				//host is unreachable
				case SocketError.HostUnreachable:
					return true;
				//network is unreachable
				case SocketError.NetworkUnreachable:
					return true;
				default:
					Debug.LogWarning("Received a socket exception that we do not handle yet: " + e.SocketErrorCode);
					break;
			}

			return false;
		}

		/// <summary>
		/// Raised on each tick of the check timer.
		/// </summary>
		/// <param name="source">Source.</param>
		/// <param name="e">The e arg.</param>
		static void tickHandler(object source, ElapsedEventArgs e)
		{
			lock(_scs) {
				if(_service == null)
				{
					_service = new ConnectionOnlineService();
					_service.SuspendIfOffline = false;
					_service.HandleConnectionExceptions = false;
					_service.LogUnhandledExceptions = false;
				}
				int timeout = (IsDown ? 1000 : 5000);
				_service.Request("infos/v1/check", HTTPMethods.Get, new NoRequestData(), checkCompleteHandler, timeout, 0);
			}
		}
		
		/// <summary>
		/// Raised once the server proxy has complete the conection check request.
		/// </summary>
		/// <param name="request">The completed request.</param>
		/// <param name="data">Object containing the response data.</param>
		static void checkCompleteHandler(OnlineRequest request, object data)
		{
			bool wasUp = _isUp;
			if(request.Success)
			{
				Abort();
				_isUp = true;

				if(!wasUp)
				{
					Debug.Log("Connection is up!");
					if(Up != null)
					{
						Up(null, new EventArgs());
					}
				}
			}
			else
			{
				_isUp = false;

				if(wasUp)
				{
					Debug.Log("Connection is down!");
					if(Down != null)
					{
						Down(null, new EventArgs());
					}
				}
			}

			lock(_scs) {
				_service = null;
			}
		}

	}

}
