/*
 * Declares the data shapes used by profile requests and their results. These are keys for the
 * public data store, purchase data, task output, event arguments that reduce any error to a code,
 * message and optional data, and one payload class per request kind. The payload classes take all
 * their values in constructors and expose them through private setters, so they are immutable once
 * built. In both ProfileTaskOutput and NodeProfileEventArgs an errorCode of 0 means success and
 * any other value, including negatives, means failure. NodeProfileEventArgs accepts the error
 * object that NodeOnlineService passes to callbacks and copies its fields.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using BestHTTP;
using FullSerializer;
using System.Linq;

namespace Assets.Scripts.NetworkClasses
{
    /**
     * Collection of keys used by the public data store
     */
    public class NodeProfilePublicDataKeys
    {
        /// <summary>
        /// Each value is the literal property name in the public data store; changing one changes
        /// which stored property is read or written. Casing differs between keys and must match
        /// exactly.
        /// </summary>
        public const string PendingPurchase = "pendingPurchase";
        public const string Onboarding = "onboarding";
        public const string NewCards = "newCards";
        public const string LastUsedDecks = "lastUsedDecks";
        public const string LastUsedFuries = "lastUsedFuries";
        public const string NbOfNewMissions = "nbOfNewMissions";
        public const string FacebookConnected = "facebookConnected";
        public const string HasAcceptedDailyQuest   = "HasAcceptedDailyQuest";
        public const string HasAcceptedFriendRequest  = "HasAcceptedFriendRequest";
        public const string HasAcceptedNewsAndAnnouncement   = "HasAcceptedNewsAndAnnouncement";
        public const string HasAcceptedOther   = "HasAcceptedOther";
        public const string HasAcceptedSeasonReset   = "HasAcceptedSeasonReset";
        public const string FlurryPlayerLastConnection = "FlurryPlayerLastConnection";
        public const string FlurrySessionNb = "FlurrySessionNb";
        public const string FlurryPrimaryStoreVisits = "FlurryPrimaryStoreVisits";
        public const string FlurryMoneySpent = "FlurryMoneySpent";
        
    }
    
    /**
     * Purchse data sent to backend when purchase is ready to be sent for receipt verification
     */
    [Serializable]
    public class PurchaseData
    {
        /// <summary>
        /// Public fields, so they are serialized together with the three ids.
        /// </summary>
        public string productId;
        public string purchaseNumber;
        public string transactionId;

        /// <summary>
        /// All parameters default to empty strings, so a default-constructed instance reports
        /// isEmpty as true.
        /// </summary>
        public PurchaseData(string productId="", string purchaseNumber="", string transactionId="")
        {
            this.productId = productId;
            this.purchaseNumber = purchaseNumber;
            this.transactionId = transactionId;
        }

        /// <summary>
        /// fsIgnore keeps this computed flag out of serialized output. It is true if any id is null
        /// or empty; for example productId "a", purchaseNumber "1" and transactionId "" give true.
        /// </summary>
        [fsIgnore]
        public bool isEmpty { get{ return String.IsNullOrEmpty(this.productId) || String.IsNullOrEmpty(this.purchaseNumber) || String.IsNullOrEmpty(this.transactionId);}}
    }

    public class ProfileTaskOutput
    {
        /// <summary>
        /// Chains to the code/message constructor first, then stores data; an instance built with
        /// the other constructor keeps data null.
        /// </summary>
        public ProfileTaskOutput(object data, int errorCode = 0, string message = null) : this(errorCode, message)
        {
            this.data = data;
        }
        
        /// <summary>
        /// Defaults of 0 and null produce a successful output with no message.
        /// </summary>
        public ProfileTaskOutput(int errorCode = 0, string errorMessage = null)
        {
            this.errorCode = errorCode;
            this.errorMessage = errorMessage;
        }
        
        public object data
        {
            get;
            private set;
        }

        public int errorCode
        {
            get;
            private set;
        }
        
        //< R3-20: Always use encapsulation
        public string errorMessage
        {
            get;
            private set;
        }
        
        //< R3-20: Always use encapsulation
        public bool success
        {
            // Derived, not stored: 0 gives true, and any other value such as -1 or 404 gives
            // false.
            get { return errorCode == 0; }
        }
    }
    
    /**
     * Event args that correspond to a task complete event from Profile Manager
     */
    public class ProfileTaskCompleteEventArgs : NodeProfileEventArgs
    {
        /// <summary>
        /// May be null if the caller passes null; the getter returns it unchanged.
        /// </summary>
        private ProfileTaskOutput _output;
        
        /// <summary>
        /// base() uses the default code 0, so the inherited success is always true here. The real
        /// outcome of the task is output.success.
        /// </summary>
        public ProfileTaskCompleteEventArgs(ProfileTaskOutput output) : base()
        {
            _output = output;
        }
        
        public ProfileTaskOutput output
        {
            get { return _output; }
        }
    }
    
    /**
     * Event args that correspond to a profile event from Node manager.
     */
    public class NodeProfileEventArgs : EventArgs
    {

        private int _errorCode;

        private string _errorMessage;

        private Dictionary<string, fsData> _errorData;

        /// <summary>
        /// Defaults describe a success with no message or data.
        /// </summary>
        public NodeProfileEventArgs(int errorCode = 0, string errorMessage = null, Dictionary<string, fsData> errorData = null) : base()
        {
            _errorCode = errorCode;
            _errorMessage = errorMessage;
            _errorData = errorData;
        }

        /// <summary>
        /// Accepts the untyped error payload from request callbacks. A NodeOnlineServiceError has
        /// its code, message and data copied. Any other object, including null or fsData, becomes
        /// code -1 with "Unknown error." and null errorData.
        /// </summary>
        public NodeProfileEventArgs(object error) : base()
        {
            if (error is NodeOnlineServiceError) {
                var nosec = error as NodeOnlineServiceError;

                _errorCode = (int) nosec.code;
                _errorMessage = nosec.message;
                _errorData = nosec.data;
            } else {
                _errorCode = -1;
                _errorMessage = "Unknown error.";
            }

        }

        public bool success
        {
            // True only when the stored code is exactly 0.
            get { return _errorCode == 0; }
        }

        public int errorCode
        {
            get { return _errorCode; }
        }

        public string errorMessage
        {
            get { return _errorMessage; }
        }

        public Dictionary<string, fsData> errorData
        {
            get { return _errorData; }
        }

    }
    
    internal class SignupRequestData
    {   
        /// <summary>
        /// Both values are set once here and readable through public getters only.
        /// </summary>
        public SignupRequestData(string username, string password)
         {
            this.username = username;
            this.password = password;
         }     
         
        public string username
        {
            get;
            private set;
        }
        
        public string password
        {
            get;
            private set;
        }
    }

    /**
     * Login data to send along login requests
     */
    internal class LoginRequestData
    {
        /// <summary>
        /// appId is a fixed literal. gameVersion and dataHash are read from BuildInfo.VERSION and
        /// Globals.DATA_HASH when the object is built, so a login always reports the running
        /// build's version and data hash. deviceId is left null by this overload.
        /// </summary>
        public LoginRequestData(string uplayId, string vallaraTicket, string key, int timeZone, string hostId, bool force)
        {
            this.uplayId = uplayId;
            this.vallaraTicket = vallaraTicket;
            this.appId = "YOUR_APP_ID";
            this.key = key;
            this.timeZone = timeZone;
            this.hostId = hostId;
            this.force = force;
            this.gameVersion = BuildInfo.VERSION;
            this.dataHash = Globals.DATA_HASH;
        }

        /// <summary>
        /// Same as the overload above, with deviceId set as well.
        /// </summary>
        public LoginRequestData(string uplayId, string vallaraTicket, string key, int timeZone, string hostId, bool force, string deviceId)
        {
            this.uplayId = uplayId;
            this.vallaraTicket = vallaraTicket;
            this.appId = "YOUR_APP_ID";
            this.key = key;
            this.timeZone = timeZone;
            this.hostId = hostId;
            this.deviceId = deviceId;
            this.force = force;
            this.gameVersion = BuildInfo.VERSION;
            this.dataHash = Globals.DATA_HASH;
        }

        public string uplayId
        {
            get;
            private set;
        }
        
        public string vallaraTicket
        {
            get;
            private set;
        }
        
        public string appId
        {
            get;
            private set;
        }
        
        public string key
        {
            get;
            private set;
        }

        /// <summary>
        /// Passed through exactly as given; no conversion happens here.
        /// </summary>
        public int timeZone
        {
            get;
            private set;
        }
        
        public string hostId
        {
            get;
            private set;
        }
        
        public string deviceId
        {
            get;
            private set;
        }
        
        public bool force
        {
            get;
            private set;
        }

        public string gameVersion
        {
            get;
            private set;
        }

        public string dataHash
        {
            get;
            private set;
        }
    }

    /**
     * Logout data to send along logout requests
     */
    internal class LogoutRequestData
    {
        /// <summary>
        /// deviceId stays null with this overload.
        /// </summary>
        public LogoutRequestData(string token)
        {
            this.token = token;
        }

        /// <summary>
        /// Also carries deviceId alongside the token.
        /// </summary>
        public LogoutRequestData(string token, string deviceId)
        {
            this.token = token;
            this.deviceId = deviceId;
        }

        public string token
        {
            get;
            private set;
        }

        public string deviceId
        {
            get;
            private set;
        }
    }
    
    /**
     * Data needed to migrate from a temporary account to a VALLARA account
     */
    internal class MigrateRequestData
    {
        /// <summary>
        /// Bundles the current token with the target account's id, ticket and force flag; no values
        /// are derived or checked here.
        /// </summary>
        public MigrateRequestData(string token, string uplayId, string vallaraTicket, bool force)
        {
            this.token = token;
            this.uplayId = uplayId;
            this.vallaraTicket = vallaraTicket;
            this.force = force;
        }
        
        public string token
        {
            get;
            private set;
        }
        
        public string uplayId
        {
            get;
            private set;
        }
        
        public string vallaraTicket
        {
            get;
            private set;
        }

        public bool force
        {
            get;
            private set;
        }
    }
    
    /**
     * Data needed to check the token validity
     */
    internal class CheckTokenRequestData
    {
        /// <summary>
        /// Like login, it stamps the current build version and data hash at construction, so a
        /// token check also reports version and data state.
        /// </summary>
        public CheckTokenRequestData(string token)
        {
            this.token = token;
            this.gameVersion = BuildInfo.VERSION;
            this.dataHash = Globals.DATA_HASH;
        }
        
        public string token
        {
            get;
            private set;
        }

        public string gameVersion
        {
            get;
            private set;
        }

        public string dataHash
        {
            get;
            private set;
        }
    }
    
    /**
     * Data needed to change current username. Will fail if username is not unique
     */
    internal class ChangeUsernameRequestData
    {
        /// <summary>
        /// Holds only the token and the new name; uniqueness is not checked here.
        /// </summary>
        public ChangeUsernameRequestData(string token, string username)
        {
            this.token = token;
            this.username = username;
        }
        
        public string token
        {
            get;
            private set;
        }
        
        public string username
        {
            get;
            private set;
        }
    }

    /**
     * Data needed to write a primitive value in the public data store
     */
    internal class WritePublicPrimitiveDataRequestData<T>
    {
        /// <summary>
        /// T is fixed by the caller, so value keeps its primitive type in the request body instead
        /// of being boxed as object.
        /// </summary>
        public WritePublicPrimitiveDataRequestData(string token, string property, T value)
        {
            this.token = token;
            this.property = property;
            this.value = value;
        }

        public string token
        {
            get;
            private set;
        }

        public string property
        {
            get;
            private set;
        }

        public T value
        {
            get;
            private set;
        }
    }

    /**
     * Data needed to write an object in the public data store
     */
    internal class WritePublicObjectDataRequestData
    {
        /// <summary>
        /// value is typed as object; whatever the caller passes is sent as the stored value.
        /// </summary>
        public WritePublicObjectDataRequestData(string token, string property, object value)
        {
            this.token = token;
            this.property = property;
            this.value = value;
        }

        public string token
        {
            get;
            private set;
        }

        public string property
        {
            get;
            private set;
        }

        public object value
        {
            get;
            private set;
        }
    }

    /**
     * Data needed to remove a value from the public data store
     */
    internal class RemovePublicDataRequestData
    {
        /// <summary>
        /// Names the property to delete with the token that authorizes it.
        /// </summary>
        public RemovePublicDataRequestData(string token, string property)
        {
            this.token = token;
            this.property = property;
        }

        public string token
        {
            get;
            private set;
        }

        public string property
        {
            get;
            private set;
        }
    }
    
    /**
     * Data needed validate a purchase with backend.
     */
    internal class ValidatePurchaseRequestData
    {
        /// <summary>
        /// Pairs the token with the transaction id being checked.
        /// </summary>
        public ValidatePurchaseRequestData(string token, string transactionId)
        {
            this.token = token;
            this.transactionId = transactionId;
        }
        
        public string token
        {
            get;
            private set;
        }
        
        public string transactionId
        {
            get;
            private set;
        }
    }
    
    /**
     * Data needed to load full profile, including private data.
     */
    internal class LoadRequestData
    {
        /// <summary>
        /// Both flags are passed through unchanged; no defaults are applied.
        /// </summary>
        public LoadRequestData(string token, bool acquireLock, bool includeHistory)
        {
            this.token = token;
            this.acquireLock = acquireLock;
            this.includeHistory = includeHistory;
        }

        public string token
        {
            get;
            private set;
        }

        public bool acquireLock
        {
            get;
            private set;
        }

        public bool includeHistory
        {
            get;
            private set;
        }
    }
    
    /**
     * Data needed to load missing history part.
     */
    internal class LoadHistoryRequestData
    {
        /// <summary>
        /// Carries only the token.
        /// </summary>
        public LoadHistoryRequestData(string token)
        {
            this.token = token;
        }
        
        public string token
        {
            get;
            private set;
        }
    }
}
