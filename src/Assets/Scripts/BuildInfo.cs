/*
 * Stores the build's version, environment and region, and fetches server metadata once per request
 * cycle. SetRegion picks the region, then RequestMetadata posts the version and region to the
 * "infos/v1/metadata" endpoint through a service built from the current farm's "server-directory"
 * instances. metadataRequestCompleteHandler turns the response into a MetadataRequestStatus, loads
 * the server directory on success and calls Complete. Complete disposes the service, sets the
 * loaded flag and notifies MetadataRequestCompleted. The static _service field doubles as the
 * in-flight marker, and a successful response overwrites ENVIRONMENT, which changes isDebug.
 */
using System;
using Assets.Scripts.NetworkClasses;
using FullSerializer;
using System.Collections.Generic;

namespace Assets.Scripts
{
	public class BuildInfo
    {
        #region Constants

        public const string DEFAULT_REGION = "EMEA";

        #endregion

        #region Properties

        public static string VERSION = "RCG_5.2.3f1.26458_Subs_20160518";
        public static string ENVIRONMENT = "DEV2";
        public static string REGION = "EMEA";

        public static string NETWORK_ENGINE
        {
            get { return BuildNetworkEngine.NODE; }
        }

        public static bool isMetadataLoaded
        {
            get { return _isMetadataLoaded; }
        }

        public static bool isDebug
        {
            get {
                // The comparison is case-sensitive, but the handler upper-cases server values, so
                // "prod" becomes "PROD" and gives false. Any unlisted value, including the initial
                // one, gives true.
                return ENVIRONMENT != "CERT" && ENVIRONMENT != "BETA" && ENVIRONMENT != "PROD";
            }
        }

        #endregion

        #region Methods

        public static void SetRegion(string region)
        {
            if(string.IsNullOrEmpty(region))
            {
                _currentRegion = DEFAULT_REGION;
                UnityEngine.Debug.Log("WARNING: The selected region is null or empty, reverting to the default '" + _currentRegion + "' region.");
            }
            else
            {
                // Upper-casing makes "emea" and "EMEA" the same for validation and for the request
                // body. Only this branch copies the choice into the public REGION.
                _currentRegion = region.ToUpper();
                REGION = _currentRegion;
            }

            // The check runs on both branches but only logs; an unknown region is still kept and
            // sent.
            if(!ServerRegion.isValid(_currentRegion))
            {
                UnityEngine.Debug.Log("WARNING: The selected region is unknown. Server farm will probably revert to the default one.");
            }
        }

        public static void RequestMetadata()
        {
            // A non-null _service means a request is still in flight, so repeated calls send
            // nothing until Complete disposes it.
            if(_service != null)
            {
                return;
            }

            // This covers RequestMetadata being called before SetRegion has ever run.
            if(string.IsNullOrEmpty(_currentRegion))
            {
                _currentRegion = DEFAULT_REGION;
                UnityEngine.Debug.Log("WARNING: The current region is null or empty, selecting the default '" + _currentRegion + "' region.");
            }

            // ServerDirectory.CurrentFarm must already be able to supply "server-directory"
            // instances before the first metadata load.
            _service = OnlineServiceLocator.CreateOnlineService(ServerDirectory.CurrentFarm.GetServiceInstances("server-directory"), (NetworkPrefab)null);

            OnlineRequest request =_service.createNewRequest("infos/v1/metadata"
                                             , BestHTTP.HTTPMethods.Post
                                             , new MetadataRequestData(VERSION, _currentRegion)
                                             , metadataRequestCompleteHandler
                                             , 3000
                                             , 3
                                             , 1000);
            request.AddHeaderVariable("Content-Type", "application/json");
            _service.Request(request);
        }

        private static void DisposeService()
        {
            if(_service != null)
            {
                OnlineServiceLocator.DeleteOnlineService(_service);
                _service = null;
            }
        }

        private static void Complete(MetadataRequestStatus status)
        {
            // Disposing before notifying clears _service, so a subscriber may call RequestMetadata
            // again from inside its callback. No failure status ever resets _isMetadataLoaded to
            // false.
            DisposeService();
            
            if(status == MetadataRequestStatus.SUCCESS)
            {
                _isMetadataLoaded = true;
            }
            
            if(MetadataRequestCompleted != null)
            {
                MetadataRequestCompleted(status);
            }
        }

        #endregion

        #region Variables

        private static string _currentRegion;
        private static bool _isMetadataLoaded = false;
        private static NodeOnlineService _service = null;

        /// <summary>
        /// This is a single delegate field, so assigning to it replaces earlier subscribers. It
        /// fires once per finished request, with both success and failure statuses.
        /// </summary>
        public static Action<MetadataRequestStatus> MetadataRequestCompleted = null;
        
        #endregion

        #region Events

        private static void metadataRequestCompleteHandler(OnlineRequest request, object data)
        {
            if(request.Success)
            {
                fsData jsonData = data as fsData;
                if(jsonData != null)
                {
                    Dictionary<string, fsData> parsedJson = jsonData.AsDictionary;
                    fsData jsonEnvironment;

                    // If the key is missing, jsonEnvironment stays null and the result is BAD_DATA
                    // rather than an exception.
                    parsedJson.TryGetValue("environment", out jsonEnvironment);
                    
                    if(jsonEnvironment != null)
                    {
                        // ENVIRONMENT is set before ServerDirectory.Load and before subscribers
                        // are notified, so both already see the server's value through isDebug.
                        ENVIRONMENT = jsonEnvironment.AsString.ToUpper();

                        UnityEngine.Debug.Log("Current version: " + BuildInfo.VERSION);
                        UnityEngine.Debug.Log("Current environment: " + ENVIRONMENT + "\n");

                        ServerDirectory.Load( jsonData );
                        Complete(MetadataRequestStatus.SUCCESS);
                    }
                    else
                    {
                        Complete(MetadataRequestStatus.BAD_DATA);
                    }
                }
                else
                {
                    Complete(MetadataRequestStatus.NO_DATA);
                }
            }
            else
            {
                UnityEngine.Debug.Log("Unable to get anything from the online metadata provider.\n");

                if (data is NodeOnlineServiceError)
                {
                    NodeOnlineServiceError nodeError = data as NodeOnlineServiceError;
                    UnityEngine.Debug.Log(nodeError.message);

                    // The four server codes map one-to-one onto statuses. Any other code, and any
                    // failure data that is not a NodeOnlineServiceError, becomes CONNECTION_ERROR.
                    switch (nodeError.code)
                    {
                        case NOSEC.INVALID_REGION: Complete(MetadataRequestStatus.INVALID_REGION); break;
                        case NOSEC.UNKNOWN_VERSION: Complete(MetadataRequestStatus.UNKNOWN_VERSION); break;
                        case NOSEC.UNSUITABLE_BUILD_ENV: Complete(MetadataRequestStatus.UNSUITABLE_BUILD_ENV); break;
                        case NOSEC.FARM_NOT_FOUND: Complete(MetadataRequestStatus.FARM_NOT_FOUND); break;
                        default: Complete(MetadataRequestStatus.CONNECTION_ERROR); break;
                    }
                }
                else
                {
                    Complete(MetadataRequestStatus.CONNECTION_ERROR);
                }
            }
        }

        #endregion
    }
}
