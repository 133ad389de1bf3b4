/*
 * Builds and wires the menu screen. Awake resets state, creates the graphic data bank, rescales
 * both cameras on near-4:3 screens and hooks the popup-closed and quit-confirmation handlers.
 * OnEnable and OnDisable subscribe and unsubscribe session, online-service and achievement
 * handlers in mirrored order, and Update drives the matchmaking client once per frame.
 * InitializeMenu creates every prefab, tells the skeleton they are loaded and then checks login.
 * Left columns and right bodies are parented under the skeleton's two containers, sized to its
 * height and left inactive, and each Init method routes the part's UI events to handlers defined
 * elsewhere in this partial class.
 */
using System.Collections.Generic;
using System;
using System.Runtime.CompilerServices;
using Assets.Scripts.Achievments;
using Assets.Scripts.Mono.AssetsLoading;
using Assets.Scripts.Mono.Common;
using Assets.Scripts.Mono.Menus.Components;
using Assets.Scripts.Mono.Menus.LeftColumns;
using Assets.Scripts.Mono.Menus.Modules;
using Assets.Scripts.Mono.Menus.Popups;
using Assets.Scripts.Mono.Menus.RightBodies;
using Assets.Scripts.Mono.Social;
using Assets.Scripts.NetworkClasses;
using Assets.Scripts.Mono.Tutorial;
using UnityEngine.SceneManagement;


using TouchScript.Pointers;

using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Assets.Scripts.Mono.Menus
{
	public partial class MenuUIManager : MenuManagerBase
	{
		#region Editor properties
#pragma warning disable 649
		/// <summary>
		/// Prefab for the pressing-hand pointer; the instance is kept in _pressingHand.
		/// </summary>
		[SerializeField]
		private PressingHand _pressingHandPrefab;

		[SerializeField]
		private MovingHand _movingHandPrefab;

		/// <summary>
		/// Inspector flag named for logging menu state changes; its use is not in this file.
		/// </summary>
		[SerializeField]
		private bool _logMenuStates;

		/// <summary>
		/// Orthographic UI camera; Awake divides its orthographicSize on near-4:3 screens.
		/// </summary>
		[SerializeField]
		private Camera _cameraUi;

		/// <summary>
		/// 3D camera; Awake divides its position on near-4:3 screens so the scene scales with the
		/// UI camera.
		/// </summary>
		[SerializeField]
		private Camera _camera3d;
#pragma warning restore 649
		#endregion

		#region Menu Parts
		/// <summary>
		/// Root of the menu layout. Every left column and right body is parented under its
		/// LeftColumn or RightBody transform and sized to its Height, so it must be created before
		/// any of them.
		/// </summary>
		private MenuSkeleton _menuSkeleton;

		private SocialUI _socialUi;

		private GenericPopup _challengingPopup;

		private GenericPopup _infoPopup;

		private PromptTextPopup _promptTextPopup;

		private GenericPopup _maintenancePopup;

		private RankPopup _rankPopup;
		
		private SeasonResetData _seasonResetData;

		private GenericPopup _specialOfferPopup;

		private PressingHand _pressingHand;

		private MovingHand _movingHand;

		/// <summary>
		/// Three tutorial text box prefab variants; _textBox holds the instance currently shown.
		/// </summary>
		private TutorialTextBox _textBoxPrefab, _smallTextBoxPrefab, _selectedTextBoxPrefab;

		private TutorialTextBox _textBox;

		private LoginPanel _loginPanel;

		private BoosterOpeningPanel _boosterOpeningPanel;

		private AnimatedIntroduction _animatedIntroduction;

		private CardZoomModule _cardZoomModule;

		private RewardModule _rewardModule;

		private MainMenuColumn _mainMenuColumn;

		private PlayModeSelectorColumn _playModeSelectorColumn;

		private ClassSelectorColumn _classSelectorColumn;

		private ShopColumn _shopColumn;

		private SettingSelectorColumn _settingSelectorColumn;

		private DeckBuilderColumn _deckBuilderColumn;

		private CardCollectionClassSelectorColumn _cardCollectionClassSelectorColumn;

		private FilterSelectorColumn _filterSelectorColumn;

		private WardRobeColumn _lockerRoomClassSelectorColumn;

		private MainMenuBody _mainMenuBody;

		private ClassInfoBody _classInfoBody;

		private OpponentInfoBody _opponentInfoBody;

		private WardrobeBody _wardrobeBody;

		private OverviewBody _overviewBody;

		private ShopCardPackBody _shopCardPackBody;

		private ShopCostumeBody _shopCostumeBody;

		private ShopGameCurrencyBody _shopGameCurrencyBody;

		private SettingsBody _settingsBody;

		private CreditBody _creditBody;

		private SocialNetworkBody _socialNetworkBody;

		private NotificationsBody _notificationsBody;
		
		private MissionsBody _missionsBody;

		/// <summary>
		/// Collection overview body in its mini layout; _bigCardCollectionOverviewBody is the big
		/// layout, and _currentCollectionOverviewBody holds the one currently used.
		/// </summary>
		private CollectionOverviewBody _miniCardCollectionOverviewBody;

		private CollectionOverviewBody _bigCardCollectionOverviewBody;

		private CollectionOverviewBody _currentCollectionOverviewBody;

		private DeckInformationBody _deckInformationBody;

		private TutorialBody _tutorialBody;

		private WipBody _wipBody;

		private QuestBody _questBody;

		/// <summary>
		/// Column currently on screen in the left container, paired with _activeBody on the right.
		/// </summary>
		private LeftColumn _activeColumn;

		private RightBody _activeBody;
		#endregion

		/// <summary>
		/// Action run by the header back button for the current menu state.
		/// </summary>
		private UnityAction _currentBackAction;

		/// <summary>
		/// Text boxes waiting to be shown; Awake creates the list with an initial capacity of 3,
		/// which is not a limit.
		/// </summary>
		private List<QueuedTextBoxArgs> _queuedTexts;

		/// <summary>
		/// Action run once the queued text boxes have all been handled.
		/// </summary>
		private UnityAction _queuedTextsTreatedAction;

		private event EventHandler<MenuStateChangedArgs> MenuStateChangedEvent;
		
		private EMenuState _currentState;
		
		private MatchmakingClient _matchmakingClient;

		private NotificationConfig _notificationConfig;

		/// <summary>
		/// Starts at DateTime.MinValue until a season end date is stored.
		/// </summary>
		private DateTime _seasonEndDate = DateTime.MinValue;

		private string _oldPlayerId;

		private string _oldUplayId;

		/// <summary>
		/// Three placeholders: build environment, build version and profile id, with the id on a
		/// second line. With a pid of "..." the second line reads "Profile ID: ...".
		/// </summary>
		private static string VersionTextBase = "[{0}] V {1}\nProfile ID: {2}";

		#region MonoBehaviour Methods
		/// <summary>
		/// base.Awake runs first, then state is reset to None and the graphic data bank is created,
		/// because the camera scaling below reads GraphicDataBank.Instance.
		/// </summary>
		protected override void Awake()
		{
			base.Awake();
			_currentState = EMenuState.None;
			QualitySettings.vSyncCount = 60;
			GraphicDataBank.CreateInstance();
			_queuedTexts = new List<QueuedTextBoxArgs>(3);

			// Both cameras are divided by the same factor so 3D and UI stay matched. A factor of
			// 1.25 would turn an orthographic size of 5 into 4.
			if (ScreenUtils.Is43OrAlmost)
			{
				_camera3d.transform.position /= GraphicDataBank.Instance.ResolutionStuff.MulliganCardsFactor4_3;
				_cameraUi.orthographicSize /= GraphicDataBank.Instance.ResolutionStuff.MulliganCardsFactor4_3;
			}

			// Registered in Awake and removed in OnDestroy, so this listener stays active while
			// the component is disabled.
			GenericPopup.RegisterLastPopupKilledListener(LastGenericPopupUpClosedHandler);
			MsdkHandler.Instance.SetQuitConfirmationPopupHandler(SettingQuitConfirmationPopup);
			
		}

		/// <summary>
		/// The matchmaking client is stepped from here only while one is assigned; it is null until
		/// a match search creates it.
		/// </summary>
		private void Update()
		{
			if (_matchmakingClient != null)
			{
				_matchmakingClient.Update();
			}
		}

		/// <summary>
		/// Each subscription here has a matching removal in OnDisable, so enabling and disabling
		/// repeatedly does not stack handlers.
		/// </summary>
		protected override void OnEnable()
		{
			base.OnEnable();
			Menu.ClientProfileSession.RegisterLogoutDetectedHandler(LogoutCompletedHandler);
			Menu.ClientProfileSession.SeasonReset += SeasonResetHandler;
			NodeOnlineService.MaintenanceDetected += MaintenanceDetectedHandler;
			NodeOnlineService.MaintenanceFinished += MaintenanceFinishedHandler;
			NodeOnlineService.VersionMismatchDetected += VersionMismatchDetectedHandler;

			// The achievement manager may be missing; in that case no achievement handler is
			// registered.
			if (Menu.AchievmentManager != null)
			{
				Menu.AchievmentManager.RegisterAchievmentCompleteHandler(AchievmentCompletedHandler);
			}

			// Starts a new review-reminder coroutine on every enable; Unity stops coroutines when
			// the object is disabled.
			StartCoroutine(CoCheckReviewReminder());
		}

		/// <summary>
		/// Unsubscribes in the reverse order of OnEnable and also detaches from the social UI found
		/// during initialization.
		/// </summary>
		protected override void OnDisable()
		{
			base.OnDisable();
			NodeOnlineService.VersionMismatchDetected -= VersionMismatchDetectedHandler;
			NodeOnlineService.MaintenanceFinished -= MaintenanceFinishedHandler;
			NodeOnlineService.MaintenanceDetected -= MaintenanceDetectedHandler;
			Menu.ClientProfileSession.SeasonReset -= SeasonResetHandler;
			Menu.ClientProfileSession.UnregisterLogoutDetectedHandler(LogoutCompletedHandler);
			
			if (Menu.AchievmentManager != null)
			{
				Menu.AchievmentManager.UnregisterAchievmentCompleteHandler(AchievmentCompletedHandler);
			}

			UnregisterFromSocialUi();
		}

		/// <summary>
		/// Pairs with the registration in Awake.
		/// </summary>
		private void OnDestroy()
		{
			GenericPopup.UnregisterLastPopupKilledListener(LastGenericPopupUpClosedHandler);
		}
		#endregion
		
		#region Initialization Functions
		/// <summary>
		/// Order matters: the parts must exist before the skeleton is told they are loaded, and
		/// before CheckLogin, whose handlers use the login panel and bodies.
		/// </summary>
		protected override void InitializeMenu()
		{
			base.InitializeMenu();
			InitializeMenuPrefabs();
			_menuSkeleton.OnAllPrefabsLoaded();
			CheckLogin();
		}
		#endregion

		#region Other Menu Functions
		/// <summary>
		/// Loads the column prefab and places it under the skeleton's left container. If the
		/// skeleton does not exist yet, it logs an error and returns null.
		/// </summary>
		private T InstantiateLeftColumn<T>(EMenuPrefab menuPrefab) where T : LeftColumn
		{
			if (_menuSkeleton == null)
			{
				UnityEngine.Debug.LogError("MenuUIManager - Attempt to instantiate a LeftColumn before the MenuSkeleton!");
				return null;
			}

			var prefab = AssetLoadingUtilities.LoadMenuPrefab<T>(menuPrefab);
			return InstantiateMenuPart(prefab, _menuSkeleton.LeftColumn);
		}

		/// <summary>
		/// Same as InstantiateLeftColumn, but parents the prefab under the skeleton's right-body
		/// container.
		/// </summary>
		private T InstantiateRightBody<T>(EMenuPrefab menuPrefab) where T : RightBody
		{
			if (_menuSkeleton == null)
			{
				UnityEngine.Debug.LogError("MenuUIManager - Attempt to instantiate a RightBody before the MenuSkeleton!");
				return null;
			}

			var prefab = AssetLoadingUtilities.LoadMenuPrefab<T>(menuPrefab);
			return InstantiateMenuPart(prefab, _menuSkeleton.RightBody);
		}

		/// <summary>
		/// After SetParent the local scale is reset to one and the anchored position to zero, so
		/// the part sits at the container origin. Its vertical size follows the skeleton height,
		/// and it starts inactive until a menu state activates it.
		/// </summary>
		private T InstantiateMenuPart<T>(T prefab, Transform parent) where T : MenuPartBase
		{
			var menuPart = (T)Instantiate(prefab);
			menuPart.transform.SetParent(parent);
			menuPart.transform.localScale = Vector3.one;
			var rectTransform = menuPart.GetComponent<RectTransform>();
			rectTransform.anchoredPosition = Vector2.zero;
			rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, _menuSkeleton.Height);
			menuPart.gameObject.SetActive(false);
			return menuPart;
		}

		/// <summary>
		/// The skeleton comes first because every column and body is parented to it. Popups, panels
		/// and modules are created as standalone instances rather than under the skeleton.
		/// </summary>
		private void InitializeMenuPrefabs()
		{
			InitMenuSkeleton();
			FindSocialUi();

			InitPromptTextPopup();
			InitRankPopup();

			InitLoginPanel();

			InitBoosterOpeningPanel();

			InitMainMenuColumn();
			InitPlayModeSelectorColumn();

			InitClassSelectorColumn();
			InitShopColumn();
			InitSettingSelectorColumn();
			InitLockerRoomClassSelectorColumn();

			InitDeckBuilderColumn();
			InitCardCollectionClassSelectorColumn();
			InitFilterSelectorColumn();

			InitMainMenuBody();
			InitClassInfoBody();
			InitOpponentInfoBody();
			InitWardrobeBody();
			InitOverviewBody();
			InitShopCardPackBody();
			InitShopCostumeBody();
			InitShopGameCurrencyBody();
			InitSettingsBody();
			InitCreditBody();
			InitNotificationsBody();
			InitSocialNetworkBody();
			InitMiniCardCollectionOverviewBody();
			InitBigCardCollectionOverviewBody();
			InitCurrentCardCollectionOverviewBody();
			InitDeckInformationBody();
			InitTutorialBody();
			InitWipBody();
			InitQuestBody();

			InitCardZoomModule();
			InitRewardModule();
			InitMissionsModule();
		}

		/// <summary>
		/// Hidden after setup; the title is cleared and the filter indicator and show-all-cards
		/// state start off.
		/// </summary>
		private void InitMenuSkeleton()
		{
			_menuSkeleton = Instantiate(AssetLoadingUtilities.LoadMenuPrefab<MenuSkeleton>(EMenuPrefab.MenuSkeleton));
			SetHeaderTitle(string.Empty);
			_menuSkeleton.Header.ActivateIconBackButton();
			_menuSkeleton.Header.ActivateActiveFilterIndicator(false);
			_menuSkeleton.Header.SetShowAllCardsState(false);
			_menuSkeleton.Header.BackButtonClickedEvent.AddListener(HeaderBackButtonHandler);
			_menuSkeleton.Header.FilterButtonClickedEvent.AddListener(ToggleFilterColumn);
			_menuSkeleton.Header.SwitchViewButtonClickedEvent.AddListener(SwitchCollectionView);
			_menuSkeleton.Header.ShowAllCardsButtonClickedEvent.AddListener(ShowAllCardsButtonHandler);

			// The back button has a second listener that pops the Android back-key listener stack,
			// so header back and the device back key stay in step.
			_menuSkeleton.Header.BackButtonClickedEvent.AddListener(MsdkHandler.Instance.PopAndroidBackKeyListner);
			_menuSkeleton.gameObject.SetActive(false);
		}

		/// <summary>
		/// Created hidden; shown on demand for text prompts.
		/// </summary>
		private void InitPromptTextPopup()
		{
			_promptTextPopup = Instantiate(AssetLoadingUtilities.LoadMenuPrefab<PromptTextPopup>(EMenuPrefab.PromptTextPopup));
			_promptTextPopup.Hide();
		}

		/// <summary>
		/// Wires the Uplay, Facebook, login and close buttons to their own handlers.
		/// </summary>
		private void InitLoginPanel()
		{
			_loginPanel = Instantiate(AssetLoadingUtilities.LoadMenuPrefab<LoginPanel>(EMenuPrefab.LoginModule));
			_loginPanel.UplayButton.onClick.AddListener(LoginPanelUplayButtonHandler);
			_loginPanel.FacebookButton.onClick.AddListener(LoginPanelFacebookButtonHandler);
			_loginPanel.LoginButton.onClick.AddListener(LoginPanelLoginButtonHandler);
			_loginPanel.CloseButton.onClick.AddListener(LoginPanelCloseButtonHandler);
		}

		/// <summary>
		/// The panel gets a back-button callback and starts inactive.
		/// </summary>
		private void InitBoosterOpeningPanel()
		{
			_boosterOpeningPanel = Instantiate(AssetLoadingUtilities.LoadMenuPrefab<BoosterOpeningPanel>(EMenuPrefab.BoosterOpeningModule));
			_boosterOpeningPanel.SetBackButtonClickHandler(BoosterOpeningBackButtonHandler);
			_boosterOpeningPanel.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Main menu entry points: account sync, play, shop, deck builder, locker and settings.
		/// </summary>
		private void InitMainMenuColumn()
		{
			_mainMenuColumn = InstantiateLeftColumn<MainMenuColumn>(EMenuPrefab.MainMenuColumn);
			_mainMenuColumn.SynAccountButtonClickedEvent.AddListener(SyncAccountButtonHandler);
			_mainMenuColumn.PlayButtonClickedEvent.AddListener(PlayButtonHandler);
			_mainMenuColumn.ShopButtonClickedEvent.AddListener(ShopButtonHandler);
			_mainMenuColumn.DeckbuilderButtonClickedEvent.AddListener(DeckBuilderButtonClickHandler);
			_mainMenuColumn.LockerButtonClickedEvent.AddListener(LockerButtonHandler);
			_mainMenuColumn.SettingsButtonClickedEvent.AddListener(SettingsButtonHandler);
		}

		private void InitPlayModeSelectorColumn()
		{
			_playModeSelectorColumn = InstantiateLeftColumn<PlayModeSelectorColumn>(EMenuPrefab.PlayModeSelectorColumn);
			_playModeSelectorColumn.ArcadeButtonClickedEvent.AddListener(PracticeButtonHandler);
			_playModeSelectorColumn.QuickFightButtonClickedEvent.AddListener(PvpButtonHandler);
			_playModeSelectorColumn.QuestButtonClickedEvent.AddListener(QuestButtonHandler);
			_playModeSelectorColumn.TutorialButtonClickedEvent.AddListener(TutorialButtonHandler);
		}

		/// <summary>
		/// ClassSelectedAction is a C# delegate joined with +=, unlike the UnityEvents wired with
		/// AddListener.
		/// </summary>
		private void InitClassSelectorColumn()
		{
			_classSelectorColumn = InstantiateLeftColumn<ClassSelectorColumn>(EMenuPrefab.ClassSelectorColumn);
			_classSelectorColumn.ClassSelectedAction += ClassSelectedForBwattleHandler;
			_classSelectorColumn.DeckSelectedEvent.AddListener(DeckSelectedHandler);
			_classSelectorColumn.StatisticsButtonClickedEvent.AddListener(StatisticsButtonHandler);
			_classSelectorColumn.CostumeButtonClickedEvent.AddListener(CostumesButtonHandler);
		}

		private void InitShopColumn()
		{
			_shopColumn = InstantiateLeftColumn<ShopColumn>(EMenuPrefab.ShopColumn);
			_shopColumn.CardPacksButtonClicked.AddListener(ShopCardPackButtonHandler);
			_shopColumn.CostumesButtonClicked.AddListener(ShopCostumeButtonHandler);
			_shopColumn.GameCurrencyButtonClicked.AddListener(ShopGameCurrencyButtonHandler);
		}

		/// <summary>
		/// The settings button goes straight to OnEnterSettingsState instead of a separate button
		/// handler.
		/// </summary>
		private void InitSettingSelectorColumn()
		{
			_settingSelectorColumn = InstantiateLeftColumn<SettingSelectorColumn>(EMenuPrefab.SettingSelectorColumn);
			_settingSelectorColumn.CreditsButtonClickedEvent.AddListener(CreditsButtonHandler);
			_settingSelectorColumn.StayTunedButtonClickedEvent.AddListener(SocialButtonHandler);
			_settingSelectorColumn.SettingsButtonClickedEvent.AddListener(OnEnterSettingsState);
			_settingSelectorColumn.SurveyButtonClickedEvent.AddListener(SurveyButtonHandler);
			_settingSelectorColumn.FaqButtonClickedEvent.AddListener(FaqButtonHandler);
			_settingSelectorColumn.NotificationsButtonClickedEvent.AddListener(NotificationButtonHandler);
		}

		private void InitLockerRoomClassSelectorColumn()
		{
			_lockerRoomClassSelectorColumn = InstantiateLeftColumn<WardRobeColumn>(EMenuPrefab.LockerRoomClassSelectorColumn);
		}

		/// <summary>
		/// The drag handler lives on the same GameObject as the column. It gets the shared
		/// card-drag wiring first, then an extra begin-drag listener for drags that start from the
		/// deck builder column.
		/// </summary>
		private void InitDeckBuilderColumn()
		{
			_deckBuilderColumn = InstantiateLeftColumn<DeckBuilderColumn>(EMenuPrefab.DeckBuilderColumn);
			_deckBuilderColumn.ViewDeckInfoButtonClickedEvent.AddListener(ViewDeckInformationButtonHandler);
			ScrollableCardDragHandler dragHandler = _deckBuilderColumn.GetComponent<ScrollableCardDragHandler>();
			InitCardDragEvents(dragHandler);
			dragHandler.CardDragBeganEvent.AddListener(CardDragFromDeckbuilderColumnBeganHandler);
		}

		/// <summary>
		/// Shares DeckSelectedHandler with the battle class selector, but class selection goes to
		/// ClassSelectedForDeckHandler.
		/// </summary>
		private void InitCardCollectionClassSelectorColumn()
		{
			_cardCollectionClassSelectorColumn = InstantiateLeftColumn<CardCollectionClassSelectorColumn>(EMenuPrefab.CardCollectionClassSelectorColumn);
			_cardCollectionClassSelectorColumn.ClassSelectedAction += ClassSelectedForDeckHandler;
			_cardCollectionClassSelectorColumn.DeckSelectedEvent.AddListener(DeckSelectedHandler);
			_cardCollectionClassSelectorColumn.NewDeckButtonClickedEvent.AddListener(NewDeckButtonHandler);
		}

		/// <summary>
		/// Each filter kind (name, card type, mana) and the clear action go to their own apply
		/// method.
		/// </summary>
		private void InitFilterSelectorColumn()
		{
			_filterSelectorColumn = InstantiateLeftColumn<FilterSelectorColumn>(EMenuPrefab.FilterSelectorColumn);
			_filterSelectorColumn.NameFiltered.AddListener(ApplyFilterByName);
			_filterSelectorColumn.CardTypeFiltered.AddListener(ApplyFilterByCardType);
			_filterSelectorColumn.ManaFiltered.AddListener(ApplyFilterByMana);
			_filterSelectorColumn.FilterCleared.AddListener(ClearFilter);
		}

		/// <summary>
		/// Fills the format with the build environment, build version and the given profile id,
		/// then shows the result on the main menu body.
		/// </summary>
		private void SetVersionText (string pid)
		{
			var finalString = string.Format(VersionTextBase, BuildInfo.ENVIRONMENT, BuildInfo.VERSION, pid);
			_mainMenuBody.SetVersionText(finalString);
		}

		/// <summary>
		/// Version text starts empty and is shown only when debug info is enabled. If the tracking
		/// profile id is not known yet, "..." is shown and TrackingManagerReadyHandler is
		/// subscribed to replace it once tracking is ready.
		/// </summary>
		private void InitMainMenuBody()
		{
			_mainMenuBody = InstantiateRightBody<MainMenuBody>(EMenuPrefab.MainMenuBody);
			_mainMenuBody.MissionsButtonClickedEvent.AddListener(MissionsButtonHandler);
			_mainMenuBody.CardPackButtonClickedEvent.AddListener(CardPackOpeningButtonHandler);
			_mainMenuBody.PlusCurrencyButtonClickedEvent.AddListener(ShopGameCurrencyButtonHandler);
			_mainMenuBody.SetVersionText(string.Empty);
			if (!Config.getCurrent().noDebugInfo)
			{
				var clientProfile = TrackingManager.ProfileId;
				if (string.IsNullOrEmpty(clientProfile))
				{
					clientProfile = "...";
					TrackingManager.Ready += TrackingManagerReadyHandler;						
				}
				SetVersionText(clientProfile);
			}
			
		}

		private void InitClassInfoBody()
		{
			_classInfoBody = InstantiateRightBody<ClassInfoBody>(EMenuPrefab.ClassInfoBody);
		}

		private void InitOpponentInfoBody()
		{
			_opponentInfoBody = InstantiateRightBody<OpponentInfoBody>(EMenuPrefab.OpponentInfoBody);
			// The fight button goes through SetFightAction instead of a public event.
			_opponentInfoBody.SetFightAction(OpponentInfoFightButtonHandler);
		}

		private void InitShopCardPackBody()
		{
			_shopCardPackBody = InstantiateRightBody<ShopCardPackBody>(EMenuPrefab.ShopCardPackBody);
			_shopCardPackBody.BuyButtonClicked.AddListener(ShopCardPackBuyButtonHandler);
			// The card pack price is read once, when the body is created.
			_shopCardPackBody.SetCardPackPrice(GetCardPackPrice());
		}

		private void InitShopCostumeBody()
		{
			_shopCostumeBody = InstantiateRightBody<ShopCostumeBody>(EMenuPrefab.ShopCostumeBody);
		}

		private void InitShopGameCurrencyBody()
		{
			_shopGameCurrencyBody = InstantiateRightBody<ShopGameCurrencyBody>(EMenuPrefab.ShopGameCurrencyBody);
			// Purchase start, completion and error are C# events handled by this class.
			_shopGameCurrencyBody.PurchaseStarted += PurchaseStartedHandler;
			_shopGameCurrencyBody.PurchaseCompleted += PurchaseCompletedHandler;
			_shopGameCurrencyBody.PurchaseError += PurchaseErrorHandler;
		}

		private void InitWardrobeBody()
		{
			_wardrobeBody = InstantiateRightBody<WardrobeBody>(EMenuPrefab.WardrobeBody);
		}

		private void InitOverviewBody()
		{
			_overviewBody = InstantiateRightBody<OverviewBody>(EMenuPrefab.OverviewBody);
		}

		private void InitSettingsBody()
		{
			_settingsBody = InstantiateRightBody<SettingsBody>(EMenuPrefab.SettingsBody);
			_settingsBody.UplayConnectionSwitch.OnStateChanged.AddListener(SettingsUplayButtonHandler);
			_settingsBody.ChangeNickNameClicked.AddListener(DisplayChangeNicknamePopup);
			_settingsBody.RegisterFacebookButtonStateChangedListener(SettingsFacebookButtonStateChangedHandler);
			// The Uplay switch starts in the same state as the current playground login.
			_settingsBody.UplayConnectionSwitch.IsOn = MsdkHandler.Instance.isPlaygroundLoggedIn();
		}

		private void InitCreditBody()
		{
			_creditBody = InstantiateRightBody<CreditBody>(EMenuPrefab.CreditBody);
		}

		private void InitSocialNetworkBody()
		{
			_socialNetworkBody = InstantiateRightBody<SocialNetworkBody>(EMenuPrefab.SocialNetworkBody);
		}
		private void InitNotificationsBody()
		{
			_notificationsBody = InstantiateRightBody<NotificationsBody>(EMenuPrefab.NotificationBody);
			// FindObjectOfType searches the loaded scene and returns null when no
			// NotificationConfig exists; the result is kept and also handed to the notifications
			// body.
			_notificationConfig = FindObjectOfType<NotificationConfig>();
			_notificationsBody.SetNotificationConfig(_notificationConfig);
		}

		private void InitMissionsModule()
		{
			// Created standalone instead of under the right-body container, so it skips the
			// skeleton sizing, and starts inactive.
			_missionsBody = Instantiate(AssetLoadingUtilities.LoadMenuPrefab<MissionsBody>(EMenuPrefab.MissionsModule));
			_missionsBody.gameObject.SetActive(false);
		}
		#endregion
	}
}
