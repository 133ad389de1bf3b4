/*
 * Starts the network layer when the component starts. It applies config overrides, asks BuildInfo
 * for metadata and, on success, saves the current server farm to disk and brings up online
 * services, the profile session, tracking counters, the ticket refresher and auto login.
 * ConfigOverride runs before RequestMetadata so that version, environment, region and service
 * address overrides are set before the request goes out. Failed statuses are recorded and
 * announced through StatusUpdated only when they change, while success always runs Complete, which
 * raises StatusUpdated at its end. Listeners read Status to learn which outcome they were told
 * about.
 */
using System;
using System.IO;
using Assets.Scripts.NetworkClasses;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	public class NetworkInitializer : MonoBehaviour
	{
		private Config _c;

		private MetadataRequestStatus _metadataRequestStatus;

		public event EventHandler<EventArgs> StatusUpdated;

		public MetadataRequestStatus Status
		{
			get
			{
				return _metadataRequestStatus;
			}
		}

		public void Start()
		{
			ConfigOverride();
			// The handler is attached before the request so it is in place whenever the result
			// arrives.
			BuildInfo.MetadataRequestCompleted += metadataRequestCompletedHandler;
			BuildInfo.RequestMetadata();
		}

		private void StoreFarmData()
		{
			ServerFarm currentFarm = ServerDirectory.CurrentFarm;
			fsData myData;
			fsSerializer fsSerializer = new fsSerializer();
			fsSerializer.TrySerialize(currentFarm, out myData);
			string path = "farm.json";
			// Written to persistentDataPath/farm.json, replacing any earlier file.
			path = Application.persistentDataPath + "/" + path;
			File.WriteAllText(path, myData.ToString());
		}

		private void ConfigOverride()
		{
			_c = new Config();
			_c.ParseEnvironmentVariables();
			_c.ReadFromFile();
			_c.PrintData();
			Config.setCurrent(_c);
			OnlineService.DEFAULT_VERBOSE_MODE = _c.logWebRequests;
			NodeNetworkGateway.ConsoleLogLevel = _c.networkConsoleLogLevel;
			// An explicit versionOverride wins. This LT check reads ENVIRONMENT before
			// serverEnvironment is applied further down, so it sees the build's own value.
			if (_c.versionOverride != null)
			{
				BuildInfo.VERSION = _c.versionOverride;
			}
			else if (BuildInfo.ENVIRONMENT == "LT")
			{
				BuildInfo.VERSION = "RCG_LT";
			}
			// Each non-null address replaces the endpoint of that named service in the server
			// directory.
			if (_c.sdAddress != null)
			{
				ServerDirectory.AddServiceOverride("server-directory", _c.sdAddress);
			}
			if (_c.feAddress != null)
			{
				ServerDirectory.AddServiceOverride("front-end", _c.feAddress);
			}
			if (_c.usAddress != null)
			{
				ServerDirectory.AddServiceOverride("ubiservices", _c.usAddress);
			}
			if (_c.cdnAddress != null)
			{
				ServerDirectory.AddServiceOverride("public-storage", _c.cdnAddress);
			}
			if (_c.osAddress != null)
			{
				ServerDirectory.AddServiceOverride("internal-storage", _c.osAddress);
			}
			if (_c.serverEnvironment != null)
			{
				BuildInfo.ENVIRONMENT = _c.serverEnvironment;
			}
			// Region falls back to EMEA when the config gives none.
			if (_c.serverRegion != null)
			{
				BuildInfo.SetRegion(_c.serverRegion);
			}
			else
			{
				BuildInfo.SetRegion("EMEA");
			}
		}

		private void metadataRequestCompletedHandler(MetadataRequestStatus status)
		{
			// A failure with the same status as the last one raises no event, so FAIL followed by
			// FAIL notifies listeners once.
			if (status != MetadataRequestStatus.SUCCESS)
			{
				if (status != _metadataRequestStatus)
				{
					_metadataRequestStatus = status;
					if (this.StatusUpdated != null)
					{
						this.StatusUpdated(this, new EventArgs());
					}
				}
				return;
			}
			_metadataRequestStatus = status;
			Complete();
		}

		private void Complete()
		{
			// These steps run in this order after a successful metadata request, and StatusUpdated
			// fires only after all of them return.
			StoreFarmData();
			OnlineServiceLocator.CreateDefaultServices();
			Menu.InitializeProfileSession();
			TrackingCounters.Instance.InitializeTrackingCounters();
			UbiservicesTicketRefresher.Enable();
			AutoLogin.Init();
			if (this.StatusUpdated != null)
			{
				this.StatusUpdated(this, new EventArgs());
			}
		}
	}
}
