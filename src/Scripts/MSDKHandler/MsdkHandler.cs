using System;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;
using Assets.Scripts;
using Assets.Scripts.Mono;
using Assets.Scripts.NetworkClasses;
using UnityEngine;

public class MsdkHandler : MonoBehaviour
{
    public enum MsdkState
    {
        NotInitialized,
        Idle,
        ConnectingToService,
    }

    public delegate void delegate_LoginCompletedCallback(bool isSuccess, MSDK.msdk_UserInfo userInfo);
    public delegate void delegate_PlaygroundLoginDone(PlaygroundLoginData loginData);
    public delegate void delegate_SilentLoginDone(SilentLoginData loginData);
    public delegate void delegate_FetchVallaraTicketCompletedCallback(bool isSuccess, string userName, string vallaraId, string vallaraTicket);
    
    private static MsdkHandler instance = null;

    public static MsdkHandler Instance
    {
        get
        {
            if (instance == null)
            {
                MsdkSettings settings = Resources.Load("MsdkSettings") as MsdkSettings;

                if (settings != null && settings.IsValid)
                {
                    GameObject go = new GameObject("MsdkHandler");

                    if (go != null)
                    {
                        instance = go.AddComponent<MsdkHandler>();

                        if(instance != null)
                        {
                            instance.MsdkSqliteKey = settings.MsdkSqliteKey;
                            instance.AndroidPublicKey = settings.AndroidPublicKey;
                            instance.MsdkLogLevel = settings.MsdkLogLevel;
                            instance.MsdkMode = settings.MsdkMode;
                            instance.ValdeMexProductId = settings.ValdemexProductId;
                            DontDestroyOnLoad(go);
                        }
                    }
                }
            }

            return instance;
        }
    }

    /// <summary>
    /// Call this method in the start() method of your entry point
    /// this creates the MsdkHandler instance, which you can then access via MsdkHandler.Instance .. 
    /// </summary>
    public static void Initialize()
    {
        if (Instance == null)
        {
            Debug.Log("Unable to initialize Msdk. Msdk might be disabled for this platform or the app is closing.");
        }
    }

    void Awake()
    {
#if UNITY_ANDROID
        AndroidJavaClass clsRuntime = new AndroidJavaClass("java.lang.Runtime");
        AndroidJavaObject objRuntime = clsRuntime.CallStatic<AndroidJavaObject>("getRuntime");
        objRuntime.Call("loadLibrary", "simpleEAL");

        // explict loadLibrary calls needed to workaround issue with ubiservices native lib loading currently caused
        // by libmobilesdk expecting jni methods from ubiservices to be present in libmobilesdk (separate binary)
        objRuntime.Call("loadLibrary","ubiservices");
        objRuntime.Call("loadLibrary", "mobilesdk");
#endif
    }

    public enum HoustonEnv
    {
        DEV,
        PROD

    }
    private const string UBISERVICES_BUILDID_UAT = "rcg_uat";
    private const string UBISERVICES_BUILDID_PROD = "rcg_prod";

    private AutoConnectHandler _autoConnectHandler;

    // Facebook support
    public bool EnableFacebook;
    private FacebookHandler _facebookHandler;

    public bool EnableFlurryAnalytics;
    private FlurryAnalyticsHandler flurryHandler;

    // GameCenter support
    public bool EnableGameCenter;
    public GameCenterHandler gameCenterHandler;

    // GameServices support
    public bool EnableGameServices;
    public GameServicesHandler gameServicesHandler;

    // AndroidBackButton support
    private AndroidBackButtonHandler androidBackKeyHandler;

    // LocalNotification support
    public bool EnableLocalNotification;
    LocalNotificationHandler localNotificationHandler;

    public string MsdkSqliteKey = string.Empty;
    public string AndroidPublicKey = string.Empty;

    public MSDK.msdk_Mode MsdkMode = MSDK.msdk_Mode.MSDK_MODE_RELEASE;
    public MSDK.msdk_LogLevel MsdkLogLevel = MSDK.msdk_LogLevel.MSDK_LOG_LEVEL_FATAL;

    public int ValdeMexProductId;

    public HoustonEnv houstonEnv = HoustonEnv.PROD;

    private void InitializeAutoConnectHandler(MsdkSettings msdkSettings)
    {
        if (msdkSettings.EnableFacebook)
        {
            _autoConnectHandler = CreateNewHandler<AutoConnectHandler>();
        }
    }

    public void AttemptAutoConnect(Action<bool> callback)
    {
        if (_autoConnectHandler != null)
        {
            _autoConnectHandler.Attempt(callback);
        }
    }

    protected void InitializeFacebookHandler(MsdkSettings settings)
    {
        EnableFacebook = settings.EnableFacebook;

        if (EnableFacebook)
        {
            _facebookHandler = CreateNewHandler<FacebookHandler>();
        }
    }

    public void LoginToFacebook(delegate_LoginCompletedCallback onLoginCompleted)
    {
        if (EnableFacebook && _facebookHandler != null)
        {
            _facebookHandler.LoginCompletedCallback = onLoginCompleted;
            _facebookHandler.LoginToService();
        }
        else if(onLoginCompleted != null)
        {
            onLoginCompleted(false, new MSDK.msdk_UserInfo());
        }
    }

    public void LogoutFromFacebook()
    {
        if (EnableFacebook && _facebookHandler != null)
        {
            _facebookHandler.LogoutFromService();
        }
    }

    public bool IsFacebookLoggedIn()
    {
        if (EnableFacebook && _facebookHandler != null)
        {
            return _facebookHandler.IsConnectedToService();
        }
        
        return false;
    }

    public string FacebookUserName
    {
        get
        {
            if(EnableFacebook && _facebookHandler != null)
            {
                return _facebookHandler.UserName;
            }

            return string.Empty;
        }
    }

    public string LoggedFacebookId
    {
        get
        {
            if (EnableFacebook && _facebookHandler != null && IsFacebookLoggedIn())
            {
                return _facebookHandler.FacebookId;
            }

            return null;
        }
    }

    public void InitFacebookData()
    {
        if (EnableFacebook && _facebookHandler != null)
        {
            _facebookHandler.InitFacebookData();
        }
    }

    public void FacebookPostStoryToWall(string p_action, string p_objectType, string p_title, string p_imageURL, string p_launchURL, string p_description, Dictionary<string, List<string>> p_properties, bool isExplicit = false)
    {
        if (EnableFacebook && _facebookHandler != null)
        {
            _facebookHandler.StartCoroutine(_facebookHandler.PostStoryToFacebook(p_action, p_objectType, p_title, p_imageURL, p_launchURL, p_description, p_properties, isExplicit ? MSDK.MSDK_TRUE : MSDK.MSDK_FALSE));
        }
    }
    
    public void GetFacebookFriends(Action<FacebookGetFriendsResult> callback) {
        if (EnableFacebook) {
            _socialFriendHandler.GetFacebookFriendsList(callback);
        }
    }

    public delegate void GetFacebookFriendDelegate(FacebookGetFriendsResult facebookGetFriendsResult);
    
    public void FacebookPostLinkToWall(string url)
    {
        if (EnableFacebook && _facebookHandler != null)
        {
            _facebookHandler.StartCoroutine(_facebookHandler.PostLinkToFacebook(url));
        }
    }

    public void FacebookPostLocalImageToWall(string url)
    {
        if (EnableFacebook && _facebookHandler != null)
        {
            _facebookHandler.StartCoroutine(_facebookHandler.PostImageToFacebook(url));
        }
    }

    protected void InitializeFlurryAnalyticsHandler(MsdkSettings settings)
    {
        EnableFlurryAnalytics = settings.EnableFlurryAnalytics;

        if (EnableFlurryAnalytics)
        {
            flurryHandler = CreateNewHandler<FlurryAnalyticsHandler>();
        }
    }

    public void FlurrySendEvent(string eventName, Dictionary<string, string> keys)
    {
        if (EnableFlurryAnalytics && flurryHandler != null)
        {
            flurryHandler.sendFlurryEvent(eventName, keys);
        }
    }

    public void FlurrySendStartSessionEvent(StartSessionTrackingData data)
    {
        if (EnableFlurryAnalytics && flurryHandler != null)
        {
            flurryHandler.SendStartSessionEvent(data);
        }
    }

    public void FlurrySendEndSessionEvent(EndSessionTrackingData data)
    {
        if (EnableFlurryAnalytics && flurryHandler != null)
        {
            flurryHandler.SendEndSessionEvent(data);
        }
    }
    
    public void FlurrySendIAPEvent(IAPTrackingData data)
    {
        if (EnableFlurryAnalytics && flurryHandler != null)
        {
            flurryHandler.SendIAPEvent(data);
        }
    }

    public void FlurryOnSessionEnd(UnityEngine.Events.UnityAction action)
    {
        if (EnableFlurryAnalytics && flurryHandler != null)
        {
            flurryHandler.SetFlurryOnSessionEnd(action);
        }
    }

    public void FlurryOnSessionResume(UnityEngine.Events.UnityAction action)
    {
        if (EnableFlurryAnalytics && flurryHandler != null)
        {
            flurryHandler.SetFlurryOnSessionResume(action);
        }
    }

    public int FlurrySessionDuration()
    {
        if (EnableFlurryAnalytics && flurryHandler != null)
        {
            return flurryHandler.Duration;
        }

        return 0;
    }

    private void InitializeGameCenterHandler(MsdkSettings settings)
    {
        EnableGameCenter = settings.EnableGameCenter;

        if (EnableGameCenter)
        {
            gameCenterHandler = CreateNewHandler<GameCenterHandler>();
        }
    }

    private void InitializeGameServicesHandler(MsdkSettings settings)
    {
        EnableGameServices = settings.EnableGameServices;

        if (EnableGameServices)
        {
            gameServicesHandler = CreateNewHandler<GameServicesHandler>();
        }
    }

    private void InitializeAndroidBackKeyHandler()
    {
        if (androidBackKeyHandler == null)
        { 
            androidBackKeyHandler = CreateNewHandler<AndroidBackButtonHandler>();
        }
    }

    public void SetQuitConfirmationPopupHandler(UnityEngine.Events.UnityAction quitConfirmationHander)
    {
        if (androidBackKeyHandler != null)
        {
            androidBackKeyHandler.SetQuitConfirmationHandler(quitConfirmationHander);
        }
    }

    public void PushAndroidBackKeyListner(UnityEngine.Events.UnityAction backKeyListner, bool isPopImmediately = false)
    {
        if (androidBackKeyHandler != null)
        {
            androidBackKeyHandler.PushAndroidBackKeyListner(backKeyListner,isPopImmediately);
        }
    }

    public void PopAndroidBackKeyListner()
    {
        if (androidBackKeyHandler != null)
        {
            androidBackKeyHandler.PopAndroidBackKeyListner();
        }
    }
    public void PopAllAndroidBackKeyListners()
    {
        if (androidBackKeyHandler != null)
        {
            androidBackKeyHandler.PopAllAndroidBackKeyListners();
        }
    }
    public void EnableAndroidBackKey()
    {
        if (androidBackKeyHandler != null)
        {
            androidBackKeyHandler.EnableBackKey();
        }
    }
    public void DisableAndroidBackKey()
    {
        if (androidBackKeyHandler != null)
        {
            androidBackKeyHandler.DisableBackKey();
        }
    }
    public void PopAllAndroidBackKeyListnersAndDisable()
    {
        if (androidBackKeyHandler != null)
        {
            androidBackKeyHandler.PopAllAndroidBackKeyListners();
            androidBackKeyHandler.DisableBackKey();
        }
    }

    protected void InitializeLocalNotification(MsdkSettings settings)
    {
        EnableLocalNotification = settings.EnableLocalNotification;
        if (EnableLocalNotification)
            localNotificationHandler = CreateNewHandler<LocalNotificationHandler>();
    }

    public void CreateLocalNotification(string title, string messageToShow, int seconds, int minutes = 0, int hours = 0)
    {
        if (!NotificationFeatureIsActive())
            return;
        uint totalSec = Convert.ToUInt32(hours * 60 * 60) + Convert.ToUInt32(minutes * 60) + Convert.ToUInt32(seconds);
        localNotificationHandler.SetLocalNotification(title, messageToShow, totalSec);
    }

    public void RegisterForNotifications()
    {
        if (!NotificationFeatureIsActive())
            return;

        localNotificationHandler.RegisterForNotification();
    }
    
    public int CancelAllLocalNotifications()
    {
        if (!NotificationFeatureIsActive())
            return -1;
        return localNotificationHandler.CancelAllLocalNotifications();
    }

    private bool NotificationFeatureIsActive()
    {
        return EnableLocalNotification && localNotificationHandler != null;
    }

    // Ubiservices BuildId
    public string retrieveUbiservicesBuildId()
    {
        string buildId = UBISERVICES_BUILDID_PROD;
        List<ServiceInstance> services = ServerDirectory.CurrentFarm.GetServiceInstances("ubiservices");
        foreach(ServiceInstance service in services)
        {
            string lowerCaseURL = service.URL.ToLower();
            if (lowerCaseURL.Contains("uat"))
            {
                buildId = UBISERVICES_BUILDID_UAT;
            }
        }
        return buildId;
    }

    public bool IsMsdkInitDone {get; set;}

    public delegate void CallAfterMsdkInit();
    public delegate void CallBeforeMsdkInit();

    private List<CallBeforeMsdkInit> _callBeforeMsdkInit;
    private List<CallAfterMsdkInit> _callAfterMsdkInit;

    public CallAfterMsdkInit Add_CallAfterMsdkInit
    {
        set
        {
            if(_callAfterMsdkInit == null)
            {
                _callAfterMsdkInit = new List<CallAfterMsdkInit>();
            }

            _callAfterMsdkInit.Add(value);
        }
    }

    public CallBeforeMsdkInit Add_CallBeforeMsdkInit
    {
        set
        {
            if (_callBeforeMsdkInit == null)
            {
                _callBeforeMsdkInit = new List<CallBeforeMsdkInit>();
            }

            _callBeforeMsdkInit.Add(value);
        }
    }

    public MsdkState msdkState = MsdkState.NotInitialized;

    private void Start()
    {
        IsMsdkInitDone = false;
        MsdkLogger.IsMsdkActive = true;

        msdkState = MsdkState.NotInitialized;
        // make sure the server directory exists
        StartCoroutine(WaitForServerDirectory());
    }

    private void RetrieveHoustonEnvironment()
    {

        List<ServiceInstance> services = ServerDirectory.CurrentFarm.GetServiceInstances("ubiservices");
        houstonEnv = HoustonEnv.PROD;
        foreach (var service in services)
        {
            if (service.URL.ToLower().Contains("uat"))
            {
                houstonEnv = HoustonEnv.DEV;
            }
        }

        switch (houstonEnv)
        {
            case HoustonEnv.DEV:
                DynamicStore.houstonEnv = "dev";
                break;
            case HoustonEnv.PROD:
                DynamicStore.houstonEnv = "prod";
                break;
        }
    }
    
    IEnumerator WaitForServerDirectory()
    {
        while(ServerDirectory.IsReady == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        RetrieveHoustonEnvironment();
        if (Config.getCurrent().enableFPSMonitorForAll || houstonEnv == HoustonEnv.DEV)
        {
            FPSInfo.StartMonitoring();
        }


        // now let everything else initialize before calling MSDK
        yield return new WaitForEndOfFrame();
        
        MsdkSettings settings = Resources.Load("MsdkSettings") as MsdkSettings;
        EnableMsdkHandlers(settings);

        yield return new WaitForEndOfFrame();
        
        BeforeMsdkInit();
        
        MsdkInit();
    }

    private void BeforeMsdkInit()
    {
        if (_callBeforeMsdkInit != null)
        {
            for(int i = 0; i < _callBeforeMsdkInit.Count; i++)
            {
                _callBeforeMsdkInit[i]();
            }
        }
    }

    private void AfterMsdkInit()
    {
        if (_callAfterMsdkInit != null)
        {
            foreach (CallAfterMsdkInit call in _callAfterMsdkInit)
            {
                call();
            }
        }
        
        CreateNewHandler<TestRCGFacebookShare>();

        MATWrapper.GetInstance().StartMAT();
    }

#if UNITY_ANDROID
    public static AndroidJavaObject GetCurrentActivity() {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        return unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
    }
#endif


    public string GetGameConfigURL()
    {
		string url = "https://";
		if(houstonEnv == HoustonEnv.DEV){
			url += System.Text.Encoding.UTF8.GetString(System.Convert.FromBase64String("ZGV2Lg=="));	
		}
		url += "gamecfg-mob.config.example/";
        return url;
    }


    public void SetupUbiservices()
    {
        #if UNITY_ANDROID
        string authorizedSeason = "1";

        string customConfigJson = "{\"clVersion\": \"" + BuildInfo.VERSION + "\", \"season\": " + authorizedSeason + ", \"deviceId\": \"" + MSDK.DeviceUDID() + "\"}";
        
        MSDK.Ubiservices_ConfigureSDK(retrieveUbiservicesBuildId(), "SoftLaunch", customConfigJson);
        #endif
    }

    private void MsdkInit()
    {
#if UNITY_ANDROID
        MSDK.msdk_InitializationFields initializationFields = new MSDK.msdk_InitializationFields();
        MSDK.InitializationFields_Init(initializationFields);
        
        initializationFields.minLogLevel = Convert.ToUInt32(MsdkLogLevel);
        initializationFields.mode = MsdkMode;
        initializationFields.sqliteKey = MsdkSqliteKey;
        
        MsdkLogger.LogDebugMsg(string.Empty, "MsdkSqliteKey configured");
        
        initializationFields.googlePlayDeveloperPublicKey = AndroidPublicKey;

        AndroidJavaObject activity = MsdkHandler.GetCurrentActivity();
        initializationFields.vm = System.IntPtr.Zero;
        initializationFields.androidActivity = AndroidJNI.NewGlobalRef(activity.GetRawObject());
        
        MSDK.msdk_Init(initializationFields);
        
        StartCoroutine(AwaitInitCompletion());
#endif
    }

    private IEnumerator AwaitInitCompletion()
    {
        MsdkLogger.LogDebugMsg(string.Empty, "Msdk Init Await Status");

        while (MSDK.msdk_StatusInit() == MSDK.msdk_Status.MSDK_PENDING)
        {
            yield return null;
        }
        
        MSDK.msdk_Status status = MSDK.msdk_StatusInit();
        switch (status)
        {
            case MSDK.msdk_Status.MSDK_SUCCESS:
                MsdkLogger.LogDebugMsg(string.Empty, "Init Done");
                IsMsdkInitDone = true;
                msdkState = MsdkState.Idle;
                AfterMsdkInit();
                break;
            default:
                MsdkLogger.LogError(string.Empty, "Init Failed : " + status.ToString());
                break;
        }
    }

    protected void EnableMsdkHandlers(MsdkSettings settings)
    {
        InitializePlaygroundHandler();
        InitializeSilentLoginHandler(settings);
        
        InitializeAutoConnectHandler(settings);
        InitializeFacebookHandler(settings);

        InitializeGameCenterHandler(settings);
        InitializeGameServicesHandler(settings);
        InitializeSocialFriendHandler(settings);
        InitializeLocalNotification(settings);
        InitializePushNotification(settings);

        InitializeAndroidBackKeyHandler();

        InitializeFlurryAnalyticsHandler(settings);
        InitialiseReviewReminder(settings);

        InAppPurchasesHandler.Instance.InitializeInAppPurchases();
    }

    public T CreateNewHandler<T>() where T : Component
    {
        if(gameObject.GetComponent<T>() == null)
        {
            gameObject.AddComponent<T>();
        }

        return gameObject.GetComponent<T>();
    }

    public static string CalculateMD5Hash(string input)
    {
        // step 1, calculate MD5 hash from input
        MD5 md5 = System.Security.Cryptography.MD5.Create();
        byte[] inputBytes = System.Text.Encoding.ASCII.GetBytes(input);
        byte[] hash = md5.ComputeHash(inputBytes);

        // step 2, convert byte array to hex string
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            sb.Append(hash[i].ToString("X2"));
        }
        return sb.ToString();
    }
    
    protected PlaygroundHandler playgroundHandler;
    
    public void InitializePlaygroundHandler()
    {
        PlaygroundSettings settings = Resources.Load("PlaygroundSettings") as PlaygroundSettings;

        GameObject handlerRootGameObject = new GameObject("Playground");
        DontDestroyOnLoad(handlerRootGameObject);
        
        handlerRootGameObject.SetActive(false);

        PlaygroundInitializer playgroundInitializer = handlerRootGameObject.AddComponent<PlaygroundInitializer>();

        // Playground application IDs
        playgroundInitializer.applicationIdIOS = "YOUR_PLAYGROUND_APP_ID_IOS";
        playgroundInitializer.applicationIdAndroid = "YOUR_PLAYGROUND_APP_ID_ANDROID";
        playgroundInitializer.applicationIdWinPhone = string.Empty;
        playgroundInitializer.applicationIdEditor = "YOUR_PLAYGROUND_APP_ID_EDITOR";

        playgroundInitializer.buildId = retrieveUbiservicesBuildId();
        
        playgroundInitializer.highlightColor = settings.highlightColor;
        playgroundInitializer.useDevForFirstParty = settings.useDevForFirstParty;
        playgroundInitializer.facebookAppId = settings.facebookAppId;
        playgroundInitializer.uplayEmailEditor = settings.uplayEmailEditor;
        playgroundInitializer.uplayPasswordEditor = settings.uplayPasswordEditor;
        playgroundInitializer.blurMethod = PlaygroundInitializer.BlurMethod.NativeAlgorithm;
        
        handlerRootGameObject.SetActive(true);


        if (playgroundInitializer.buildId != UBISERVICES_BUILDID_PROD)
        {
            MsdkLogger.LogDebugMsg("Playground", "Using the UAT environment for Ubiservices.");
        }
        else
        {
            MsdkLogger.LogDebugMsg("Playground", "Using the PROD environment for Ubiservices.");
        }

        playgroundHandler = CreateNewHandler<PlaygroundHandler>();
        playgroundHandler._playgroundInitializer = playgroundInitializer;
    }

    public event Action PlaygroundDataChanged;

    public void InvokePlaygroundDataChanged()
    {
        if (PlaygroundDataChanged != null)
        {
            PlaygroundDataChanged();
        }
    }

    public void LoginToPlayground(bool useFacebookOnly, delegate_PlaygroundLoginDone onLoginCompleted)
    {
        Debug.Log("FB_MIGRATION_TEST [8] LoginToPlayground useFacebookOnly=" + useFacebookOnly);
        if (playgroundHandler != null)
        {
            playgroundHandler.LaunchAuthentication(useFacebookOnly, onLoginCompleted);
        }
    }

    public void LogoutFromPlayground()
    {
        if (playgroundHandler != null)
        {
            playgroundHandler.Logout();
        }
    }

    public bool isPlaygroundLoggedIn()
    {
        if (playgroundHandler != null)
        {
            return playgroundHandler.isLoggedIn;
        }
        return false;
    }

    public PlaygroundLoginData GetPlaygroundLoginData()
    {
        if(playgroundHandler != null)
        {
            return playgroundHandler.GetLoginData();
        }

        return null;
    }

    // Push Notification
    [SerializeField]
    public bool EnablePushNotification;
    PushNotificationHandler pushNotificationHandler;

    protected void InitializePushNotification(MsdkSettings settings)
    {
        EnablePushNotification = settings.EnablePushNotification;

        if (EnablePushNotification)
        {
            pushNotificationHandler = CreateNewHandler<PushNotificationHandler>();
        }
    }

    public void SendNotificationToOtherPlayers(string message, string[] deviceIds, string title = "")
    {
        if(EnablePushNotification && pushNotificationHandler != null)
        {
            pushNotificationHandler.SendPushNotificationToPlayers(message, deviceIds, title, false);
        }
    }

    public void SendNotificationToOtherPlayers(string[] federatedIds, string message, string title = "")
    {
        if (EnablePushNotification && pushNotificationHandler != null)
        {
            pushNotificationHandler.SendPushNotificationToPlayers(message, federatedIds, title, true);
        }
    }

    // Review Reminder support
    public bool EnableReviewReminder;
    ReviewReminderHandler reviewReminderHandler;

    protected void InitialiseReviewReminder(MsdkSettings settings)
    {
        EnableReviewReminder = settings.EnableReviewReminder;

        if (EnableReviewReminder)
        {
            reviewReminderHandler = CreateNewHandler<ReviewReminderHandler>();
        }

        if (reviewReminderHandler != null)
        {
            reviewReminderHandler.isAmazonAppStore = settings.IsAmazonAppStore;
            reviewReminderHandler.RateAppURL_Android = settings.RateAppURL_Android;
            reviewReminderHandler.RateAppURL_IOS = settings.RateAppURL_IOS;
        }
    }

    public void StopAskingForReview()
    {
        if(EnableReviewReminder && reviewReminderHandler != null)
        {
            reviewReminderHandler.StopAskingForReview();
        }
    }

    public void ShowRateAndReview()
    {
        if (EnableReviewReminder && reviewReminderHandler != null)
        {
            reviewReminderHandler.ShowRateAndReview();
        }
    }

    public bool ShouldAskForReview
    {
        get
        {
            if (EnableReviewReminder && reviewReminderHandler != null)
            {
                return reviewReminderHandler.ShouldAskForReview;
            }
            
            return false;
        }
    }

    public void AskForReviewLater()
    {
        if (EnableReviewReminder && reviewReminderHandler != null)
        {
            reviewReminderHandler.RescheduleTheReviewReminder();
        }
    }

    public void SetPreviousGameResult(bool hasWon)
    {
        if (EnableReviewReminder && reviewReminderHandler != null)
        {
            reviewReminderHandler.SetPreviousGameResult(hasWon);
        }
    }
    
    protected void InitializeSilentLoginHandler(MsdkSettings settings)
    {
        EnableSilentLogin = settings.EnableSilentLogin;

        if (EnableSilentLogin)
        {
            silentLoginHandler = CreateNewHandler<SilentLoginHandler>();
        }
    }

    public bool EnableSilentLogin;
    SilentLoginHandler silentLoginHandler;

    delegate_SilentLoginDone _onSilentLoginDone = null;

    public delegate_SilentLoginDone OnSilentLoginDone
    {
        set
        {
            _onSilentLoginDone = value;
            Call_OnSilentLoginDone();
        }
    }

    public void Call_OnSilentLoginDone()
	{
        if (_onSilentLoginDone != null && silentLoginHandler != null)
        {
            if (silentLoginHandler.isLoggedIn)
			{
            	_onSilentLoginDone(silentLoginHandler.GetLoginData());
			}
        }
    }

    public bool isSilentlyLoggedIn()
    {
        if (silentLoginHandler != null)
        {
            return silentLoginHandler.isLoggedIn;
        }
        return false;
    }

    public SilentLoginData GetSilentLoginData()
    {
        if (silentLoginHandler != null)
        {
            return silentLoginHandler.GetLoginData();
        }
        return null;
    }

    SocialFriendHandler _socialFriendHandler;

    public void InitializeSocialFriendHandler (MsdkSettings msdkSettings)
    {
        if (msdkSettings.EnableFacebook) {
            _socialFriendHandler = CreateNewHandler<SocialFriendHandler>();
        }
    }
}
