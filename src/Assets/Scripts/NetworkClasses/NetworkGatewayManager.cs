/*
 * Static registry of network gateways keyed by an int id, where 0 means the process-wide default
 * and any other id gets a gateway of its own. CreateDefaultGateway replaces the default and
 * DestroyDefaultGateway drops it. Each of them also hooks or unhooks a DebugBenchInfosDisplayer if
 * one is found in the scene. Other gateways are created on first lookup and stay in a lock-guarded
 * dictionary until ReleaseNetworkGateway terminates them. SpawnGateway alone picks the concrete
 * type, here NodeNetworkGateway.
 */
using Assets.Scripts.DebugClasses;
using System.Collections.Generic;
using UnityEngine;
namespace Assets.Scripts.NetworkClasses
{
    public class NetworkGatewayManager
    {
        private static object _cs = new object();

        /// <summary>
        /// Not guarded by the lock. Default returns null before CreateDefaultGateway and after
        /// DestroyDefaultGateway.
        /// </summary>
        private static NetworkGateway _defaultGateway;

        private static Dictionary<int, NetworkGateway> _otherGateways;

        public static NetworkGateway Default
        {
            get
            {
                return _defaultGateway;
            }
        }

        private static NetworkGateway SpawnGateway()
        {
            return new NodeNetworkGateway();
        }
        
        public static void CreateDefaultGateway()
        {
            ResetDefault();
            DebugBenchInfosDisplayer displayer = Object.FindObjectOfType(typeof(DebugBenchInfosDisplayer)) as DebugBenchInfosDisplayer;
            if (displayer != null)
                displayer.SetupNetworkGateway(Default);
        }

        public static void DestroyDefaultGateway()
        {
            _defaultGateway = null;
            DebugBenchInfosDisplayer displayer = Object.FindObjectOfType(typeof(DebugBenchInfosDisplayer)) as DebugBenchInfosDisplayer;
            if (displayer != null)
                displayer.TearDownNetworkGateway();
        }

        public static void ResetDefault()
        {
            _defaultGateway = SpawnGateway();
        }

        public static NetworkGateway GetByGIuid(int giuid)
        {
            NetworkGateway gateway;

            lock (_cs)
            {
                if (_otherGateways == null)
                {
                    _otherGateways = new Dictionary<int, NetworkGateway>();
                }

                // Id 0 never enters the dictionary, so this returns whatever Default holds,
                // including null.
                if (giuid == 0)
                {
                    gateway = Default;
                }
                else if (!_otherGateways.TryGetValue(giuid, out gateway))
                {
                    gateway = SpawnGateway();
                    // The id is set before Init so that initialization can use it.
                    gateway.SetGIuid(giuid);
                    gateway.Init();
                    _otherGateways.Add(giuid, gateway);
                }
            }

            return gateway;
        }

        public static void ReleaseNetworkGateway(int id)
        {
            lock (_cs)
            {

            if (_otherGateways == null)
            {
                return;
            }

            NetworkGateway gateway;
            // An unknown id leaves gateway null and the call does nothing.
            _otherGateways.TryGetValue(id, out gateway);

            if (gateway != null)
            {
                gateway.Terminate();
                _otherGateways.Remove(id);
                Logger.Log("Disposed the NetworkGateway. {sessionId: " + id + "}");
            }

            }
        }
    }
}
