/*
 * Base MonoBehaviour for menu scenes. On Awake it shows the loading screen and requests three menu
 * asset bundles; it counts successful loads so the menu is initialized, and the bundles released,
 * only once all three have arrived. While enabled it listens for user-count responses, logout
 * detection and connection loss, and a coroutine polls the user count at a fixed interval, pausing
 * while a request is outstanding. Logout and connection loss first close popups and stop any
 * running versus flow. A multiple-login logout or a connection loss then opens a popup whose
 * dismissal calls the subclass's LogoutUser. The versus flow stores match info on a persistent
 * holder object, shows the versus panel, and on launch frees memory and unloads the bundles before
 * loading the game map.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.Localization;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.NetworkClasses;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

namespace Assets.Scripts.Mono.Common
{
    public abstract class MenuManagerBase : MonoBehaviour
    {
        /// <summary>
        /// Seconds waited after each user-count request before the next request may be sent.
        /// </summary>
        private const float UpdateUserCountInterval = 8f;
        /// <summary>
        /// The only logout error code that deletes stored credentials and shows the logged-out
        /// popup.
        /// </summary>
        private const int MultipleLoginErrorCode = 33554481;

        private LoadingScreen _loadingScreen;
        private VersusPanel _versusPanel;
        private bool _loadingUserCount;
        private Coroutine _loadUserCoroutine;
        /// <summary>
        /// Bundle loads not yet completed successfully. MenuBundleLoadedHandler decrements it, and
        /// reaching zero triggers InitializeMenu. A failed load never decrements it, so the menu is
        /// not initialized after any failure.
        /// </summary>
        private int _pendingAssetBundles;

        #region Monobehaviour funcs

        protected virtual void Awake()
        {
            Menu.OnMainmenuLoaded();

            // Must run before ShowLoading, which dereferences _loadingScreen without a null check.
            InitLoadingScreen();
            ShowLoading(true);

            // Matches the three load requests below; each successful callback takes one off.
            _pendingAssetBundles = 3;
            AssetBundleManager.LoadManualAssetBundle(EAssetBundle.menucharacters, MenuBundleLoadedHandler);
            AssetBundleManager.LoadManualAssetBundle(EAssetBundle.menuspritesheets, MenuBundleLoadedHandler);
            AssetBundleManager.LoadManualAssetBundle(EAssetBundle.menuprefabs, MenuBundleLoadedHandler);

            _loadingUserCount = false;
        }

        protected virtual void OnEnable()
        {
            // Paired one-to-one with the removals in OnDisable; overrides must call base in both
            // to keep subscriptions balanced.
            Menu.ClientProfileSession.Profile.LoadUserCountCompleted += PlayersCountReceivedHandler;
            Menu.ClientProfileSession.RegisterLogoutDetectedHandler(LogoutDetectedHandler);
            Connection.Down += ConnectionLostHandler;
        }

        protected virtual void OnDisable()
        {
            Menu.ClientProfileSession.Profile.LoadUserCountCompleted -= PlayersCountReceivedHandler;
            Menu.ClientProfileSession.UnregisterLogoutDetectedHandler(LogoutDetectedHandler);
            Connection.Down -= ConnectionLostHandler;
        }

        #endregion

        #region Init Helpers

        /// <summary>
        /// Runs from MenuBundleLoadedHandler once all bundles are loaded. Overrides should call
        /// base so the versus panel exists before InitVersus or DisplayVersusScreen use it.
        /// </summary>
        protected virtual void InitializeMenu()
        {
            InitVersusPanel();
        }

        private void InitVersusPanel()
        {
            // Load and init the versus panel
            VersusPanel vp = AssetLoadingUtilities.LoadMenuPrefab<VersusPanel>(EMenuPrefab.VersusPanel);
            // The panel starts inactive. Its active state is what OnWillLogout and
            // ConnectionLostHandler check to tell whether a versus is showing.
            _versusPanel = Instantiate(vp);
            if (null != _versusPanel)
                _versusPanel.gameObject.SetActive(false);
        }

        private void InitLoadingScreen()
        {
            _loadingScreen = FindObjectOfType<LoadingScreen>();
        }

        #endregion

        #region Asset Bundle Helpers

        private void ReleaseBundles()
        {
            AssetBundleManager.ReleaseBundle(EAssetBundle.menucharacters);
            AssetBundleManager.ReleaseBundle(EAssetBundle.menuspritesheets);
            AssetBundleManager.ReleaseBundle(EAssetBundle.menuprefabs);
        }

        #endregion

        #region User Count Helpers

        protected void StartLoadUserCoroutine()
        {
            // The handle is kept so StopLoadUserCoroutine can stop this coroutine later.
            _loadUserCoroutine = StartCoroutine(CoUpdatePlayersConnectedCount());
        }

        protected void StopLoadUserCoroutine()
        {
            // Does nothing if polling was never started. The handle is not cleared after stopping.
            if (null != _loadUserCoroutine)
                StopCoroutine(_loadUserCoroutine);
        }

        /// <summary>
        /// Hook for subclasses. It is called only for successful UserCountResponseData responses.
        /// </summary>
        protected virtual void OnUserCountReceived(int playerCount, int matchmakingQueueLength)
        { }

        private void PlayersCountReceivedHandler(object sender, NodeProfileEventArgs nodeProfileEventArgs)
        {
            // Args of another type, or a failed response, are ignored. The flag below is still
            // cleared, so polling resumes either way.
            UserCountResponseData data = nodeProfileEventArgs as UserCountResponseData;

            if (null != data && data.success)
            {
                OnUserCountReceived(data.playerCount, data.matchmakingQueueLength);
            }

            _loadingUserCount = false;
        }

        private void LoadUserCount()
        {
            NodeProfile profile = Menu.ClientProfileSession.Profile;
            // With no profile, or when logged out, nothing is sent and the flag stays false, so
            // the coroutine tries again after the interval.
            if (null != profile && profile.isLoggedIn)
            {
                profile.LoadUserCount();
                _loadingUserCount = true;
            }
        }

        private IEnumerator CoUpdatePlayersConnectedCount()
        {
            while (true)
            {
                // A request is followed by an 8 s wait. If the response has not arrived by then,
                // the loop checks every frame and sends the next request as soon as the handler
                // clears the flag. For example, a response at 10 s means the next request goes out
                // at 10 s, not 16 s.
                if (!_loadingUserCount)
                {
                    LoadUserCount();
                    yield return new WaitForSeconds(UpdateUserCountInterval);
                }
                else
                {
                    yield return null;
                }
            }
        }

        #endregion

        #region Session Helpers

        private void LogoutDetectedHandler(object sender, NodeProfileEventArgs e)
        {
            string description = string.Empty;

            // Other error codes show no popup, so LogoutUser is not reached from this handler for
            // them.
            if (e.errorCode == MultipleLoginErrorCode)
            {
                //Occurs when a multiple login error is received
                description = Strings.Get(StringID.MESSAGE_DESC_LOGGED_OUT);
                AutoLogin.DeleteCredentials();
            }
            
            // Runs before the popup opens, so KickAllInstances does not close the popup created
            // below.
            OnWillLogout();

            if (!string.IsNullOrEmpty(description))
            {
                GenericPopup popup = GenericPopup.OpenPopup(Strings.Get(StringID.MESSAGE_TITLE_LOGOUT), description, EPopupType.Alert);
                popup.SetDismissAction(LogoutDetectedConfirmationHandler, Strings.Get(StringID.GENERAL_BTN_OK));
            }
        }

        private void LogoutDetectedConfirmationHandler()
        {
            SoundManager.Instance.PlaySound(GameSound.UIMainButton);
            LogoutUser(false);
        }

        protected void ConnectionLostHandler(object sender, EventArgs e)
        {
            // While the versus panel is visible and the game is handled remotely, a connection
            // drop neither logs out nor shows a popup.
            if (null != _versusPanel && _versusPanel.gameObject.activeSelf && Menu.IsGameHandledRemotely())
                return;

            OnWillLogout();

            GenericPopup popup = GenericPopup.OpenPopup("Connection lost", "You've lost your connection", EPopupType.Alert);
            popup.SetDismissAction(ConnectionLostConfirmationHandler, Strings.Get(StringID.GENERAL_BTN_OK));
        }

        private void ConnectionLostConfirmationHandler()
        {
            LogoutUser(false);
        }

        /// <summary>
        /// Both confirmation handlers in this class pass false.
        /// </summary>
        protected abstract void LogoutUser(bool clearForm);

        protected virtual void OnWillLogout()
        {
            // Closes every open popup so the logout popup opened afterwards is the only one left.
            GenericPopup.KickAllInstances();

            if (null != _versusPanel && _versusPanel.gameObject.activeSelf)
            {
                StopVersusFlow();
            }
        }

        #endregion

        #region Versus Helpers

        protected void DisplaySoloVersusPanel(MatchInfo matchInfo, bool displayFury)
        {
            InitVersus(matchInfo);
            DisplayVersusScreen(displayFury);
        }

        /// <summary>
        /// Requires InitializeMenu to have run, since _versusPanel is used unchecked. Each call
        /// adds another persistent MatchInfoHolder object.
        /// </summary>
        protected void InitVersus(MatchInfo matchInfo)
        {
            GenerateMatchInfoHolder(matchInfo);
            _versusPanel.Init(matchInfo);
        }

        protected void DisplayVersusScreen(bool displayFury)
        {
            // The panel calls LaunchGameHandler to start the match and AbortGameHandler if it
            // aborts.
            _versusPanel.Display(displayFury, LaunchGameHandler, AbortGameHandler);
        }

        protected void DisplayVersusPanelForTutorial()
        {
            // Builds tutorial match info with a bot opponent and fixed rank and position values.
            MatchInfo matchInfo = new MatchInfo();
            {
                matchInfo.LocalPlayerName = Menu.PlayerName;
                matchInfo.LocalPlayerCharacterClass = Menu.Tutorial.PlayerClassType;
                matchInfo.OpponentName = Menu.Tutorial.OpponentName;
                matchInfo.OpponentCharacterClass = Menu.Tutorial.OpponentClassType;
                matchInfo.OpponentDeckId = Menu.OpponentDeckId;

                // Parameters specific for singular/tutorial
                matchInfo.OpponentType = "bot";
                matchInfo.OpponentRank = 1;
                matchInfo.OpponentPosition = 999999;
                matchInfo.Arena = Menu.Tutorial.Arena;
                matchInfo.IsTutorial = true;
            }

            DisplaySoloVersusPanel(matchInfo, false);
        }

        protected virtual void StopVersusFlow()
        {
            if (null != _versusPanel)
                _versusPanel.StopVersus();

            // Release vs screen data
            MatchInfoHolder comp = FindObjectOfType<MatchInfoHolder>();
            // FindObjectOfType returns a single holder, so only one is destroyed per call.
            if (null != comp)
                Destroy(comp.gameObject);
        }

        private void GenerateMatchInfoHolder(MatchInfo matchInfo)
        {
            GameObject go = new GameObject("MatchInfoHolder");
            // Keeps the match info alive across the scene load started by Menu.LaunchGameMap.
            DontDestroyOnLoad(go);
            MatchInfoHolder comp = go.AddComponent<MatchInfoHolder>();
            comp.Info = matchInfo;
        }

        #endregion

        #region Setup/loading Helpers

        protected void RegisterLoadingBackButtonClickedEvent(UnityAction handler)
        {
            _loadingScreen.RegisterBackButtonClickedEvent(handler);
        }

        protected void ShowLoading(bool on)
        {
            // Called from Awake, so a LoadingScreen must already exist in the scene.
            _loadingScreen.Show(on);
            // The button press to join a multiplayer/tutorial game will start a loading screen
            // before we receive the go from server to start.
            // This can let us have a handle on getting back to previous state. So we block access
            // to the back button
            if (on)
            {
                // Blocking the Android back key stops a join in progress from being backed out of
                // before the server responds.
                MsdkHandler.Instance.DisableAndroidBackKey();
            }
            else
            {
                MsdkHandler.Instance.EnableAndroidBackKey();
            }
        }

        protected void ShowLoadingBackButton(bool on)
        {
            _loadingScreen.ActivateBackButton(on);
        }

        protected void ShowLoadingMessage(string message)
        {
            _loadingScreen.ShowWaitingMessage(message, Color.white);
        }

        protected void HideLoadingMessage()
        {
            _loadingScreen.ShowDefaultWaitingMessage();
        }

        protected virtual void ReleaseMemory()
        {
            // Destroys the VersusPanel component only, not its GameObject.
            DestroyImmediate(_versusPanel);
        }

        #endregion

        #region Asset Callbacks

        protected void MenuBundleLoadedHandler(LoadAssetBundleCallbackArgs args)
        {
            if (args.Error)
            {
                // On failure the counter is not decremented, and the popup's dismissal runs
                // StopVersusFlow.
                Debug.LogErrorFormat("Cannot load the bundle {0}!", args.BundleName);
                // We don't expect this to happen because bundles are build with the game data.
                GenericPopup popup = GenericPopup.OpenPopupError(Strings.Get(
                    StringID.MESSAGE_ERROR_FAIL_TO_LOAD_RESSOURCE));
                popup.SetDismissAction(StopVersusFlow, Strings.Get(StringID.GENERAL_BTN_OK));
            }
            else
            {
                _pendingAssetBundles--;
                if (_pendingAssetBundles == 0)
                {
                    Debug.Log("All asset bundles for the menu are loaded.");
                    InitializeMenu();
                    // Released only after InitializeMenu has had the chance to load what it needs
                    // from them.
                    ReleaseBundles();
                }
            }
        }

        #endregion

        #region Launch Helpers

        private void LaunchGameHandler()
        {
            DeckHolder deck = DeckManager.Default.LocalPlayerDeck;
            // The deck is recorded as last used before the panel is hidden and loading begins.
            Menu.ClientProfileSession.SetLastUsedDeck(deck.Id, deck.Class);
            _versusPanel.gameObject.SetActive(false);
            ShowLoading(true);

            StartCoroutine(LaunchGameCoroutine());
        }

        private void AbortGameHandler()
        {
            Debug.LogWarning("The connection was dropped during the versus screen.");
            GenericPopup popup = GenericPopup.OpenPopupError(Strings.Get(StringID.ERROR_DESC_CONNECTION_LOST));
            popup.SetDismissAction(StopVersusFlow, Strings.Get(StringID.GENERAL_BTN_OK));
        }

        private IEnumerator LaunchGameCoroutine()
        {
            // Release memory as much as we can before launching the level.
            ReleaseMemory();
            Resources.UnloadUnusedAssets();
            // Lets a frame pass after the unload request before the bundles are unloaded.
            yield return null;

            // Unloading assetbundle has a latency. We wait to ensure that the bundle will be properly unloaded.
            AssetBundleManager.UnloadAssetBundle(EAssetBundle.menuspritesheets);
            AssetBundleManager.UnloadAssetBundle(EAssetBundle.menucharacters);
            AssetBundleManager.UnloadAssetBundle(EAssetBundle.menuprefabs);
            // Waiting until the end of the frame gives the bundle unloads time to finish before
            // the map loads.
            yield return new WaitForEndOfFrame();

            Menu.LaunchGameMap();
        }

        #endregion
    }
}
