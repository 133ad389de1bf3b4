/*
 * A static registry of online services. String-named services live in a dictionary, and unnamed
 * NodeOnlineService instances live in a list. CreateDefaultServices fills the named set once;
 * Release disposes everything and clears the once-only flag. The component survives scene loads
 * and calls Release when the application quits.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using BestHTTP;

namespace Assets.Scripts.NetworkClasses
{
	
	public class OnlineServiceLocator : MonoBehaviour
	{
		private static Dictionary<string, OnlineService> _namedServices = new Dictionary<string, OnlineService>();

		private static List<NodeOnlineService> _anonymousServices = new List<NodeOnlineService>();

		/// <summary>
		/// Release resets this flag so the defaults can be created again.
		/// </summary>
		private static bool _initialized = false;

		private void Awake()
		{
			// Keeping the object across scenes lets OnApplicationQuit reach Release.
			UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
			// These are global BestHTTP settings: connections are not kept alive by default, and
			// there are at most ten per server.
			HTTPManager.KeepAliveDefaultValue = false;
			HTTPManager.MaxConnectionPerServer = 10;
		}

		public static void CreateDefaultServices()
		{
			if (!_initialized)
			{
				_initialized = true;
				lock (_namedServices)
				{
					// Dictionary.Add throws if one of these keys was already registered through
					// CreateOnlineService.
					_namedServices.Add(OnlineServiceKey.CDN, new CDNOnlineService("public-storage"));
					_namedServices.Add(OnlineServiceKey.BM, new BetaManagerRestClient());
					_namedServices.Add(OnlineServiceKey.VALLARA, new UbiservicesRestClient());
					_namedServices.Add(OnlineServiceKey.DS, new DynamicStore(900));
					_namedServices.Add(OnlineServiceKey.PC, new PoliciesClient());
					_namedServices.Add(OnlineServiceKey.SEASON, new SeasonService());
					_namedServices.Add(OnlineServiceKey.GAMECFG, new GameConfigService());
				}
			}
		}

		public static void CreateOnlineService(string name, OnlineService service)
		{
			lock (_namedServices)
			{
				// The check and the insert share the lock, so a duplicate name throws instead of
				// overwriting an existing service.
				if (_namedServices.ContainsKey(name))
				{
					throw new Exception("Service name must be unique, consider using GetOnlineService or specify a unique name.");
				}
				_namedServices.Add(name, service);
			}
		}

		/// <summary>
		/// Every call builds and tracks a new instance, so Release can dispose any that
		/// DeleteOnlineService never removed.
		/// </summary>
		public static NodeOnlineService CreateOnlineService(List<ServiceInstance> serviceInstances = null, NetworkPrefab networkPrefab = null)
		{
			NodeOnlineService nodeOnlineService;
			lock (_anonymousServices)
			{
				nodeOnlineService = new NodeOnlineService(serviceInstances, networkPrefab);
				_anonymousServices.Add(nodeOnlineService);
			}
			return nodeOnlineService;
		}

		public static void DeleteOnlineService(NodeOnlineService service)
		{
			// A null argument does nothing; otherwise the service is disposed before it leaves the
			// tracking list.
			if (service != null)
			{
				service.Dispose();
				_anonymousServices.Remove(service);
			}
		}

		public static OnlineService GetOnlineService(string name)
		{
			// An unknown name returns null rather than throwing.
			if (_namedServices.ContainsKey(name))
			{
				return _namedServices[name];
			}
			return null;
		}

		private void OnApplicationQuit()
		{
			Release();
		}

		public static void Release()
		{
			// Named services are disposed first, then anonymous ones, and each collection is
			// cleared after its loop.
			foreach (KeyValuePair<string, OnlineService> namedService in _namedServices)
			{
				namedService.Value.Dispose();
			}
			_namedServices.Clear();
			foreach (NodeOnlineService anonymousService in _anonymousServices)
			{
				anonymousService.Dispose();
			}
			_anonymousServices.Clear();
			_initialized = false;
		}
	}
}
