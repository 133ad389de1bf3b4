/*
 * An OnlineService for plain GET requests. When the constructor is given no instances, it looks
 * them up from ServerDirectory.CurrentFarm under the service key, which defaults to
 * "public-storage".
 */
using BestHTTP;
using System.Collections.Generic;

namespace Assets.Scripts.NetworkClasses
{
    public class CDNOnlineService : OnlineService
    {
        public CDNOnlineService(string serviceKey = "public-storage", List<ServiceInstance> serviceInstances = null) : base(serviceInstances, null)
        {
            if (_serviceInstances == null)
                _serviceInstances = ServerDirectory.CurrentFarm.GetServiceInstances(serviceKey);
        }

        /// <summary>
        /// An unhandled exception completes the current request as a failure with no error object.
        /// </summary>
        protected override void OnUnhandledException(System.Exception exception)
        {
            CompleteCurrentRequest(false, null);
        }

        /// <summary>
        /// Returns null for every payload.
        /// </summary>
        protected override object serialize<T>(T data)
        {
            return null;
        }

        /// <summary>
        /// GET shorthand that sends OnlineService.NO_DATA; timeout and retry values of -1 are
        /// passed through unchanged.
        /// </summary>
        public void Request(string path, OnlineCallback callback, int timeout = -1, int retryCount = -1)
        {
            Request<NoRequestData>(path, HTTPMethods.Get, OnlineService.NO_DATA, callback, timeout, retryCount);
        }
    }
}
