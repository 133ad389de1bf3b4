using System;
using System.IO;
using System.Linq;
using Assets.Scripts;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.Popups;
using Assets.Scripts.Mono.Menus.RightBodies;
using Assets.Scripts.NetworkClasses;
using Backend;
using Boot;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    // The mobile SDK layer as the start runs it: the shipped MsdkSettings (placeholder keys), MsdkHandler made by the
    // profile session at start-up, its handlers enabled and its init run once the server directory is ready. The SDK
    // itself is the stand-in (stubs/MSDK.cs, stubs/Playground.cs).
    public class MsdkTests : ProfileTest
    {
        public MsdkTests()
        {
            MSDK.Reset();
            PlaygroundInitializer.SignOutAccount();
        }

        public override void Dispose()
        {
            MSDK.Reset();
            PlaygroundInitializer.SignOutAccount();
            base.Dispose();
        }

        private static MsdkHandler StartWithMsdk()
        {
            RunBootFlow();
            Assert.IsType<ProfileSessionWithMSDK>(Session);
            Assert.True(StepUntil(delegate { return MsdkHandler.Instance.IsMsdkInitDone && MsdkHandler.Instance.isSilentlyLoggedIn(); }), "the MSDK init did not complete");
            return MsdkHandler.Instance;
        }

        private static PlaygroundLoginData LoginToPlayground(MsdkHandler msdk)
        {
            PlaygroundLoginData loginData = null;
            msdk.LoginToPlayground(false, delegate (PlaygroundLoginData data) { loginData = data; });
            Assert.True(StepUntil(delegate { return loginData != null; }));
            return loginData;
        }

        [Fact]
        public void DismissingAFailedStepsPopupClosesItAndRunsTheBootFlowAgain()
        {
            BootScene scene = BootScene.Build();
            Backend.BundleCheckInMaintenance = true;
            try
            {
                Assert.False(scene.Run(Timeout, null));
            }
            finally
            {
                Backend.BundleCheckInMaintenance = false;
            }
            GenericPopup popup = UnityEngine.Object.FindObjectOfType<GenericPopup>();

            ((Button)MatchScene.GetField(popup, "_dismissButton")).onClick.Invoke();
            BootScene.StepFrame();

            Assert.Null(UnityEngine.Object.FindObjectOfType<GenericPopup>());
            Assert.True(scene.Run(Timeout, null));
        }

        [Fact]
        public void AUbisoftAccountLoginThroughMsdkLogsThePlayerInToTheBackend()
        {
            MsdkHandler msdk = StartWithMsdk();
            PlaygroundInitializer.SignInAccount("uplay-" + Guid.NewGuid().ToString("N").Substring(0, 8), "Raymond", false);

            PlaygroundLoginData loginData = LoginToPlayground(msdk);
            Assert.True(loginData.IsLoggedIn);
            // as the login screen's playgroundLoginDoneHandler sends it
            SendAndSucceed(new LoginProfileCommand { MailAddress = string.Empty, Password = string.Empty, UplayId = loginData.VallaraId, VallaraTicket = loginData.VallaraTicket });

            Assert.True(Session.LoggedIn);
            Assert.Equal(Backend.GetProfileInfo(loginData.VallaraId).Id, Session.UserId);
        }

        [Fact]
        public void AUbisoftAccountLoginWithNobodySignedInIsCancelledAndReachesNoBackend()
        {
            MsdkHandler msdk = StartWithMsdk();
            int requests = Backend.RequestLog.Count;

            PlaygroundLoginData loginData = LoginToPlayground(msdk);

            Assert.False(loginData.IsLoggedIn);
            Assert.Equal(PlaygroundInitializer.ERROR_CANCELLED, loginData.ErrorCode);
            Assert.False(msdk.isPlaygroundLoggedIn());
            Assert.DoesNotContain(Backend.RequestLog.Skip(requests), delegate (string r) { return r.Contains("profiles/v1/login"); });
        }

        // The acceptance itself goes through the EULA popup (AGuestTicksTheEulaAcceptsItAndReachesTheMainMenu).
        [Fact]
        public void AnAnonymousLoginIsRefusedBeforeTheEulaIsAccepted()
        {
            StartWithMsdk();
            // as on a backend where nobody accepted them yet (the tests share one backend)
            Backend.PoliciesAccepted = false;

            // as SendAnonymousLoginInfos sends it: no e-mail, the silent login of the device
            NodeProfileEventArgs refused = Send(new LoginProfileCommand { MailAddress = string.Empty, Password = string.Empty });

            Assert.False(refused.success);
            Assert.Equal((int)NOSEC.NOT_AUTHORIZED, refused.errorCode);
            Assert.False(Session.LoggedIn);
        }

        [Fact]
        public void TheGoldShopListsTheStoresProductAndBuyingItEndsUnpaidWithTheGoldUnchanged()
        {
            MenuUIManager menu = BuyingGoldSetUp();
            int goldBefore = Session.Currency;
            ShopGameCurrencyBody shop = OpenGoldShop(menu);
            Assert.Null(UnityEngine.Object.FindObjectOfType<GenericPopup>());
            Transform items = (Transform)MatchScene.GetField(shop, "_currencyItemHelper");
            bool? success = null;
            msdk_TransactionStatus status = msdk_TransactionStatus.MSDK_TX_STATUS_PENDING;
            shop.PurchaseCompleted += delegate { success = true; };
            shop.PurchaseError += delegate (string message, msdk_TransactionStatus s) { success = false; status = s; };
            Assert.True(StepUntil(delegate { return items.childCount > 0; }), "the gold shop listed nothing");

            items.GetComponentsInChildren<CurrencyItem>().Single().BuyButonClickedEvent.Invoke();
            Assert.True(StepUntil(delegate { return success.HasValue; }));
            Reload();

            Assert.False(success.Value);
            Assert.Equal(msdk_TransactionStatus.MSDK_TX_STATUS_FAILED, status);
            Assert.Equal(goldBefore, Session.Currency);
            Assert.Single(Tasks("InitializePrimaryTradeProfileTask"));
            Assert.Empty(Tasks("ExecutePrimaryTradeProfileTask"));
            Assert.True(Session.PendingPurchase.isEmpty);
        }

        [Fact]
        public void APaidPurchaseGoesThroughThePrimaryTradeCommands()
        {
            BuyingGoldSetUp();
            int goldBefore = Session.Currency;
            // the backend's validation of the store receipt and its trade, as the test's stand-in for them
            Backend.SetTaskHandler("ExecutePrimaryTradeProfileTask", delegate (BackendTaskContext context)
            {
                context.Sec["currency"] = goldBefore + 500;
                JObject output = new JObject();
                output["$type"] = typeof(PrimaryTradeExecOutput).FullName;
                output["TransactionId"] = context.Task["_transactionId"];
                return output;
            });
            MSDK.PayNextPurchase();
            bool? success = null;

            InAppPurchasesHandler.Instance.executePurchase("starter_pack", 1, delegate (bool ok, string message, msdk_TransactionStatus s) { success = ok; });
            Assert.True(StepUntil(delegate { return success.HasValue; }));
            Backend.SetTaskHandler("ExecutePrimaryTradeProfileTask", null);

            Assert.True(success.Value);
            Assert.Single(Tasks("InitializePrimaryTradeProfileTask"));
            JObject executed = Tasks("ExecutePrimaryTradeProfileTask").Single();
            Assert.StartsWith("TX-", (string)executed["_transactionId"]);
            Assert.Equal(goldBefore + 500, Session.Currency);
            Assert.True(Session.PendingPurchase.isEmpty);
        }

        [Fact]
        public void AFacebookShareWithNoSessionAsksForTheFacebookLogin()
        {
            StartWithMsdk();

            FacebookShare.ShareDeckBuilderDeck("My deck", "Knight", string.Empty, "My deck");
            Assert.True(StepUntil(delegate { return MSDK.ConnectRequests.Count > 0; }));
            for (int i = 0; i < 10; i++)
            {
                BootScene.StepFrame();
            }

            Assert.Equal(MSDK.msdk_NetworkId.NETWORK_FACEBOOK, MSDK.ConnectRequests[0]);
            Assert.Empty(MSDK.PublishedMessages);
            Assert.False(MsdkHandler.Instance.IsFacebookLoggedIn());
        }

        [Fact]
        public void AScheduledLocalNotificationIsListed()
        {
            MsdkHandler msdk = StartWithMsdk();

            msdk.CreateLocalNotification("Rabbids", "Your chest is ready", 30, 2);

            MSDK.msdk_LocalNotification[] scheduled = MSDK.Notification_GetScheculedLocal();
            Assert.Single(scheduled);
            Assert.Equal("Your chest is ready", scheduled[0].body);
            Assert.Equal(150u, scheduled[0].fireTime);
            Assert.Equal(1, msdk.CancelAllLocalNotifications());
            Assert.Empty(MSDK.Notification_GetScheculedLocal());
        }

        // The gold shop as its prefab gives it: the currency item prefab (texts, panels, buy button), the list it fills;
        // the menu's sprite sheets (its icons) loaded as the menu loads them.
        // The menu as the Menu scene starts it, with a Ubisoft account signed in on the device: its login panel's Uplay
        // button logs in (the tutorial skipped at the debug build's question); practice shows the class info, whose
        // Fight shows the opponents, and Back the class info again with a working Fight; once a match was launched with
        // the deck, practice and PvP show its class; the settings' Uplay
        // switch shows on, and tapped, its popup's confirmation logs out: the MSDK sign-outs, the switch off, the
        // session logged out at the backend, its end sent to the analytics and the menu back at its login panel.
        [Fact]
        public void TheMenuLogsInWithUplayAndItsUplaySwitchLogsOut()
        {
            StartWithMsdk();
            MenuUIManager menu = MenuScene.Build();
            LoginPanel panel = (LoginPanel)MatchScene.GetField(menu, "_loginPanel");
            Assert.True(panel.gameObject.activeSelf);
            string account = "uplay-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            PlayModeSelectorColumn modes = (PlayModeSelectorColumn)MatchScene.GetField(menu, "_playModeSelectorColumn");
            ClassSelectorColumn classes = (ClassSelectorColumn)MatchScene.GetField(menu, "_classSelectorColumn");
            ClassInfoBody classInfo = (ClassInfoBody)MatchScene.GetField(menu, "_classInfoBody");
            RightBody opponents = (RightBody)MatchScene.GetField(menu, "_opponentInfoBody");
            MenuHeader header = ((MenuSkeleton)MatchScene.GetField(menu, "_menuSkeleton")).Header;
            SettingsBody settings = (SettingsBody)MatchScene.GetField(menu, "_settingsBody");

            Assert.Empty(MenuScene.Logged(delegate
            {
                MenuScene.LogIn(menu, account);
                Assert.False(panel.gameObject.activeSelf);
                ((MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).PlayButtonClickedEvent.Invoke();
                modes.ArcadeButtonClickedEvent.Invoke();
                DeckHolder deck = classes.GetActiveDeckSelector().SelectedDeck;
                Assert.NotNull(deck);
                Assert.Equal("Basic deck", classes.GetActiveDeckSelector().SelectedButton.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
                classInfo.FightButton.onClick.Invoke();
                Assert.True(opponents.gameObject.activeSelf);
                header.BackButtonClickedEvent.Invoke();
                Assert.True(classInfo.gameObject.activeSelf);
                classInfo.FightButton.onClick.Invoke();
                Assert.True(opponents.gameObject.activeSelf);
                // as the versus screen's launch of a match records it
                Session.SetLastUsedDeck(deck.Id, deck.Class);
                header.BackButtonClickedEvent.Invoke();
                header.BackButtonClickedEvent.Invoke();
                modes.ArcadeButtonClickedEvent.Invoke();
                Assert.Equal(deck.Class, classes.ClassSelector.SelectedCharacterType);
                classInfo.FightButton.onClick.Invoke();
                Assert.True(opponents.gameObject.activeSelf);
                header.BackButtonClickedEvent.Invoke();
                header.BackButtonClickedEvent.Invoke();
                modes.QuickFightButtonClickedEvent.Invoke();
                Assert.True(classInfo.gameObject.activeSelf);
                Assert.Equal(deck.Class, classes.ClassSelector.SelectedCharacterType);
                ((MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).SettingsButtonClickedEvent.Invoke();
            }));
            Assert.True(Session.LoggedIn);
            Assert.True(settings.gameObject.activeSelf);
            Assert.True(settings.UplayConnectionSwitch.IsOn);
            ((Button)MatchScene.GetField(settings.UplayConnectionSwitch, "_onButton")).onClick.Invoke();
            UnityEngine.Object.FindObjectOfType<GenericPopup>().ConfirmButton.onClick.Invoke();
            Assert.True(StepUntil(delegate { return !Backend.GetProfileInfo(account).LoggedIn && panel.gameObject.activeSelf; }), "the session did not log out");

            Assert.False(Session.LoggedIn);
            Assert.False(settings.UplayConnectionSwitch.IsOn);
            Assert.False(MsdkHandler.Instance.isPlaygroundLoggedIn());
            Assert.True(StepUntil(delegate { return MSDK.AnalyticsEvents.Exists(delegate (MSDK.msdk_AnalyticsEvent e) { return e.name == "02_END_SESSION"; }); }), "no end of session was sent");
        }

        // "Play without account" pressed by a new guest, on a backend where nobody accepted the EULA
        // yet: the EULA popup's accept button, enabled once its checkboxes are ticked, sends the acceptance and the
        // login; the main menu shows the guest's name and gold and, for a guest, the account sync.
        [Fact]
        public void AGuestTicksTheEulaAcceptsItAndReachesTheMainMenu()
        {
            StartWithMsdk();
            Backend.PoliciesAccepted = false;
            MenuUIManager menu = MenuScene.Build();
            MainMenuColumn column = (MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn");

            Assert.Empty(MenuScene.Logged(delegate { MenuScene.LogInAsGuest(menu); }));

            Assert.True(Session.LoggedIn);
            Assert.Null(UnityEngine.Object.FindObjectOfType<EulaPopup>());
            Assert.Equal(Backend.GetProfileInfo(MsdkHandler.Instance.GetSilentLoginData().VallaraId).Id, Session.UserId);
            Assert.Equal(Session.Username, ((TextMeshProUGUI)MatchScene.GetField(column, "_playerName")).text);
            Assert.Equal(Session.Currency.ToString(), ((TextMeshProUGUI)MatchScene.GetField(MatchScene.GetField(menu, "_mainMenuBody"), "_currencyText")).text);
            Assert.True(((Button)MatchScene.GetField(column, "_syncAccountButton")).gameObject.activeSelf);
        }

        // A second start over the same run folder, after a guest logged in through the menu: the backend started anew (on
        // the same port) finds the guest's profile and the acceptance of the opt-ins, and the menu that the boot flow loads
        // logs the guest in by itself (the saved credentials) to the same profile's main menu.
        [Fact]
        public void ASecondStartOverTheSameRunFolderLogsTheGuestInByItselfToTheSameProfile()
        {
            StartWithMsdk();
            Backend.PoliciesAccepted = false;
            MenuScene.LogInAsGuest(MenuScene.Build());
            string profileId = Session.UserId;
            Backend.Stop();
            BackendServer second = LocalServices.StartBackend(Backend.Port, ServedDataFolder, Path.GetDirectoryName(Backend.ProfileFolder));
            try
            {
                ResetEngine();
                StartWithMsdk();
                MenuUIManager menu = UnityEngine.Object.FindObjectOfType<MenuUIManager>();
                Assert.True(StepUntil(delegate { return Session.LoggedIn; }), "the guest was not logged in by itself");
                MenuScene.ToMainMenu(menu);

                Assert.Equal(profileId, Session.UserId);
                Assert.Equal(Session.Username, ((TextMeshProUGUI)MatchScene.GetField(MatchScene.GetField(menu, "_mainMenuColumn"), "_playerName")).text);
                Assert.Contains("POST /profiles/v1/login", second.RequestLog);
            }
            finally
            {
                second.Stop();
                Backend.Start();
            }
        }

        // A match won, as the match scene's UI ends it, makes the review reminder ask; an answer of "later" puts it off.
        [Fact]
        public void AWonMatchMakesTheReviewReminderAskAndALaterAnswerPutsItOff()
        {
            LocalMatch.BootAndLogIn();
            LocalMatch match = LocalMatch.PrepareSolo();
            match.EnterMatchScene();
            match.Mulligan();
            Assert.False(MsdkHandler.Instance.ShouldAskForReview);

            match.Send(new ConcedeCommand { Sender = ActorType.Player2, Receiver = ActorType.Server });
            Assert.True(StepUntil(delegate { return MsdkHandler.Instance.ShouldAskForReview; }), "the won match did not make the reminder ask");

            MsdkHandler.Instance.AskForReviewLater();
            Assert.False(MsdkHandler.Instance.ShouldAskForReview);
        }

        // The gold shop as the player opens it from the menu's main menu.
        private static ShopGameCurrencyBody OpenGoldShop(MenuUIManager menu)
        {
            ((MainMenuColumn)MatchScene.GetField(menu, "_mainMenuColumn")).ShopButtonClickedEvent.Invoke();
            ((ShopColumn)MatchScene.GetField(menu, "_shopColumn")).GameCurrencyButtonClicked.Invoke();
            return (ShopGameCurrencyBody)MatchScene.GetField(menu, "_shopGameCurrencyBody");
        }

        // A player logged in through the menu, with the store loaded (the dynamic store the gold shop reads).
        private static MenuUIManager BuyingGoldSetUp()
        {
            StartWithMsdk();
            MenuUIManager menu = MenuScene.Build();
            MenuScene.LogIn(menu, "gold-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            DynamicStore store = (DynamicStore)OnlineServiceLocator.GetOnlineService(OnlineServiceKey.DS);
            Assert.True(StepUntil(delegate { return store.GetPrimaryTradeByProductId("starter_pack") != null; }), "the store was not loaded");
            Assert.Equal(500, InAppPurchasesHandler.Instance.getCurrencyAmountFromProduct("starter_pack"));
            return menu;
        }
    }
}
