// Plain stand-in for Ubisoft's Mobile SDK native plugin (MSDK: social connection, wall posts, analytics,
// local and push notifications, silent login, in-app purchases through the primary store).
// Nothing here talks to a device or a network. Nobody is signed in to a social network until a test calls
// SignInAccount; the init succeeds; the silent login answers with this device's anonymous account; the store lists
// the backend store's products, but every purchase ends unpaid unless a test calls PayNextPurchase first.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

public enum msdk_TransactionStatus
{
    MSDK_TX_STATUS_UNDEFINED,
    MSDK_TX_STATUS_PENDING,
    MSDK_TX_STATUS_SUCCESS,
    MSDK_TX_STATUS_FAILED,
    TS_INTERUPTED
}

public static class MSDK
{
    public const char MSDK_TRUE = (char)1;
    public const char MSDK_FALSE = (char)0;

    public enum msdk_Mode
    {
        MODE_PROD = 0,
        MSDK_MODE_RELEASE = MODE_PROD,
        DEBUG = 1,
        MSDK_MODE_DEBUG = DEBUG
    }

    public enum msdk_LogLevel
    {
        ALL = 0,
        LOG = 1,
        DEBUG = 2,
        ERROR = 3,
        ASSERT = 4,
        MSDK_LOG_LEVEL_FATAL = 5
    }

    public enum msdk_Status
    {
        MSDK_SUCCESS = 0,
        MSDK_PENDING = 1,
        MSDK_FAILURE = 2,
        MSDK_NOT_STARTED = 3,
        STATUS_SUCCESS = MSDK_SUCCESS,
        STATUS_PROCESSING = MSDK_PENDING,
        STATUS_FAILURE = MSDK_FAILURE
    }

    public enum msdk_NetworkId
    {
        MSDK_NETWORKID_NONE = 0,
        MSDK_NETWORKID_FACEBOOK = 1,
        MSDK_NETWORKID_GAMECENTER = 2,
        MSDK_NETWORKID_GAMESERVICES = 3,
        NETWORK_FACEBOOK = MSDK_NETWORKID_FACEBOOK,
        NETWORK_GAMECENTER = MSDK_NETWORKID_GAMECENTER,
        NETWORK_GAMESERVICES = MSDK_NETWORKID_GAMESERVICES
    }

    public enum msdk_ShareType
    {
        SHARE_LINK,
        SHARE_PICTURE,
        SHARE_ACTION_FACEBOOK
    }

    public enum msdk_ProductType
    {
        None,
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum msdk_ProductStatus
    {
        Undefined,
        Available,
        Unavailable
    }

    public class msdk_UserInfo
    {
        public string userId = string.Empty;
        public string username = string.Empty;
        public string token = string.Empty;
    }

    public class msdk_Result
    {
        public bool success;
        public string message = string.Empty;

        public override string ToString()
        {
            return (success ? "success" : "failure") + (string.IsNullOrEmpty(message) ? string.Empty : " : " + message);
        }
    }

    public class msdk_BaseMessage
    {
        public string title = string.Empty;
        public string body = string.Empty;
        public msdk_UserInfo sender;
        public List<msdk_ShareType> shareTypes = new List<msdk_ShareType>();
        public string action;
        public string objectType;
        public bool isExplicit;
        public string objectTitle;
        public string imageUrl;
        public string launchUrl;
        public string description;
        public Dictionary<string, List<string>> objectProperties = new Dictionary<string, List<string>>();
        public string link;
        public string localPicture;
    }

    public class msdk_LocalNotification
    {
        public string title = string.Empty;
        public string body = string.Empty;
        public uint fireTime;
        public DateTime scheduledAt;
    }

    public class msdk_PushNotification
    {
        public string title = string.Empty;
        public string message = string.Empty;
        public string[] recipients;
        public bool federatedIds;
    }

    public class msdk_AnalyticsEvent
    {
        public string name;
        public Dictionary<string, string> parameters = new Dictionary<string, string>();
        public bool timed;
        public bool ended;
    }

    public class msdk_StorePack
    {
        public string m_productIdentifier;
        public msdk_ProductType m_productType;
        public msdk_ProductStatus m_productStatus;
        public string m_formattedPrice;
        public string m_localizedTitle;
    }

    public class msdk_PrimaryStoreItem
    {
        public uint itemId;
        public msdk_StorePack storePack = new msdk_StorePack();
        public Dictionary<string, string> args = new Dictionary<string, string>();
    }

    public class msdk_Transaction
    {
        public string productId;
        public string purchaseNumber;
        public string transactionId;
        public int count;
        public msdk_TransactionStatus status;
        public string message = string.Empty;
    }

    public class msdk_InitializationFields
    {
        public uint minLogLevel;
        public msdk_Mode mode;
        public string sqliteKey;
        public string googlePlayDeveloperPublicKey;
        public IntPtr vm;
        public IntPtr androidActivity;
    }

    public class msdk_SilentLoginInfo
    {
        public string vallaraId;
        public string vallaraTicket;
        public string profileId;
        public string sessionId;
    }

    #region Test hooks

    private static readonly Dictionary<msdk_NetworkId, msdk_UserInfo> _signedInAccounts = new Dictionary<msdk_NetworkId, msdk_UserInfo>();
    private static bool _payNextPurchase;

    /// <summary>Signs an account in to a social network of the stand-in (tests only).</summary>
    public static void SignInAccount(msdk_NetworkId networkId, string userId, string username)
    {
        msdk_UserInfo info = new msdk_UserInfo();
        info.userId = userId;
        info.username = username;
        info.token = "token-" + userId;
        _signedInAccounts[networkId] = info;
    }

    /// <summary>Signs the account of a social network out (tests only).</summary>
    public static void SignOutAccount(msdk_NetworkId networkId)
    {
        _signedInAccounts.Remove(networkId);
    }

    /// <summary>The next purchase started is paid (tests only); every other purchase ends unpaid.</summary>
    public static void PayNextPurchase()
    {
        _payNextPurchase = true;
    }

    /// <summary>Forgets all that the stand-in recorded and signs everybody out.</summary>
    public static void Reset()
    {
        _signedInAccounts.Clear();
        _payNextPurchase = false;
        _scheduledNotifications.Clear();
        SentPushNotifications.Clear();
        PublishedMessages.Clear();
        AnalyticsEvents.Clear();
        _pendingEventParameters.Clear();
        _iapInitialised = false;
        _lastTransaction = null;
        _purchaseCounter = 0;
        _connectStatus.Clear();
        ConnectRequests.Clear();
        _friendsStatus.Clear();
        Friends.Clear();
        _autoConnectStatus = msdk_Status.MSDK_NOT_STARTED;
        _publishStatus = msdk_Status.MSDK_NOT_STARTED;
        _silentLoginStatus = msdk_Status.MSDK_NOT_STARTED;
        _purchaseStatus = msdk_Status.MSDK_NOT_STARTED;
        _restoreStatus = msdk_Status.MSDK_NOT_STARTED;
        _initStatus = msdk_Status.MSDK_NOT_STARTED;
        StoreItems = DefaultStoreItems();
    }

    #endregion

    #region Device and init

    private static string _deviceUdid;

    public static string DeviceUDID()
    {
        if (_deviceUdid == null)
        {
            using (MD5 md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/" + Environment.UserName));
                StringBuilder sb = new StringBuilder();
                for (int i = 0; i < hash.Length; i++)
                {
                    sb.Append(hash[i].ToString("x2"));
                }
                _deviceUdid = sb.ToString();
            }
        }
        return _deviceUdid;
    }

    private static msdk_Status _initStatus = msdk_Status.MSDK_NOT_STARTED;

    public static void InitializationFields_Init(msdk_InitializationFields fields)
    {
        fields.minLogLevel = (uint)msdk_LogLevel.MSDK_LOG_LEVEL_FATAL;
        fields.mode = msdk_Mode.MODE_PROD;
        fields.sqliteKey = string.Empty;
        fields.googlePlayDeveloperPublicKey = string.Empty;
    }

    public static void msdk_Init(msdk_InitializationFields fields)
    {
        _initStatus = msdk_Status.MSDK_SUCCESS;
    }

    public static msdk_Status msdk_StatusInit()
    {
        return _initStatus;
    }

    public static void Ubiservices_ConfigureSDK(string buildId, string environment, string customConfigJson)
    {
        // no native Ubisoft services here: the game's own REST clients talk to the backend stand-in
    }

    #endregion

    #region Social connection

    private static readonly Dictionary<msdk_NetworkId, msdk_Status> _connectStatus = new Dictionary<msdk_NetworkId, msdk_Status>();
    private static msdk_Status _autoConnectStatus = msdk_Status.MSDK_NOT_STARTED;

    public static char SocialConnection_IsConnected(msdk_NetworkId networkId)
    {
        return _signedInAccounts.ContainsKey(networkId) ? MSDK_TRUE : MSDK_FALSE;
    }

    public static msdk_UserInfo SocialConnection_GetInfo(msdk_NetworkId networkId)
    {
        msdk_UserInfo info;
        if (_signedInAccounts.TryGetValue(networkId, out info))
        {
            msdk_UserInfo copy = new msdk_UserInfo();
            copy.userId = info.userId;
            copy.username = info.username;
            copy.token = info.token;
            return copy;
        }
        return new msdk_UserInfo();
    }

    /// <summary>The networks the game asked to connect to, in order (the login screens a device would show).</summary>
    public static readonly List<msdk_NetworkId> ConnectRequests = new List<msdk_NetworkId>();

    public static void SocialConnection_CallConnect(msdk_NetworkId networkId)
    {
        ConnectRequests.Add(networkId);
        _connectStatus[networkId] = _signedInAccounts.ContainsKey(networkId) ? msdk_Status.MSDK_SUCCESS : msdk_Status.MSDK_FAILURE;
    }

    public static msdk_Status SocialConnection_StatusConnect(msdk_NetworkId networkId)
    {
        msdk_Status status;
        if (_connectStatus.TryGetValue(networkId, out status))
        {
            return status;
        }
        return msdk_Status.MSDK_NOT_STARTED;
    }

    public static msdk_UserInfo SocialConnection_ResultConnect(msdk_NetworkId networkId)
    {
        return SocialConnection_GetInfo(networkId);
    }

    public static void SocialConnection_ReleaseConnect(msdk_NetworkId networkId)
    {
        _connectStatus.Remove(networkId);
    }

    public static void SocialConnection_Disconnect(msdk_NetworkId networkId)
    {
        _signedInAccounts.Remove(networkId);
    }

    public static void SocialConnection_CallAutoConnect()
    {
        _autoConnectStatus = _signedInAccounts.Count > 0 ? msdk_Status.MSDK_SUCCESS : msdk_Status.MSDK_FAILURE;
    }

    public static msdk_Status SocialConnection_StatusAutoConnect()
    {
        return _autoConnectStatus;
    }

    public static void SocialConnection_ReleaseAutoConnect()
    {
        _autoConnectStatus = msdk_Status.MSDK_NOT_STARTED;
    }

    private static readonly Dictionary<msdk_NetworkId, msdk_Status> _friendsStatus = new Dictionary<msdk_NetworkId, msdk_Status>();

    /// <summary>The friends of the signed-in accounts, by network; a test may fill them.</summary>
    public static readonly Dictionary<msdk_NetworkId, List<msdk_UserInfo>> Friends = new Dictionary<msdk_NetworkId, List<msdk_UserInfo>>();

    public static void SocialFriends_CallGetFriends(msdk_NetworkId networkId)
    {
        _friendsStatus[networkId] = _signedInAccounts.ContainsKey(networkId) ? msdk_Status.MSDK_SUCCESS : msdk_Status.MSDK_FAILURE;
    }

    public static msdk_Status SocialFriends_StatusGetFriends(msdk_NetworkId networkId)
    {
        msdk_Status status;
        if (_friendsStatus.TryGetValue(networkId, out status))
        {
            return status;
        }
        return msdk_Status.MSDK_NOT_STARTED;
    }

    public static msdk_UserInfo[] SocialFriends_ResultGetFriends(msdk_NetworkId networkId)
    {
        List<msdk_UserInfo> friends;
        if (Friends.TryGetValue(networkId, out friends))
        {
            return friends.ToArray();
        }
        return new msdk_UserInfo[0];
    }

    public static void SocialFriends_ReleaseGetFriends(msdk_NetworkId networkId)
    {
        _friendsStatus.Remove(networkId);
    }

    #endregion

    #region Silent login

    private static msdk_Status _silentLoginStatus = msdk_Status.MSDK_NOT_STARTED;

    public static void SilentLogin_CallLogin()
    {
        _silentLoginStatus = msdk_Status.MSDK_SUCCESS;
    }

    public static msdk_Status SilentLogin_StatusLogin()
    {
        return _silentLoginStatus;
    }

    public static msdk_SilentLoginInfo SilentLogin_ResultLogin()
    {
        msdk_SilentLoginInfo info = new msdk_SilentLoginInfo();
        info.vallaraId = "device-" + DeviceUDID();
        info.vallaraTicket = "silent-ticket-" + DeviceUDID();
        info.profileId = new Guid(DeviceUDID()).ToString();
        info.sessionId = Guid.NewGuid().ToString();
        return info;
    }

    public static void SilentLogin_ReleaseLogin()
    {
        _silentLoginStatus = msdk_Status.MSDK_NOT_STARTED;
    }

    #endregion

    #region Messages and wall

    public static readonly List<msdk_BaseMessage> PublishedMessages = new List<msdk_BaseMessage>();
    private static msdk_Status _publishStatus = msdk_Status.MSDK_NOT_STARTED;
    private static msdk_Result _publishResult;

    public static msdk_BaseMessage Message_Create(string title, string body, msdk_UserInfo sender)
    {
        msdk_BaseMessage message = new msdk_BaseMessage();
        message.title = title;
        message.body = body;
        message.sender = sender;
        return message;
    }

    public static void Message_AddShareType(msdk_BaseMessage message, msdk_ShareType shareType)
    {
        message.shareTypes.Add(shareType);
    }

    public static void Message_AddActionObjectFacebook(msdk_BaseMessage message, string action, string objectType, string objectId, char isExplicit)
    {
        message.action = action;
        message.objectType = objectType;
        message.isExplicit = isExplicit == MSDK_TRUE;
    }

    public static void Message_CustomizeObjectfacebook(msdk_BaseMessage message, string title, string imageUrl, string launchUrl, string description)
    {
        message.objectTitle = title;
        message.imageUrl = imageUrl;
        message.launchUrl = launchUrl;
        message.description = description;
    }

    public static void Message_AddObjectPropertyFacebook(msdk_BaseMessage message, string key, string value)
    {
        List<string> values;
        if (!message.objectProperties.TryGetValue(key, out values))
        {
            values = new List<string>();
            message.objectProperties.Add(key, values);
        }
        values.Add(value);
    }

    public static void Message_AddLink(msdk_BaseMessage message, string url)
    {
        message.link = url;
    }

    public static void Message_AddLocalPicture(msdk_BaseMessage message, string localUrl)
    {
        message.localPicture = localUrl;
    }

    public static void Wall_CallPublish(msdk_BaseMessage message)
    {
        _publishResult = new msdk_Result();
        if (_signedInAccounts.ContainsKey(msdk_NetworkId.MSDK_NETWORKID_FACEBOOK))
        {
            PublishedMessages.Add(message);
            _publishResult.success = true;
            _publishStatus = msdk_Status.MSDK_SUCCESS;
        }
        else
        {
            _publishResult.message = "not connected to Facebook";
            _publishStatus = msdk_Status.MSDK_FAILURE;
        }
    }

    public static msdk_Status Wall_StatusPublish()
    {
        return _publishStatus;
    }

    public static msdk_Result Wall_ResultPublish()
    {
        return _publishResult;
    }

    public static void Wall_ReleasePublish()
    {
        _publishStatus = msdk_Status.MSDK_NOT_STARTED;
        _publishResult = null;
    }

    #endregion

    #region Analytics

    public static readonly List<msdk_AnalyticsEvent> AnalyticsEvents = new List<msdk_AnalyticsEvent>();
    private static readonly Dictionary<string, Dictionary<string, string>> _pendingEventParameters = new Dictionary<string, Dictionary<string, string>>();

    public static void Analytics_AddEventParameter(string eventName, string key, string value)
    {
        Dictionary<string, string> parameters;
        if (!_pendingEventParameters.TryGetValue(eventName, out parameters))
        {
            parameters = new Dictionary<string, string>();
            _pendingEventParameters.Add(eventName, parameters);
        }
        parameters[key] = value;
    }

    public static void Analytics_SendEvent(string eventName, bool timed)
    {
        msdk_AnalyticsEvent evt = new msdk_AnalyticsEvent();
        evt.name = eventName;
        evt.timed = timed;
        Dictionary<string, string> parameters;
        if (_pendingEventParameters.TryGetValue(eventName, out parameters))
        {
            evt.parameters = parameters;
            _pendingEventParameters.Remove(eventName);
        }
        AnalyticsEvents.Add(evt);
    }

    public static void Analytics_EndEvent(string eventName)
    {
        for (int i = AnalyticsEvents.Count - 1; i >= 0; i--)
        {
            if (AnalyticsEvents[i].name == eventName && AnalyticsEvents[i].timed)
            {
                AnalyticsEvents[i].ended = true;
                return;
            }
        }
    }

    public static void Analytics_TrackCustomEvt(string eventId, Dictionary<string, string> parameters, bool timed)
    {
        msdk_AnalyticsEvent evt = new msdk_AnalyticsEvent();
        evt.name = eventId;
        evt.timed = timed;
        evt.parameters = new Dictionary<string, string>(parameters);
        AnalyticsEvents.Add(evt);
    }

    #endregion

    #region Notifications

    private static readonly List<msdk_LocalNotification> _scheduledNotifications = new List<msdk_LocalNotification>();
    public static readonly List<msdk_PushNotification> SentPushNotifications = new List<msdk_PushNotification>();

    public static msdk_LocalNotification Notification_CreateLocalNotification()
    {
        return new msdk_LocalNotification();
    }

    public static void Notification_SetTitle(msdk_LocalNotification notification, string title)
    {
        notification.title = title;
    }

    public static void Notification_SetBody(msdk_LocalNotification notification, string body)
    {
        notification.body = body;
    }

    public static void Notification_SetFireTime(msdk_LocalNotification notification, uint seconds)
    {
        notification.fireTime = seconds;
    }

    public static void Notification_ScheduleLocal(msdk_LocalNotification notification)
    {
        msdk_LocalNotification copy = new msdk_LocalNotification();
        copy.title = notification.title;
        copy.body = notification.body;
        copy.fireTime = notification.fireTime;
        copy.scheduledAt = DateTime.UtcNow;
        _scheduledNotifications.Add(copy);
    }

    public static void Notification_ReleaseLocal(msdk_LocalNotification notification)
    {
    }

    public static msdk_LocalNotification[] Notification_GetScheculedLocal()
    {
        return _scheduledNotifications.ToArray();
    }

    public static void Notification_CancelAllLocalNotifications()
    {
        _scheduledNotifications.Clear();
    }

    public static void Notification_SendPushNotification(string message, string[] recipients, string title, bool federatedIds)
    {
        msdk_PushNotification push = new msdk_PushNotification();
        push.message = message;
        push.recipients = recipients;
        push.title = title;
        push.federatedIds = federatedIds;
        SentPushNotifications.Add(push);
    }

    #endregion

    #region Store (in-app purchases)

    private static bool _iapInitialised;
    private static msdk_Status _purchaseStatus = msdk_Status.MSDK_NOT_STARTED;
    private static msdk_Status _restoreStatus = msdk_Status.MSDK_NOT_STARTED;
    private static msdk_Transaction _lastTransaction;
    private static int _purchaseCounter;

    /// <summary>The products the store lists; a test may replace them.</summary>
    public static List<msdk_PrimaryStoreItem> StoreItems = DefaultStoreItems();

    private static List<msdk_PrimaryStoreItem> DefaultStoreItems()
    {
        List<msdk_PrimaryStoreItem> items = new List<msdk_PrimaryStoreItem>();
        // the backend store's primary trades: trade id, product id
        items.Add(CreateStoreItem(7423, "starter_pack", "Starter pack", "0.99", "gold_s"));
        return items;
    }

    private static msdk_PrimaryStoreItem CreateStoreItem(uint itemId, string productId, string title, string price, string iconKey)
    {
        msdk_PrimaryStoreItem item = new msdk_PrimaryStoreItem();
        item.itemId = itemId;
        item.storePack.m_productIdentifier = productId;
        item.storePack.m_productType = msdk_ProductType.Consumable;
        item.storePack.m_productStatus = msdk_ProductStatus.Available;
        item.storePack.m_formattedPrice = price;
        item.storePack.m_localizedTitle = title;
        item.args["1"] = "true";
        item.args["2"] = itemId.ToString();
        item.args["3"] = "0";
        item.args["4"] = iconKey;
        return item;
    }

    public static void IAPManager_Initialise()
    {
        _iapInitialised = true;
    }

    public static bool IAPManager_IsInitialised()
    {
        return _iapInitialised;
    }

    public static msdk_PrimaryStoreItem[] PrimaryStore_GetItems()
    {
        return StoreItems.ToArray();
    }

    public static void PrimaryStore_CallPurchase(string productId, string purchaseNumber, int count)
    {
        _purchaseCounter++;
        msdk_Transaction transaction = new msdk_Transaction();
        transaction.productId = productId;
        transaction.purchaseNumber = purchaseNumber;
        transaction.count = count;

        bool known = false;
        for (int i = 0; i < StoreItems.Count; i++)
        {
            if (StoreItems[i].storePack.m_productIdentifier == productId)
            {
                known = true;
            }
        }

        if (!known)
        {
            transaction.status = msdk_TransactionStatus.MSDK_TX_STATUS_FAILED;
            transaction.message = "Unknown product " + productId;
        }
        else if (_payNextPurchase)
        {
            _payNextPurchase = false;
            transaction.status = msdk_TransactionStatus.MSDK_TX_STATUS_SUCCESS;
            transaction.transactionId = "TX-" + _purchaseCounter + "-" + purchaseNumber;
        }
        else
        {
            transaction.status = msdk_TransactionStatus.MSDK_TX_STATUS_FAILED;
            transaction.message = "The purchase was not paid.";
        }

        _lastTransaction = transaction;
        _purchaseStatus = msdk_Status.MSDK_SUCCESS;
    }

    public static msdk_Status PrimaryStore_StatusPurchase()
    {
        return _purchaseStatus;
    }

    public static msdk_Transaction PrimaryStore_ResultPurchase()
    {
        return _lastTransaction;
    }

    public static void PrimaryStore_ReleasePurchase()
    {
        _purchaseStatus = msdk_Status.MSDK_NOT_STARTED;
    }

    public static void PrimaryStore_CallRestore()
    {
        _restoreStatus = msdk_Status.MSDK_SUCCESS;
    }

    public static msdk_Status PrimaryStore_StatusRestore()
    {
        return _restoreStatus;
    }

    public static msdk_Transaction[] PrimaryStore_ResultRestore()
    {
        // consumable products only: nothing is ever restored
        return new msdk_Transaction[0];
    }

    public static void PrimaryStore_ReleaseRestore()
    {
        _restoreStatus = msdk_Status.MSDK_NOT_STARTED;
    }

    #endregion
}
