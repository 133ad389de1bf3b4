/*
 * Client for a remote profile-and-session REST service: it signs in with mail and password,
 * refreshes and ends the session ticket, posts tracking events, links a profile and polls the
 * application configuration every five minutes. Each call builds an OnlineRequest through the base
 * OnlineService, adds headers and completes through a private handler that raises the matching
 * event. Login and refresh share FinalizeLogin, which writes the reply into the RESTFUL
 * VallaraSession and makes it the main instance. Later calls read their ticket and session id from
 * that session, so a login must have succeeded first.
 */
using System;
using System.Collections.Generic;
using System.Timers;
using BestHTTP;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
	public class UbiservicesRestClient : OnlineService
	{
		public event EventHandler<NodeProfileEventArgs> LoginCompleted;

		public event EventHandler<NodeProfileEventArgs> LogoutCompleted;

		public event EventHandler<NodeProfileEventArgs> RefreshTicketCompleted;

		public event EventHandler<NodeProfileEventArgs> EventsSent;

		/// <summary>
		/// With no instance list given, the instances registered under "ubiservices" in the current
		/// farm are used. The app id is set before RetrieveConfiguration because its URL and header
		/// use it; the first fetch runs right away and the timer repeats it every 300000 ms.
		/// </summary>
		public UbiservicesRestClient(List<ServiceInstance> serviceInstances = null)
			: base(serviceInstances, null)
		{
			if (_serviceInstances == null)
			{
				_serviceInstances = ServerDirectory.CurrentFarm.GetServiceInstances("ubiservices");
			}
			_vallaraAppId = "UBISERVICES_APP_ID";
			_vallaraSpaceId = "UBISERVICES_SPACE_ID";
			Config config = Config.getCurrent();
			if (config != null && config.forceBetaManager)
			{
				_betaManager = (BetaManagerRestClient)OnlineServiceLocator.GetOnlineService(OnlineServiceKey.BM);
			}
			RetrieveConfiguration();
			_timer = TimerFactory.Spawn(300000.0);
			_timer.Elapsed += tickHandler;
			_timer.Start();
		}

		/// <summary>
		/// Shared request body sent with every login; the credentials travel only in the Basic
		/// Authorization header.
		/// </summary>
		private static DefaultLoginParams LOGIN_DATA = new DefaultLoginParams();

		public void Login(string mail, string password)
		{
			// Kept so they can be persisted once the login succeeds; a failed login leaves them
			// unsaved.
			_savedCredentials = new LoginInfos
			{
				UseAnonymous = false,
				MailAddress = mail,
				Password = password
			};
			OnlineRequest onlineRequest = createNewRequest("v2/profiles/sessions", HTTPMethods.Post, LOGIN_DATA, LoginCompletedHandler, 3000, 3);
			// HTTP Basic scheme: base64 of "mail:password".
			string credentials = Security.Base64Encode(mail + ":" + password);
			string authorization = "Basic " + credentials;
			onlineRequest.AddHeaderVariable("Vallara-AppId", _vallaraAppId);
			onlineRequest.AddHeaderVariable("Authorization", authorization);
			onlineRequest.AddHeaderVariable("Content-Type", "application/json");
			Request(onlineRequest);
		}

		private void LoginCompletedHandler(OnlineRequest request, object data)
		{
			EventHandler<NodeProfileEventArgs> loginCompleted = LoginCompleted;
			// On failure the raw reply data goes to subscribers unparsed.
			if (!request.Success)
			{
				invoke(this, loginCompleted, new NodeProfileEventArgs(data));
				return;
			}
			// Credentials are saved only after FinalizeLogin, so a reply it cannot parse stops
			// them from being stored.
			FinalizeLogin(data, loginCompleted);
			AutoLogin.SaveCredentials(_savedCredentials);
		}

		/// <summary>
		/// Parses the session reply. userId, nameOnPlatform, ticket, serverTime, expiration,
		/// sessionId and profileId are read without checks, so each must be present; token is
		/// optional and checked. Used for both login and refresh, told apart by the handler passed
		/// in.
		/// </summary>
		private void FinalizeLogin(object data, EventHandler<NodeProfileEventArgs> handler)
		{
			Dictionary<string, fsData> dictionary = fsJsonParser.Parse(data as string).AsDictionary;
			dictionary.TryGetValue("userId", out var value);
			dictionary.TryGetValue("nameOnPlatform", out var value2);
			dictionary.TryGetValue("token", out var value3);
			dictionary.TryGetValue("ticket", out var value4);
			dictionary.TryGetValue("serverTime", out var value5);
			dictionary.TryGetValue("expiration", out var value6);
			dictionary.TryGetValue("sessionId", out var value7);
			dictionary.TryGetValue("profileId", out var value8);
			_loginInfos = new UbiserviceLoginInfos();
			_loginInfos.UplayId = value.AsString;
			_loginInfos.UplayUsername = value2.AsString;
			_loginInfos.VallaraTicket = value4.AsString;
			VallaraSession instanceBySource = VallaraSession.GetInstanceBySource(VallaraSessionSource.RESTFUL);
			instanceBySource.VallaraTicket = value4.AsString;
			DateTime dateTime = DateTime.Parse(value5.AsString);
			DateTime dateTime2 = DateTime.Parse(value6.AsString);
			// Lifetime comes from two server times and is then added to the local clock, so clock
			// skew does not matter: serverTime 10:00 and expiration 12:00 give 2 h, and Expiration
			// becomes local now plus 2 h.
			instanceBySource.LifeTime = dateTime2 - dateTime;
			instanceBySource.Expiration = DateTime.Now.Add(instanceBySource.LifeTime);
			instanceBySource.SessionId = value7.AsString;
			instanceBySource.ProfileId = value8.AsString;
			instanceBySource.UserId = value.AsString;
			VallaraSession.MainInstance = instanceBySource;
			if (value3 != null && value3.IsString)
			{
				TrackingManager.ExternalToken = value3.AsString;
			}
			// The beta check runs only on the login path; a refresh reports at once.
			if (_betaManager != null && handler == LoginCompleted)
			{
				_betaManager.CheckCompleted += BetaManagerCheckCompletedHandler;
				_betaManager.Check(_vallaraAppId, instanceBySource.SessionId, instanceBySource.VallaraTicket, instanceBySource.UserId);
			}
			else
			{
				invoke(this, handler, _loginInfos);
			}
		}

		private void BetaManagerCheckCompletedHandler(object sender, NodeProfileEventArgs e)
		{
			// Unsubscribing first makes each subscription serve one check, so repeated logins do
			// not stack handlers.
			_betaManager.CheckCompleted -= BetaManagerCheckCompletedHandler;
			if (e.success)
			{
				invoke(this, LoginCompleted, _loginInfos);
			}
			else
			{
				// On a failed check, the check's own result is passed on as the login result.
				invoke(this, LoginCompleted, e);
			}
		}

		public void RetrieveConfiguration()
		{
			OnlineRequest onlineRequest = createNewRequest<NoRequestData>("v1/applications/" + _vallaraAppId + "/configuration", HTTPMethods.Get, NO_DATA, RetrieveConfigurationRequestCompleteHandler);
			onlineRequest.AddHeaderVariable("Vallara-AppId", _vallaraAppId);
			onlineRequest.AddHeaderVariable("Content-Type", "application/json");
			Request(onlineRequest);
		}

		private void tickHandler(object source, ElapsedEventArgs e)
		{
			RetrieveConfiguration();
		}

		/// <summary>
		/// Setting the interval happens whenever the request succeeded, even if parsing failed, so
		/// polling keeps its five-minute period.
		/// </summary>
		private void RetrieveConfigurationRequestCompleteHandler(OnlineRequest request, object data)
		{
			if (!request.Success)
			{
				Debug.LogWarning("An error happened when trying to retrieve the application configuration.");
				return;
			}
			try
			{
				fsSerializer fsSerializer = new fsSerializer();
				fsData data2 = fsJsonParser.Parse(data.ToString());
				ConfigurationHolder convertedObj = new ConfigurationHolder();
				// A configuration without custom or featuresSwitches makes CheckConfiguration
				// throw; the catch below logs it and leaves enableEvents unchanged.
				fsSerializer.TryDeserialize<ConfigurationHolder>(data2, ref convertedObj);
				CheckConfiguration(convertedObj);
			}
			catch
			{
				Debug.LogWarning("Could not unserialize this application configuration: " + data);
			}
			if (_timer != null)
			{
				_timer.Interval = 300000.0;
			}
		}

		/// <summary>
		/// Only the "Event_REST" switch is recognised and other names are ignored; if it appears
		/// twice, the last entry wins.
		/// </summary>
		private void CheckConfiguration(ConfigurationHolder holder)
		{
			List<ConfigurationHolder.Configuration.CustomConfiguration.FeatureSwitch> featuresSwitches = holder.configuration.custom.featuresSwitches;
			foreach (ConfigurationHolder.Configuration.CustomConfiguration.FeatureSwitch item in featuresSwitches)
			{
				switch (item.name)
				{
				case "Event_REST":
					enableEvents = item.value;
					break;
				}
			}
		}

		/// <summary>
		/// PUT on the sessions path with the current ticket; the reply has the login shape and goes
		/// through FinalizeLogin again, replacing session data and _loginInfos.
		/// </summary>
		public void RefreshTicket()
		{
			OnlineRequest onlineRequest = createNewRequest("v2/profiles/sessions", HTTPMethods.Put, NO_DATA, RefreshTicketCompletedHandler);
			string authorization = "vallara_v1 t=" + VallaraSession.MainInstance.VallaraTicket;
			onlineRequest.AddHeaderVariable("Vallara-AppId", _vallaraAppId);
			onlineRequest.AddHeaderVariable("Authorization", authorization);
			onlineRequest.AddHeaderVariable("Content-Type", "application/json");
			Request(onlineRequest);
		}

		private void RefreshTicketCompletedHandler(OnlineRequest request, object data)
		{
			EventHandler<NodeProfileEventArgs> refreshTicketCompleted = RefreshTicketCompleted;
			if (!request.Success)
			{
				Debug.LogError("An error happened when refreshing the ubiticket.");
				invoke(this, refreshTicketCompleted, new NodeProfileEventArgs(NOSEC.US_REFRESH_FAILED));
			}
			else
			{
				FinalizeLogin(data, refreshTicketCompleted);
			}
		}

		public void Logout()
		{
			OnlineRequest onlineRequest = createNewRequest<NoRequestData>("v2/profiles/sessions", HTTPMethods.Delete, NO_DATA, LogoutRequestCompleteHandler);
			string authorization = "vallara_v1 t=" + VallaraSession.MainInstance.VallaraTicket;
			onlineRequest.AddHeaderVariable("Vallara-AppId", _vallaraAppId);
			onlineRequest.AddHeaderVariable("Vallara-SessionId", VallaraSession.MainInstance.SessionId);
			onlineRequest.AddHeaderVariable("Authorization", authorization);
			onlineRequest.AddHeaderVariable("Content-Type", "application/json");
			Request(onlineRequest);
		}

		private void LogoutRequestCompleteHandler(OnlineRequest request, object data)
		{
			// The local session is reset before the result is checked, so it is cleared even when
			// the server call fails.
			VallaraSession.MainInstance.Reset();
			if (request.Success)
			{
				invoke(this, LogoutCompleted, new NodeProfileEventArgs(0, null, null));
				return;
			}
			Debug.LogError("Unable to logout from ubiservices.");
			invoke(this, LogoutCompleted, new NodeProfileEventArgs(NOSEC.US_LOGOUT_FAILURE));
		}

		public void SendEvents(List<TrackingEvent> events, string gameSessionId, string playerSessionId)
		{
			// Calls are dropped without notice until a configuration fetch turns the switch on.
			if (enableEvents)
			{
				// Mobile builds read the MOBILEAUTH session, other builds the RESTFUL one that
				// login fills.
				VallaraSession vallaraSession = ((!Globals.IsRunningOnMobile()) ? VallaraSession.GetInstanceBySource(VallaraSessionSource.RESTFUL) : VallaraSession.GetInstanceBySource(VallaraSessionSource.MOBILEAUTH));
				EventsRequestData.Info info = new EventsRequestData.Info(vallaraSession.ProfileId, gameSessionId, playerSessionId, _vallaraSpaceId);
				EventsRequestData data = new EventsRequestData(info, events);
				OnlineRequest onlineRequest = createNewRequest("v2/profiles/" + vallaraSession.ProfileId + "/events", HTTPMethods.Post, data, SendEventsCompletedHandler, 10000, 3, 5000);
				string authorization = "vallara_v1 t=" + vallaraSession.VallaraTicket;
				onlineRequest.AddHeaderVariable("Vallara-AppId", _vallaraAppId);
				onlineRequest.AddHeaderVariable("Authorization", authorization);
				onlineRequest.AddHeaderVariable("Vallara-SessionId", vallaraSession.SessionId);
				onlineRequest.AddHeaderVariable("Content-Type", "application/json");
				Request(onlineRequest);
			}
		}

		private void SendEventsCompletedHandler(OnlineRequest request, object data)
		{
			if (!request.Success)
			{
				Debug.LogError("Unable to send events to Ubiservices.");
				invoke(this, EventsSent, new NodeProfileEventArgs(NOSEC.US_EVENTS_FAILURE));
			}
			else
			{
				invoke(this, EventsSent, new NodeProfileEventArgs(0, null, null));
			}
		}

		/// <summary>
		/// The caller's callback is the completion handler, so no event of this class is raised.
		/// The access token goes in the Authorization header under the fb scheme, while the session
		/// ticket goes in the body.
		/// </summary>
		public void LinkProfileWithFacebook(string fbAccessToken, OnlineCallback callback)
		{
			VallaraSession vallaraSession = ((!Globals.IsRunningOnMobile()) ? VallaraSession.GetInstanceBySource(VallaraSessionSource.RESTFUL) : VallaraSession.GetInstanceBySource(VallaraSessionSource.MOBILEAUTH));
			LinkProfileRequestData data = new LinkProfileRequestData(vallaraSession.VallaraTicket);
			OnlineRequest onlineRequest = createNewRequest("v2/users/" + vallaraSession.UserId + "/profiles", HTTPMethods.Post, data, callback, 10000, 3, 5000);
			string authorization = "fb t=" + fbAccessToken;
			onlineRequest.AddHeaderVariable("Vallara-AppId", _vallaraAppId);
			onlineRequest.AddHeaderVariable("Authorization", authorization);
			onlineRequest.AddHeaderVariable("Vallara-SessionId", vallaraSession.SessionId);
			onlineRequest.AddHeaderVariable("Content-Type", "application/json");
			onlineRequest.AddHeaderVariable("Vallara-RequestedPlatformType", "uplay");
			Request(onlineRequest);
		}

		/// <summary>
		/// Checks for null so that raising an event with no subscribers does nothing.
		/// </summary>
		private void invoke(object target, EventHandler<NodeProfileEventArgs> handler, NodeProfileEventArgs args)
		{
			if (handler != null)
			{
				handler(target, args);
			}
		}

		protected override object serialize<T>(T data)
		{
			fsData myData;
			fsSerializer fsSerializer = new fsSerializer();
			// Keeps FullSerializer type annotations out of the JSON so the server receives plain
			// objects.
			fsSerializer.SpecifyOutputType = false;
			fsSerializer.TrySerialize(data, out myData);
			return myData;
		}

		/// <summary>
		/// Marks the current request failed and completes it with the generic failure code, using
		/// the server's error message when one can be read and the exception text otherwise.
		/// </summary>
		protected override void OnUnhandledException(Exception exception)
		{
			_currentRequest.Success = false;
			string message = InterpretUbiservicesResponse(exception);
			if (string.IsNullOrEmpty(message))
			{
				message = exception.Message;
			}
			CompleteCurrentRequest(false, new NodeOnlineServiceError(NOSEC.UBISERVICES_GENERIC_FAILURE, message));
		}

		private string InterpretUbiservicesResponse(Exception exception)
		{
			if (exception is HttpException && _bestHttpRequest.Response != null)
			{
				string dataAsText = _bestHttpRequest.Response.DataAsText;
				UbiserviceErrorResult res = null;
				fsData data;
				// The body is parsed first so a non-JSON error page yields null instead of
				// reaching Decode.
				if (fsJsonParser.Parse(dataAsText, out data).Failed)
				{
					return null;
				}
				JsonUtils.Decode<UbiserviceErrorResult>(dataAsText, ref res);
				return (res != null) ? res.message : null;
			}
			return null;
		}

		/// <summary>
		/// Successful content is passed on unchanged; each completion handler parses it itself.
		/// </summary>
		protected override void process(object content, OnlineRequest request)
		{
			CompleteCurrentRequest(true, content);
		}

		/// <summary>
		/// Mirrors the JSON path configuration.custom.featuresSwitches; field names must match the
		/// JSON keys for deserialization to fill them.
		/// </summary>
		private class ConfigurationHolder
		{
			public class Configuration
			{
				public class CustomConfiguration
				{
					public class FeatureSwitch
					{
						public string name = string.Empty;

						public bool value;
					}

					public List<FeatureSwitch> featuresSwitches;
				}

				public CustomConfiguration custom;
			}

			public Configuration configuration;
		}

		/// <summary>
		/// 300000 ms is five minutes, the same value used by the constructor and the configuration
		/// handler.
		/// </summary>
		private const int CONFIGURATION_INTERVAL = 300000;

		private const string FS_EVENT_REST = "Event_REST";

		private string _vallaraAppId;

		private string _vallaraSpaceId;

		private LoginInfos _savedCredentials;

		/// <summary>
		/// Rebuilt by every FinalizeLogin and read again by the beta-check handler once the check
		/// finishes.
		/// </summary>
		private UbiserviceLoginInfos _loginInfos;

		/// <summary>
		/// Set only when the config forces it; while null, logins skip the beta check.
		/// </summary>
		private BetaManagerRestClient _betaManager;

		/// <summary>
		/// False until a fetched configuration enables "Event_REST".
		/// </summary>
		private bool enableEvents;

		private Timer _timer;
	}
}
