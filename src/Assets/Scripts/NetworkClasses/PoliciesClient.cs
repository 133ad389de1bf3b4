using System;
using System.Collections.Generic;
using BestHTTP;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
	public class PoliciesClient : OnlineService
	{
		public event EventHandler<NodeProfileEventArgs> RetrieveCompleted;

		public event EventHandler<NodeProfileEventArgs> AcceptCompleted;

		private const string VALLARA_APP_ID = "UBISERVICES_APP_ID";

		private string _country;

		private string _legalOptinsKey;

		private bool _accepted;

		private bool _acceptRequested;

		private bool _retrieving;

		public PoliciesClient(List<ServiceInstance> serviceInstances = null)
			: base(serviceInstances, null)
		{
			if (_serviceInstances == null)
			{
				_serviceInstances = ServerDirectory.CurrentFarm.GetServiceInstances("ubiservices");
			}
		}

		public bool IsAccepted
		{
			get { return _accepted; }
		}

		public void Retrieve(string country)
		{
			_country = country;
			_retrieving = true;
			OnlineRequest request = createNewRequest<NoRequestData>("v1/policies/" + country, HTTPMethods.Get, NO_DATA, RetrieveCompletedHandler);
			request.AddHeaderVariable("Vallara-AppId", VALLARA_APP_ID);
			request.AddHeaderVariable("Content-Type", "application/json");
			Request(request);
		}

		private void RetrieveCompletedHandler(OnlineRequest request, object data)
		{
			_retrieving = false;
			if (!request.Success)
			{
				Debug.LogWarning("Unable to retrieve the policies for '" + _country + "'.");
				invoke(this, RetrieveCompleted, new NodeProfileEventArgs(data));
				if (_acceptRequested)
				{
					Accept();
				}
				return;
			}
			try
			{
				Dictionary<string, fsData> dictionary = fsJsonParser.Parse(data as string).AsDictionary;
				fsData key;
				if (dictionary.TryGetValue("legalOptinsKey", out key) && key.IsString)
				{
					_legalOptinsKey = key.AsString;
				}
			}
			catch (Exception)
			{
				invoke(this, RetrieveCompleted, new NodeProfileEventArgs((int)NOSEC.BAD_DATA, "Couldn't parse the policies.", null));
				if (_acceptRequested)
				{
					Accept();
				}
				return;
			}
			invoke(this, RetrieveCompleted, new NodeProfileEventArgs(0, null, null));
			if (_acceptRequested)
			{
				Accept();
			}
		}

		public void Accept()
		{
			if (string.IsNullOrEmpty(_legalOptinsKey) && _retrieving)
			{
				_acceptRequested = true;
				return;
			}
			_acceptRequested = false;
			if (string.IsNullOrEmpty(_legalOptinsKey))
			{
				Debug.LogWarning("The policies must be retrieved before being accepted.");
				invoke(this, AcceptCompleted, new NodeProfileEventArgs((int)NOSEC.UNKNOWN, "No policies retrieved.", null));
				return;
			}
			OnlineRequest request = createNewRequest("v1/policies/" + _country + "/acceptance", HTTPMethods.Post, new PoliciesAcceptanceRequestData(_legalOptinsKey), AcceptCompletedHandler);
			request.AddHeaderVariable("Vallara-AppId", VALLARA_APP_ID);
			request.AddHeaderVariable("Content-Type", "application/json");
			Request(request);
		}

		private void AcceptCompletedHandler(OnlineRequest request, object data)
		{
			if (!request.Success)
			{
				Debug.LogWarning("Unable to accept the policies.");
				invoke(this, AcceptCompleted, new NodeProfileEventArgs(data));
				return;
			}
			_accepted = true;
			VallaraSession.GetInstanceBySource(VallaraSessionSource.MOBILEAUTH).LegalOptinsKey = _legalOptinsKey;
			invoke(this, AcceptCompleted, new NodeProfileEventArgs(0, null, null));
		}

		protected override object serialize<T>(T data)
		{
			fsData myData;
			fsSerializer fsSerializer = new fsSerializer();
			fsSerializer.SpecifyOutputType = false;
			fsSerializer.TrySerialize(data, out myData);
			return myData;
		}

		protected override void OnUnhandledException(Exception exception)
		{
			CompleteCurrentRequest(false, new NodeOnlineServiceError(NOSEC.UBISERVICES_GENERIC_FAILURE, exception.Message));
		}

		private void invoke(object target, EventHandler<NodeProfileEventArgs> handler, NodeProfileEventArgs args)
		{
			if (handler != null)
			{
				handler(target, args);
			}
		}

		private class PoliciesAcceptanceRequestData
		{
			public string legalOptinsKey;

			public PoliciesAcceptanceRequestData(string key)
			{
				legalOptinsKey = key;
			}
		}
	}
}
