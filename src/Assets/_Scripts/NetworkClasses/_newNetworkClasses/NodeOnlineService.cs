/*
 * Sends JSON requests and reads back replies wrapped in an envelope with a "status" field and a
 * "data" field. Requests get a JSON content type, and their bodies are serialized with
 * FullSerializer. process parses each reply string. On "success" it completes the current request
 * with the data value; otherwise it turns errcode/errmsg/errdata, or a local fallback, into a
 * NodeOnlineServiceError and fails the request. Some server error codes also raise static events
 * and flip static flags, so every instance shares maintenance, token and version state.
 */
using System.Collections.Generic;
using BestHTTP;
using FullSerializer;
using System;

namespace Assets.Scripts.NetworkClasses
{
    /// <summary>
    /// Immutable error payload handed to request callbacks on failure. Its code comes either from
    /// the server's errcode or from a locally chosen value such as BAD_DATA, UNKNOWN or
    /// REQUEST_EXCEPTION.
    /// </summary>
    public class NodeOnlineServiceError
    {
        public readonly NOSEC code;
        public readonly string message;
        /// <summary>
        /// Null when the caller omits it; the server-error path in process always passes a
        /// dictionary, which is empty when errdata is absent.
        /// </summary>
        public readonly Dictionary<string, fsData> data;

        public NodeOnlineServiceError(NOSEC code, string message, Dictionary<string, fsData> data = null)
        {
            this.code = code;
            this.message = message;
            this.data = data;
        }
    }

    public class NodeOnlineService : OnlineService
    {
        /// <summary>
        /// Static events raised with a null sender, so subscribers hear about responses from every
        /// instance and must unsubscribe themselves.
        /// </summary>
        public static event EventHandler<EventArgs> InvalidTokenDetected;
        public static event EventHandler<EventArgs> MaintenanceDetected;
        public static event EventHandler<EventArgs> MaintenanceFinished;
        public static event EventHandler<EventArgs> VersionMismatchDetected;

        /// <summary>
        /// Process-wide flags that gate the events so each transition is announced once. A flag is
        /// only flipped when the matching event has a subscriber, so with no subscriber the same
        /// transition is tried again on the next response.
        /// </summary>
        public static bool ServerInMaintenanceMode = false;
        public static bool GameUpdateRequired = false;
        public static bool DataUpdateRequired = false;
        
        public NodeOnlineService(List<ServiceInstance> serviceInstances = null, NetworkPrefab networkPrefab = null) : base(serviceInstances, networkPrefab) {
            // If no service instance is specified, assign the default ones   
            if (_serviceInstances == null)
            {
                // Runs after the base constructor; if the base left the list null, as when no
                // instances are passed, the current farm's "front-end" instances are used.
                _serviceInstances = ServerDirectory.CurrentFarm.GetServiceInstances("front-end");
            }
        }

        public override OnlineRequest createNewRequest<T>(String path, HTTPMethods method, T data, OnlineCallback callback, int timeout = -1, int retryCount = -1, int retryDelay = -1)
        {
            var request = base.createNewRequest(path, method, data, callback, timeout, retryCount, retryDelay);
            // The base builds the request; this override only adds the JSON content type so the
            // server reads the serialized body as JSON.
            request.AddHeaderVariable("Content-Type", "application/json");
            return request;
        }

        protected override void OnUnhandledException(Exception exception)
        {
            // Converts an exception reported by the base into a normal failed completion, so
            // callbacks always receive a NodeOnlineServiceError rather than an exception.
            var error = new NodeOnlineServiceError(NOSEC.REQUEST_EXCEPTION, exception.Message);
            CompleteCurrentRequest(false, error);
        }

        protected override object serialize<T>(T data)
        {
            // NoRequestData marks a request with no body, and it yields null instead of a
            // serialized object.
            if (data is NoRequestData) {
                fsData json = null;
                return json;
            }

            fsData jsonData;
            var serializer = new fsSerializer();
            serializer.UseCycleOptimization = false;
            // The result of TrySerialize is not checked; the method returns whatever jsonData
            // holds afterwards.
            serializer.TrySerialize<T>(data, out jsonData);

            return jsonData;
        }

        protected override void process(object content, OnlineRequest request)
        {
            // Returns without completing anything when there is no request to answer.
            if (request == null)
            {
                return;
            }

            NodeOnlineServiceError error = null;

            // Stays true on every path except the success branch, so all failures reach exactly
            // one CompleteCurrentRequest(false, ...) at the end.
            bool dataNotProcessed = true;

            if (content is string)
            {
                // Example: {"status":"success","data":{...}} completes with the data value. Any
                // other status with {"data":{"errcode":N,"errmsg":"..."}} becomes an error with
                // code N.
                var parsedResponse = fsJsonParser.Parse(content as string).AsDictionary;

                fsData status;
                parsedResponse.TryGetValue("status", out status);

                fsData data;
                parsedResponse.TryGetValue("data", out data);

                if (status != null && status.AsString == "success")
                {
                    // A successful reply while the maintenance flag is set means the server is
                    // back. The flag clears only if a MaintenanceFinished handler exists, and
                    // DataUpdateRequired is raised so the client reloads its data.
                    if (ServerInMaintenanceMode && MaintenanceFinished != null) {
                        MaintenanceFinished(null, new EventArgs());
                        ServerInMaintenanceMode = false;
                        DataUpdateRequired = true;
                    }

                    // data can be null here if the envelope has no "data" key; the callback then
                    // receives null as a success payload.
                    CompleteCurrentRequest(true, data);
                    dataNotProcessed = false;
                }
                else if (data != null)
                {
                    parsedResponse = data.AsDictionary;

                    fsData fsErrorCode;
                    parsedResponse.TryGetValue("errcode", out fsErrorCode);

                    fsData fsErrorMessage;
                    parsedResponse.TryGetValue("errmsg", out fsErrorMessage);

                    fsData fsErrorData;
                    parsedResponse.TryGetValue("errdata", out fsErrorData);

                    // If errcode or errmsg is missing, error stays null and the final block
                    // reports UNKNOWN instead.
                    if (fsErrorCode != null && fsErrorMessage != null)
                    {
                        var errorCode = (NOSEC)fsErrorCode.AsInt64;
                        var errorMessage = fsErrorMessage.AsString;
                        var errorData = fsErrorData != null ? fsErrorData.AsDictionary : new Dictionary<string, fsData>();

                        error = new NodeOnlineServiceError(errorCode, errorMessage, errorData);

                        // Broadcast to the whole client for a mandatory logout
                        if (errorCode == NOSEC.INVALID_TOKEN && InvalidTokenDetected != null)
                        {
                            InvalidTokenDetected(null, new EventArgs());
                        }

                        // Broadcast to the whole client when server has an installing server update
                        if (errorCode == NOSEC.MAINTENANCE && !ServerInMaintenanceMode) {
                            if (MaintenanceDetected != null) {
                                MaintenanceDetected(null, new EventArgs());
                                ServerInMaintenanceMode = true;
                                DataUpdateRequired = true;
                            }
                        } else {
                            if (errorCode != NOSEC.MAINTENANCE && ServerInMaintenanceMode) {
                                if (MaintenanceFinished != null) {
                                    MaintenanceFinished(null, new EventArgs());
                                    ServerInMaintenanceMode = false;
                                    DataUpdateRequired = true;
                                }
                            }
                        }

                        // Will warn clients for a new version available
                        if (errorCode == NOSEC.GAME_VERSION_MISMATCH && GameUpdateRequired == false) {
                            if (VersionMismatchDetected != null) {
                                VersionMismatchDetected(null, new EventArgs());
                                GameUpdateRequired = true;
                            }
                        }
                        // Example: DataUpdateRequired is false, a handler is attached and the code
                        // is DATA_VERSION_MISMATCH, so the event fires once and the flag blocks
                        // repeats.
                        if (errorCode == NOSEC.DATA_VERSION_MISMATCH && DataUpdateRequired == false) {
                            if (VersionMismatchDetected != null) {
                                VersionMismatchDetected(null, new EventArgs());
                                DataUpdateRequired = true;
                            }
                        }
                    }
                }
                else
                {
                    // The status was not "success" and there was no "data" entry to explain why.
                    error = new NodeOnlineServiceError(NOSEC.BAD_DATA,
                                                       "Something is wrong with the request result format.");
                }
            }
            else
            {
                error = new NodeOnlineServiceError(NOSEC.BAD_DATA,
                                                  "The request result content is not a string.");
            }

            if (dataNotProcessed) 
            {
                // Example: status "fail" with data lacking errmsg leaves error null, so UNKNOWN is
                // reported.
                if (error == null)
                {
                    error = new NodeOnlineServiceError(NOSEC.UNKNOWN,
                                                           "Something awful happened here...");
                }

                CompleteCurrentRequest(false, error);
            }
        }
	}
}
