/*
 * Asks a beta-manager service whether a player is approved for the beta and reports the outcome
 * through CheckCompleted. Check picks the UAT or production beta code and phase from the root URL,
 * then builds and sends a GET request with the session headers. HandleRequestResponse turns any
 * error status into a not-approved failure, and CheckCompletedHandler parses the JSON body and
 * raises the event with a result code.
 */
using BestHTTP;
using System.Collections.Generic;
using FullSerializer;

namespace Assets.Scripts.NetworkClasses
{
    public class BetaManagerRestClient : OnlineService
    {
        public event System.EventHandler<NodeProfileEventArgs> CheckCompleted = null;

        const string BETA_CODE_UAT  = "RL";
        const string BETA_CODE_PROD = "RH";

        const string PHASE_ID_UAT  = "246";
        const string PHASE_ID_PROD = "68";

        static List<long> GROUP_IDS = new List<long>{ 329, 214 };

        public BetaManagerRestClient(List<ServiceInstance> serviceInstances = null) : base (serviceInstances, null)
        {
            // With no instances passed in, the client uses the current farm's instances registered
            // under "betamanager".
            if (_serviceInstances == null)
                _serviceInstances = ServerDirectory.CurrentFarm.GetServiceInstances("betamanager");
        }

        public void Check(string appId, string sessionId, string vallaraTicket, string userId)
        {
            string phaseId, betaCode;

            // The match ignores case, so any root URL containing "uat" selects the UAT code and
            // phase, and everything else selects production.
            if (RootURL.ToLower().IndexOf("uat") > -1)
            {
                phaseId   = PHASE_ID_UAT;
                betaCode  = BETA_CODE_UAT;
            }
            else
            {
                phaseId   = PHASE_ID_PROD;
                betaCode  = BETA_CODE_PROD;
            }
                
            // For example, userId "42" on production gives api/v1/RH/phases/68/players/42.
            OnlineRequest req = createNewRequest<NoRequestData>("api/v1/" + betaCode + "/phases/" + phaseId + "/players/" + userId, HTTPMethods.Get, OnlineService.NO_DATA, CheckCompletedHandler, 3000, 3);

            req.AddHeaderVariable("Vallara-AppId", appId);
            req.AddHeaderVariable("Vallara-Ticket", vallaraTicket);
            req.AddHeaderVariable("Vallara-SessionId", sessionId);
            req.AddHeaderVariable("Content-Type", "application/json");

            Request(req);
        }

        protected override void HandleRequestResponse(HTTPResponse response)
        {
            // Every status of 400 or above, server errors included, is reported as the user not
            // being registered and skips the base handling.
            if (response.StatusCode >= 400)
                CompleteCurrentRequest(false, new NodeOnlineServiceError(NOSEC.BM_NOT_APPROVED, "This user is not registered on BetaManager."));
            else
                base.HandleRequestResponse(response);
        }

        void CheckCompletedHandler(OnlineRequest request, object data)
        {
            if (request.Success == false)
                invoke(this, CheckCompleted, new NodeProfileEventArgs(data));
            else 
            {
                //we're supposed to receive a JSON string as response
                try {
                    bool approved = false;
                    string json = (string)data;
                    // Non-string data, invalid JSON or a non-object value makes a cast or accessor
                    // throw into the catch below, which reports BAD_DATA. Because the invokes sit
                    // inside the try, a subscriber that throws also ends up there.
                    fsData r = fsJsonParser.Parse(json);
                    Dictionary<string, fsData> d = r.AsDictionary;
                    if (d.ContainsKey("PlayerGroups"))
                    {
                        //validate the PlayerGroups
                        List<fsData> arr = d["PlayerGroups"].AsList;
                        // The loop never breaks or resets approved, so one matching entry is
                        // enough: a 214 entry with IsApproved true followed by any other entry
                        // still approves. Missing keys default to false and 0, and a missing or
                        // empty PlayerGroups list leaves the user not approved.
                        foreach(fsData i in arr)
                        {
                            d = i.AsDictionary;
                            //if any group is approved and it matches to one of the groups we want, we're done!
                            bool isApproved = false;
                            long playerGroupId = 0L;
                            if (d.ContainsKey("IsApproved"))
                                isApproved = d["IsApproved"].AsBool;
                            if (d.ContainsKey("PlayerGroupId"))
                                playerGroupId = d["PlayerGroupId"].AsInt64;
                            if (isApproved == true && GROUP_IDS.Contains(playerGroupId))
                                approved = true;
                        }
                    }

                    //if the user is approved on betamanager, we're clear to let him continue!
                    if (approved)
                        invoke(this, CheckCompleted, new NodeProfileEventArgs(0));
                    else
                        invoke(this, CheckCompleted, new NodeProfileEventArgs((int)NOSEC.BM_NOT_APPROVED, "This user is not approved on BetaManager."));
                    }
                catch 
                {
                    //if, for some reason, something happens in the validation, we'll want to inform
                    //of an error
                    invoke(this, CheckCompleted, new NodeProfileEventArgs((int)NOSEC.BAD_DATA, "Couldn't parse the JSON from BetaManager."));
                }
            }
        }

        /// <summary>
        /// A null handler means no subscribers, so raising the event then does nothing.
        /// </summary>
        void invoke(object target, System.EventHandler<NodeProfileEventArgs> handler, NodeProfileEventArgs args)
        {
            if(handler != null)
            {
                handler(target, args);
            }
        }
    }
}
