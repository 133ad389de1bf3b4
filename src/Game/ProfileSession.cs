/*
 * Wraps the player's online NodeProfile for the game. It exposes read-only views of cards, decks,
 * levels, ranks and onboarding state, and sends every change through a command pipeline that runs
 * one command at a time. RequestProfileCommand either starts a command at once or queues it with
 * its callback, and a dictionary filled in the constructor maps each command type to a handler
 * that starts a login, logout, load or server task on the profile. Task handlers subscribe to the
 * profile's completion events and remove themselves on first call. On success they usually reload
 * the profile before ExecuteCurrentCommandHandler passes the stored task result to the caller and
 * starts the next queued command. Each load is also checked for needed upgrades, season resets and
 * quest or mission resets, and login starts a repeating token check and a session stopwatch that
 * pauses with the application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using FullSerializer;
using UnityEngine;
using Assets.Scripts.DataHolders;
using Assets.Scripts.NetworkClasses;
using Assets.Scripts.Missions;
using Assets.Scripts.Quests;

namespace Assets.Scripts
{
    /// <summary>
    /// Holds one profile at a time; after logout the profile is replaced by a fresh NodeProfile, so
    /// most accessors below return their profile-backed value rather than the fallback branch.
    /// </summary>
    public class ProfileSession
    {
        // Pending purchase profile properties
        private const string PPPP_PRODUCT_ID = "pendingPurchase.productId";
        private const string PPPP_PURCHASE_NUMBER = "pendingPurchase.purchaseNumber";
        private const string PPPP_TRANSACTION_ID = "pendingPurchase.transactionId";

        /// <summary>
        /// Protected so derived sessions can reach it; the constructor and LogoutCleanup both
        /// assign a new NodeProfile instead of null, so the null checks in the accessors guard
        /// against a subclass clearing it.
        /// </summary>
        protected NodeProfile _profile;
        /// <summary>
        /// Login client used for the first login step before the profile's own Login, Migrate and
        /// Logout calls; fetched once in the constructor from the online service locator.
        /// </summary>
        private UbiservicesRestClient _ubiservices;

        #region Public Events

        /// <summary>
        /// ProfileReady fires once per login cycle on the first load that passes all integrity
        /// checks; the EventHandler-style events below always pass this session as sender, not the
        /// profile.
        /// </summary>
        public event Action<NodeProfile> ProfileReady;
        public event Action ProfileDisconnected;
        public event EventHandler<NodeProfileEventArgs> LoginCompleted;
        public event EventHandler<NodeProfileEventArgs> LogoutCompleted;
        public event EventHandler<NodeProfileEventArgs> LogoutDetected;
        public event EventHandler<NodeProfileEventArgs> LoadCompleted;
        public event EventHandler<NodeProfileEventArgs> DeckCreationCompleted;
        public event EventHandler<NodeProfileEventArgs> DeckModificationCompleted;
        public event EventHandler<NodeProfileEventArgs> DeckDeletionCompleted;
        public event EventHandler<NodeProfileEventArgs> SeasonReset;
        public event EventHandler<NodeProfileEventArgs> MissionsRefreshed;
        public event EventHandler<NodeProfileEventArgs> QuestsRefreshed;
        public event EventHandler<NodeProfileEventArgs> PackOpeningCompleted;
        public event EventHandler<NodeProfileEventArgs> FbCounterUpdatedComplete;
        public event EventHandler<NodeProfileEventArgs> CardCreationCompleted;
        public event EventHandler<NodeProfileEventArgs> CardDestroyCompleted;
        public event EventHandler<NodeProfileEventArgs> CurrencyGainCompleted;
        public event EventHandler<NodeProfileEventArgs> ChangeUsernameCompleted;

        /// <summary>
        /// Started events fire right after the matching task is handed to the profile, carrying the
        /// command so listeners can show pending state before the server answers.
        /// </summary>
        public event Action<CreateCardProfileCommand> CardCreationStarted;
        public event Action<DestroyCardProfileCommand> CardDestroyStarted;
        public event Action<CollectMissionRewardProfileCommand> CollectMissionRewardStarted;
        public event Action CollectMissionRewardCompleted;
        public event Action<NotifyTutorialMissionEndProfileCommand> NotifyTutorialMissionEndStarted;
        public event Action NotifyTutorialMissionEndCompleted;

        public event Action<ModifyDeckProfileCommand> DeckModifyDeckStarted;
        
        public event Action<SecondaryTradeProfileCommand> SecondaryTradeStarted;
        public event Action SecondaryTradeCompleted;

        public event Action<InitPrimaryTradeProfileCommand> PrimaryTradeStarted;
        public event Action PrimaryTradeCompleted;

        public event Action QuestResetCompleted;
        #endregion

        #region Public Access

        public NodeProfile Profile
        {
            get { return _profile; }
        }

        public string Username
        {
            // Falls back to an empty string when either the profile or its gamertag is missing, so
            // callers can concatenate the result without null checks.
            get { return _profile != null && _profile.gamertag != null ? _profile.gamertag.Username : string.Empty; }
        }

        public string UserId
        {
            get { return _profile != null ? _profile.id : string.Empty; }
        }

        /// <summary>
        /// Adds the stored play time to the live session stopwatch, truncating fractions: a stored
        /// 3600 plus 90.7 seconds of session yields 3690. The stopwatch is paused while the
        /// application is paused, so background time is not counted.
        /// </summary>
        public int TimeInGame
        {
            get { return Profile.TimeInGame + (int)SessionDurationInSeconds; }
        }

        /// <summary>
        /// Reads the stopwatch created by StartSessionTimer on a successful login.
        /// </summary>
        private double SessionDurationInSeconds
        {
            get { return _sessionDuration.Elapsed.TotalSeconds; }
        }

        #region Card Relative Accessors

        // Cards Collection
        public CardsCollection CardsCollection
        {
            get { return _profile != null ? _profile.CardsCollection : null; }
        }

        // Return true if the card is new
        public bool IsNewCard(int cardId, CardAlternateRarity rarity)
        {
            // Delegates to the CardsCollection property, which reads through the same profile
            // checked here.
            if (_profile != null)
                return CardsCollection.IsNewCard(cardId, rarity);
            return false;
        }

        // Unset a specific card as 'new'
        public void UnsetCardAsNew(int cardId, CardAlternateRarity rarity)
        {
            if (_profile != null)
                _profile.UnsetCardAsNew(cardId, rarity);
        }

        // Return the temporary number of card in collection by class
        public int GetClassOwnedCardsCount(CharacterClassType characterClassType)
        {
            // Counts distinct card ids rather than collected entries, so one card owned in several
            // alternate rarities counts once; returns 0 when there is no collection.
            int classCardCount = 0;
            if (CardsCollection != null)
            {
                // Keeps only released cards of the requested class and sorts by id so equal ids
                // sit next to each other for the run-counting loop below.
                var uniqueCards = (from card in CardsCollection.AllUniqueCards.Distinct()
                                   where card.Infos.Released && card.Infos.Class == characterClassType
                                   select card).OrderBy(card => card.CardId);

                // Starts below any valid id so the first card always opens a new run; for sorted
                // ids 7, 7, 9 the count goes 1, 1, 2.
                int current = -1;
                foreach (CollectedCard c in uniqueCards)
                {
                    if (c.CardId != current)
                    {
                        classCardCount++;
                        current = c.CardId;
                    }
                }
            }
            return classCardCount;
        }

        #endregion

        #region Decks Relative Accessors

        public List<DeckHolder> DecksCollection
        {
            get { return _profile != null ? _profile.DecksCollection : null; }
        }

        #endregion

        #region Level/Progression Relative Accessors

        /// <summary>
        /// Both level arrays are indexed by the numeric value of the class enum, so the enum order
        /// must match the order of the server arrays; 0 is returned when the profile or the array
        /// is missing.
        /// </summary>
        public int GetLevelOfClass(CharacterClassType characterClassType)
        {
            int result = 0;
            var levels = _profile != null ? _profile.data.sec.level : null;
            if (levels != null)
            {
                result = levels[(int)characterClassType];
            }
            return result;
        }

        public int GetXpInLevelOfClass(CharacterClassType characterClassType)
        {
            int result = 0;
            var levels = _profile != null ? _profile.data.sec.xpInLevel : null;
            if (levels != null)
            {
                result = levels[(int)characterClassType];
            }
            return result;
        }

        /// <summary>
        /// One flag per mission of the current set; null when no profile is loaded.
        /// </summary>
        public bool[] CurrentCompletedMissions
        {
            get
            {
                return _profile != null ? _profile.data.sec.currentCompletedMissions : null;
            }
        }

        #endregion

        /// <summary>
        /// Fallbacks differ by property: Rank uses -1 without a profile while Stars, Position,
        /// Currency, BoosterCount and Season use 0.
        /// </summary>
        public int Rank
        {
            get { return _profile != null ? _profile.Rank : -1; }
        }

        public int Stars
        {
            get { return _profile != null ? _profile.Stars : 0; }
        }

        public int Position
        {
            get { return _profile != null ? _profile.Position : 0; }
        }

        public int Currency
        {
            get { return _profile != null ? _profile.Currency : 0; }
        }

        public int BoosterCount
        {
            get { return _profile != null ? _profile.data.sec.boosterCount : 0; }
        }

        public int Season
        {
            get { return _profile != null ? _profile.season : 0; }
        }

        /// <summary>
        /// True only when a profile exists and reports itself logged in; a fresh profile after
        /// logout makes this false.
        /// </summary>
        public bool LoggedIn
        {
            get { return _profile != null && _profile.isLoggedIn; }
        }

        /// <summary>
        /// The debug skip flag makes the getter report true even without a profile; the setter only
        /// writes when a profile exists, so with no profile a set is silently dropped.
        /// </summary>
        public bool HasFinishedTutorialOnce
        {
            get { return DebugConstants.SkipTutorial || _profile != null && GlobalOnboarding.HasFinishedTutorialOnce; }
            // Reads the whole onboarding record, changes one field and writes the whole record
            // back under the onboarding property; the same pattern is used by every onboarding
            // setter below.
            set 
            {
                if (_profile != null)
                {
                    var onboarding = GlobalOnboarding;
                    onboarding.HasFinishedTutorialOnce = value;
                    GlobalOnboarding = onboarding;
                }
            }
        }

        /// <summary>
        /// Same read-change-write pattern and debug override as HasFinishedTutorialOnce, for a
        /// different onboarding flag.
        /// </summary>
        public bool HasSeenPractice
        {
            get { return DebugConstants.SkipTutorial || _profile != null && GlobalOnboarding.HasSeenPractice; }
            set
            {
                if (_profile != null)
                {
                    var onboarding = GlobalOnboarding;
                    onboarding.HasSeenPractice = value;
                    GlobalOnboarding = onboarding;
                }
            }
        }

        /// <summary>
        /// Same read-change-write pattern and debug override as HasFinishedTutorialOnce, for a
        /// different onboarding flag.
        /// </summary>
        public bool HasSeenFuryChoice
        {
            get { return DebugConstants.SkipTutorial || _profile != null && GlobalOnboarding.HasSeenFuryChoice; }
            set
            {
                if (_profile != null)
                {
                    var onboarding = GlobalOnboarding;
                    onboarding.HasSeenFuryChoice = value;
                    GlobalOnboarding = onboarding;
                }
            }
        }

        /// <summary>
        /// Same read-change-write pattern and debug override as HasFinishedTutorialOnce, for a
        /// different onboarding flag.
        /// </summary>
        public bool HasSeenPvp
        {
            get { return DebugConstants.SkipTutorial || _profile != null && GlobalOnboarding.HasSeenPvp; }
            set
            {
                if (_profile != null)
                {
                    var onboarding = GlobalOnboarding;
                    onboarding.HasSeenPvp = value;
                    GlobalOnboarding = onboarding;
                }
            }
        }

        //Flurry Related Properties
        public int NbOfNewMission
        {
            // Stored in the profile's public data by property name, like the other analytics
            // counters below, so it travels with the profile rather than the device.
            get { return ReadPublicData<int>("nbOfNewMissions"); }
            set { this.WritePublicData<int>("nbOfNewMissions", value); }
        }

        /// <summary>
        /// Accepts two stored shapes: an int count of seconds, or an older DateTime value that is
        /// converted on first read.
        /// </summary>
        public int FlurryPlayerLastConnection
        {
            get 
            {
                int lastConnectionDate;
                try
                {
                    // A stored DateTime makes this typed read throw InvalidCastException, which
                    // sends control to the conversion branch.
                    lastConnectionDate = ReadPublicData<int>("FlurryPlayerLastConnection");
                }
                catch (InvalidCastException)
                {
                    // Converts to whole seconds since the Unix epoch, truncating: a time 100.9
                    // seconds after the epoch becomes 100.
                    DateTime rt = ReadPublicData<DateTime>("FlurryPlayerLastConnection");
                    lastConnectionDate = (int)(rt - JsTime.UnixEpoch).TotalSeconds;
                    // Writes the converted int back so later reads take the int path and skip the
                    // exception.
                    WritePublicData<int>("FlurryPlayerLastConnection", lastConnectionDate);
                }
                return lastConnectionDate;
            }
            set 
            { 
                 this.WritePublicData<int>("FlurryPlayerLastConnection", value); 
            }
        }

        public int FlurrySessionNb
        {
            get { return ReadPublicData<int>("FlurrySessionNb"); }
            set { this.WritePublicData<int>("FlurrySessionNb", value); }
        }

        public int FlurryPrimaryStoreVisits
        {
            get { return ReadPublicData<int>("FlurryPrimaryStoreVisits"); }
            set { this.WritePublicData<int>("FlurryPrimaryStoreVisits", value); }
        }
        public float FlurryMoneySpent
        {
            get { return ReadPublicData<float>("FlurryMoneySpent"); }
            set { this.WritePublicData<float>("FlurryMoneySpent", value); }
        }

        /// <summary>
        /// The daily villain counts as seen once the quest onboarding step has moved past 0.
        /// </summary>
        public bool HasSeenDailyVillain
        {
            get { return DebugConstants.SkipTutorial || _profile != null && GlobalOnboarding.QuestStep > 0; }
        }

        /// <summary>
        /// Derived from the server-side opened pack count rather than an onboarding flag, so any
        /// pack opening, tutorial or not, makes it true.
        /// </summary>
        public bool HasOpenedOneCardPack
        {
            get { return DebugConstants.SkipTutorial || _profile != null && _profile.data.sec.openedPackCount > 0; }
        }

        /// <summary>
        /// Stored as the tutorial step of the onboarding record; reads 0 without a profile, and
        /// sets without a profile are dropped.
        /// </summary>
        public int LastSuccessfulMission
        {
            get { return _profile != null ? GlobalOnboarding.TutorialStep : 0; }
            set 
            { 
                if (_profile != null)
                {
                    var onboarding = GlobalOnboarding;
                    onboarding.TutorialStep = value;
                    GlobalOnboarding = onboarding;
                }
            }
        }

        /// <summary>
        /// Returns the fixed value 5 when there is no profile or the debug skip flag is set; the
        /// setter still writes only to a real profile.
        /// </summary>
        public int MainMenuOnboarding
        {
            get { return (_profile != null && !DebugConstants.SkipTutorial) ? GlobalOnboarding.MainMenuStep : 5; }
            set 
            { 
                if (_profile != null)
                {
                    var onboarding = GlobalOnboarding;
                    onboarding.MainMenuStep = value;
                    GlobalOnboarding = onboarding;
                }
            }
        }

        /// <summary>
        /// Returns the fixed value 3 when there is no profile or the debug skip flag is set.
        /// </summary>
        public int DeckBuilderOnboarding
        {
            get { return (_profile != null && !DebugConstants.SkipTutorial)  ? GlobalOnboarding.DeckBuilderStep : 3; }
            set 
            { 
                if (_profile != null)
                {
                    var onboarding = GlobalOnboarding;
                    onboarding.DeckBuilderStep = value;
                    GlobalOnboarding = onboarding;
                }
            }
        }

        /// <summary>
        /// Returns the fixed value 4 when there is no profile or the debug skip flag is set.
        /// </summary>
        public int CraftingOnboarding
        {
            get { return (_profile != null && !DebugConstants.SkipTutorial) ? GlobalOnboarding.CraftingStep : 4; }
            set 
            { 
                if (_profile != null)
                {
                    var onboarding = GlobalOnboarding;
                    onboarding.CraftingStep = value;
                    GlobalOnboarding = onboarding;
                }
            }
        }

        /// <summary>
        /// Returns the fixed value 3 when there is no profile or the debug skip flag is set;
        /// HasSeenDailyVillain reads the same step.
        /// </summary>
        public int QuestOnboarding
        {
            get { return _profile != null && !DebugConstants.SkipTutorial ? GlobalOnboarding.QuestStep : 3; }
            set 
            { 
                if (_profile != null)
                {
                    var onboarding = GlobalOnboarding;
                    onboarding.QuestStep = value;
                    GlobalOnboarding = onboarding;
                }
            }
        }

        /// <summary>
        /// Only acts in debug builds; the profile builds the skipped onboarding record and it is
        /// stored as the new onboarding value.
        /// </summary>
        public void SkipOnboarding()
        {
            if (_profile != null && BuildInfo.isDebug)
            {
                GlobalOnboarding = _profile.SkipOnboarding();
            }
        }

        /// <summary>
        /// Pending purchase is stored in two places, the profile's public data and three
        /// PlayerPrefs keys, so it can still be recovered from the device when the profile copy is
        /// absent or empty.
        /// </summary>
        public PurchaseData PendingPurchase
        {
            get
            {
                PurchaseData publicData = ReadPublicData<PurchaseData>("pendingPurchase");
                // A null or empty profile copy triggers the device fallback; if PlayerPrefs holds
                // nothing either, each field ends up as the PlayerPrefs default string.
                if (publicData == null || publicData.isEmpty)
                {
                    publicData = new PurchaseData(string.Empty, string.Empty, string.Empty);

                    publicData.productId = PlayerPrefs.GetString(PPPP_PRODUCT_ID);
                    publicData.purchaseNumber = PlayerPrefs.GetString(PPPP_PURCHASE_NUMBER);
                    publicData.transactionId = PlayerPrefs.GetString(PPPP_TRANSACTION_ID);
                }

                return publicData;
            }
            set
            {
                // A null assignment is turned into an all-empty record so both stores are
                // overwritten, which is how a pending purchase is cleared.
                PurchaseData valueToSet = value;
                if (valueToSet == null)
                {
                    valueToSet = new PurchaseData(string.Empty, string.Empty, string.Empty);
                }
                WritePublicData<PurchaseData>("pendingPurchase", valueToSet);

                // Mirrors every field to PlayerPrefs after the profile write so the device copy
                // matches the profile copy.
                PlayerPrefs.SetString(PPPP_PRODUCT_ID, valueToSet.productId);
                PlayerPrefs.SetString(PPPP_PURCHASE_NUMBER, valueToSet.purchaseNumber);
                PlayerPrefs.SetString(PPPP_TRANSACTION_ID, valueToSet.transactionId);
            }
        }

        /// <summary>
        /// Without a profile the id stays empty and FindDeck is called with Guid.Empty, which only
        /// matches a deck whose id is empty.
        /// </summary>
        public DeckHolder LastUsedDeck
        {
            get 
            {
                Guid lastUsedDeckId = Guid.Empty;
                if (_profile != null)
                {
                    LastUsedDecksList lastUsedDecks = ReadPublicData<LastUsedDecksList>("lastUsedDecks");
                    // Reads the overall last played deck id, as opposed to the per-class id used
                    // by GetLastUsedDeckFor.
                    lastUsedDeckId = lastUsedDecks.LastPlayedDeckId;
                }
                return FindDeck(lastUsedDeckId);
            }
        }

        /// <summary>
        /// Looks up the last deck played with the given class and resolves it against the current
        /// deck list, so a deleted deck yields null.
        /// </summary>
        public DeckHolder GetLastUsedDeckFor(CharacterClassType characterClassType)
        {
            Guid lastUsedDeckId = Guid.Empty;
            if (_profile != null)
            {
                LastUsedDecksList lastUsedDecks = ReadPublicData<LastUsedDecksList>("lastUsedDecks");
                lastUsedDeckId = lastUsedDecks.GetLastPlayedDeckIdBy(characterClassType);
            }
            return FindDeck(lastUsedDeckId);
        }

        /// <summary>
        /// Read-change-write on the stored list: only the entry for this class is replaced before
        /// the whole list is written back.
        /// </summary>
        public void SetLastUsedDeck(Guid deckId, CharacterClassType characterClassType)
        {
            if (_profile != null)
            {
                LastUsedDecksList lastUsedDecks = ReadPublicData<LastUsedDecksList>("lastUsedDecks");
                lastUsedDecks.SetLastPlayedDeckId(deckId, characterClassType);
                WritePublicData<LastUsedDecksList>("lastUsedDecks", lastUsedDecks);
            }
        }

        /// <summary>
        /// Returns 0 when there is no profile; otherwise the stored list decides the value for the
        /// class.
        /// </summary>
        public int GetLastUsedFuryFor(CharacterClassType characterClassType)
        {
            int lastUsedFury = 0;
            if (_profile != null)
            {
                LastUsedFuriesList lastUsedFuries = ReadPublicData<LastUsedFuriesList>("lastUsedFuries");
                lastUsedFury = lastUsedFuries.GetLastUsedFuryBy(characterClassType);
            }
            return lastUsedFury;
        }

        /// <summary>
        /// Read-change-write on the stored furies list, same pattern as SetLastUsedDeck.
        /// </summary>
        public void SetLastUsedFury(int fury, CharacterClassType characterClassType)
        {
            if (_profile != null)
            {
                LastUsedFuriesList lastUsedFuries = ReadPublicData<LastUsedFuriesList>("lastUsedFuries");
                lastUsedFuries.SetLastUsedFuryBy(fury, characterClassType);
                WritePublicData<LastUsedFuriesList>("lastUsedFuries", lastUsedFuries);
            }
        }

        public MissionParametersList MissionParameters
        {
            get
            {
                return _profile != null ? _profile.MissionsParameters : null;
            }
        }

        /// <summary>
        /// Set to true by LogoutCleanup and by invalid-token handling; nothing in this class clears
        /// it again.
        /// </summary>
        public bool PreventAutoLogin
        {
            get
            {
                return _preventAutoLogin;
            }
        }

        /// <summary>
        /// False without a profile; otherwise the profile decides.
        /// </summary>
        public bool IsCharacterClassUnlocked(CharacterClassType classToTest)
        {
            return _profile != null && _profile.IsCharacterClassUnlocked(classToTest);
        }

        /// <summary>
        /// Returns false as soon as any deck holds more copies of the card in this rarity than
        /// cardCount; for a deck holding 3 and a cardCount of 2 the answer is false. An empty deck
        /// list gives true.
        /// </summary>
        public bool HasEnoughCardsForPlayerDecks(int cardId, CardAlternateRarity alternateRarity, int cardCount)
        {
            foreach (DeckHolder deck in DecksCollection)
            {
                if (deck.Cards.GetCardQuantity(cardId, alternateRarity) > cardCount)
                {
                    return false;
                }
            }
            return true;
        }

        public int OrderedMissionIndex
        {
            get
            {
                return _profile != null ? _profile.data.sec.orderedMissionIndex : 0;
            }
        }

        /// <summary>
        /// Counts the furies the class can use at its current level: the basic one plus each of
        /// indices 1 to 4 whose unlock level is positive and reached.
        /// </summary>
        public int GetUnlockedFuriesCount(CharacterClassType classType)
        {
            int unlocked = 1; // basic fury is already unlocked
            int level = GetLevelOfClass(classType);

            Assets.Scripts.DataHolders.CharacterClassHolder furyHolder = Globals.CharacterClassesDatabase;
            // Index 0 is skipped because the basic fury is counted by the initial value; the loop
            // caps the result at 5.
            for (int FuryIndex = 1; FuryIndex < 5; FuryIndex++)
            {
                int UnlockLevel = furyHolder.GetUnlockingLevel(FuryIndex);
                // An unlock level of 0 or less never unlocks; for class level 6 and unlock levels
                // 3, 5, 8 and 0 the result is 1 + 2 = 3.
                if (UnlockLevel > 0 && level >= UnlockLevel)
                    unlocked++;
            }

            return unlocked;
        }

        public AchievmentList CompletedAchievmentList
        {
            get
            {
                return _profile != null ? _profile.data.sec.CompletedAchievmentList : null;
            }
        }

        public QuestsParametersList QuestParameters
        {
            get
            {
                return _profile != null ? _profile.data.sec.QuestsParametersList : null;
            }
        }

        /// <summary>
        /// Backs all onboarding properties; every setter goes through it so one record holds all
        /// onboarding steps and flags.
        /// </summary>
        private Onboarding GlobalOnboarding
        {
            get { return ReadPublicData<Onboarding>("onboarding"); }
            set { WritePublicData<Onboarding>("onboarding", value); }
        }

        /// <summary>
        /// Returns -1 without a profile, matching the fallback used by Rank.
        /// </summary>
        public int LastSeasonRank
        {
            get
            {
                return _profile != null ? _profile.data.sec.previousSeason.rank : -1;
            }
        }

        public int MedalCount
        {
            get
            {
                return _profile != null ? _profile.data.sec.medal : 0;
            }
        }
        
        #endregion

        /// <summary>
        /// Internal so only this assembly creates sessions; a null profile is replaced by an empty
        /// NodeProfile so member access on _profile does not fail before login.
        /// </summary>
        internal ProfileSession(NodeProfile profile)
        {
            _profile = profile != null ? profile : new NodeProfile();
            _firstProfileLoadDone = false;
            // The service stored under this key is cast directly, so a different registered type
            // raises InvalidCastException here.
            _ubiservices = (Assets.Scripts.NetworkClasses.UbiservicesRestClient)OnlineServiceLocator.GetOnlineService(OnlineServiceKey.VALLARA);
            RegisterCommandHandlers();
            // Subscribes to a static event, so an invalid token anywhere in the online service
            // reaches this session's logout cleanup.
            NodeOnlineService.InvalidTokenDetected += new EventHandler<EventArgs>(InvalidTokenDetectedHandler);
            // Listen to application live cycle
            Globals.ApplicationSupervisor.ApplicationPaused += OnApplicationPaused;
            // Pause and resume stop and restart the session stopwatch that feeds TimeInGame.
            Globals.ApplicationSupervisor.ApplicationResumed += OnApplicationResumed;
        }

        /// <summary>
        /// Each command type may appear only once: the dictionary Add in
        /// RegisterProfileCommandHandler throws ArgumentException on a duplicate type.
        /// </summary>
        protected void RegisterCommandHandlers()
        {
            RegisterProfileCommandHandler<LoginProfileCommand>(OnLoginProfileCommand);
            RegisterProfileCommandHandler<LogoutProfileCommand>(OnLogoutProfileCommand);
            RegisterProfileCommandHandler<LoadProfileCommand>(OnLoadProfileCommand);
            RegisterProfileCommandHandler<CreateDeckProfileCommand>(OnCreateDeckProfileCommand);
            RegisterProfileCommandHandler<ModifyDeckProfileCommand>(OnModifyDeckProfileCommand);
            RegisterProfileCommandHandler<DeleteDeckProfileCommand>(OnDeleteDeckProfileCommand);
            RegisterProfileCommandHandler<InitPrimaryTradeProfileCommand>(OnInitPrimaryTradeProfileCommand);
            RegisterProfileCommandHandler<ExecPrimaryTradeProfileCommand>(OnExecPrimaryTradeProfileCommand);
            RegisterProfileCommandHandler<SecondaryTradeProfileCommand>(OnSecondaryTradeProfileCommand);
            RegisterProfileCommandHandler<OpenPackProfileCommand>(OnOpenPackProfileCommand);
            RegisterProfileCommandHandler<NotifyTutorialMissionEndProfileCommand>(OnNotifyTutorialMissionEndProfileCommand);
            RegisterProfileCommandHandler<ChangeUsernameProfileCommand>(OnChangeUsernameProfileCommand);
            RegisterProfileCommandHandler<MigrationProfileCommand>(OnMigrationProfileCommand);
            RegisterProfileCommandHandler<CollectMissionRewardProfileCommand>(OnCollectMissionRewardProfileCommand);
            RegisterProfileCommandHandler<CollectLevelRewardProfileCommand>(OnCollectLevelRewardProfileCommand);
            RegisterProfileCommandHandler<ClaimAchievmentRewardProfileCommand>(OnClaimAchievmentRewardProfileCommand);
            RegisterProfileCommandHandler<PopulateMissionsProfileCommand>(OnPopulateMissionsProfileCommand);
            RegisterProfileCommandHandler<UpdateOrederedMissionIndexProfileCommand>(OnUpdateOrderedMissionIndexProfileCommand);
            RegisterProfileCommandHandler<UpdateFacebookConnectCountCommand>(OnUpdateFbCounterProfileCommand);
            RegisterProfileCommandHandler<CreateCardProfileCommand>(OnCreateCardProfileCommand);
            RegisterProfileCommandHandler<DestroyCardProfileCommand>(OnDestroyCardProfileCommand);
        }

        /// <summary>
        /// Wraps the typed callback in an untyped one so commands can be dispatched by their
        /// runtime type from a single dictionary.
        /// </summary>
        private void RegisterProfileCommandHandler<TCommand>(Action<TCommand> onCommand) where TCommand : ProfileCommand
        {
            _commandHandlers.Add(typeof(TCommand), (command) => onCommand((TCommand)command));
        }

        #region Public Methods

        /// <summary>
        /// Entry point for all profile changes: only one command runs at a time, and the handler is
        /// called once when that command and any follow-up reload have finished.
        /// </summary>
        public void RequestProfileCommand(ProfileCommand command, EventHandler<NodeProfileEventArgs> handler)
        {
            // A null current command means the pipeline is idle, so the command starts right away.
            if (_currentCommand == null)
            {
                // Process the command add register handler
                ProcessCommandRequest(command, handler);
            }
            else
            {
                // Keep the command in queue
                _commandsQueue.Enqueue(command);
                // Commands and handlers go into two parallel queues; they are always enqueued and
                // dequeued together so the handler at each position belongs to the command at the
                // same position.
                _handlersQueue.Enqueue(handler);
            }
        }

        #endregion

        #region Profile Data getters/setters

        /// <summary>
        /// Thin forwarder so every public data access in this class goes through the profile's own
        /// typed reader.
        /// </summary>
        private T ReadPublicData<T>(string property)
        {
            return _profile.ReadPublicData<T>(property);
        }

        /// <summary>
        /// Public so other code can store extra values in the profile's public data under its own
        /// property names.
        /// </summary>
        public void WritePublicData<T>(string property, T value)
        {
            _profile.WritePublicData<T>(property, value);
        }

        #endregion

        #region Profile Automatic or Event driven logic

        /// <summary>
        /// Lowers the tutorial step by one through the onboarding setter; without a profile the
        /// getter gives 0 and the setter drops the write.
        /// </summary>
        public void DecrementLastSuccessfulMission()
        {
            LastSuccessfulMission--;
        }

        #endregion

        #region Profile Command Process

        /// <summary>
        /// Commands waiting while another runs; drained one at a time by
        /// ExecuteCurrentCommandHandler.
        /// </summary>
        private Queue<ProfileCommand> _commandsQueue = new Queue<ProfileCommand>();
        private Queue<EventHandler<NodeProfileEventArgs>> _handlersQueue = new Queue<EventHandler<NodeProfileEventArgs>>();
        /// <summary>
        /// Non-null while a command is running, including during its follow-up reload;
        /// RequestProfileCommand queues new commands while it is set.
        /// </summary>
        private ProfileCommand _currentCommand;
        /// <summary>
        /// Callback of the running command; taken out and cleared before it is called.
        /// </summary>
        private EventHandler<NodeProfileEventArgs> _currentCommandHandler;

        // Store pending result when command completed and task submission required
        NodeProfileEventArgs _currentCommandResult;
        /// <summary>
        /// Maps each exact command type to its handler; filled once by RegisterCommandHandlers.
        /// </summary>
        private readonly Dictionary<Type, Action<ProfileCommand>> _commandHandlers = new Dictionary<Type, Action<ProfileCommand>>();

        // Current strategy does not ensure that command handlers are called in the registration order
        // Using by example IList would require to clean handlers list in case of command abortion
        private void ProcessCommandRequest(ProfileCommand command, EventHandler<NodeProfileEventArgs> handler)
        {
            // Records the command and its callback before execution so any completion handler
            // reached during execution reports to this caller.
            _currentCommand = command;
            _currentCommandHandler = handler;
            ExecuteProfileCommand(command);
        }

        /// <summary>
        /// Second step of multi-step commands: the task result is kept so the caller gets it, not
        /// the reload result, when the reload succeeds.
        /// </summary>
        private void ExecuteLoadProfileCommandAfterTaskCompleted(NodeProfileEventArgs e)
        {
            // Store the current result to propagate at the end of the command
            _currentCommandResult = e;

            // Runs the load directly rather than through RequestProfileCommand, so the original
            // command stays current and nothing queued starts between the task and the reload.
            LoadProfileCommand loadCommand = new LoadProfileCommand();
            ExecuteProfileCommand(loadCommand);
        }

        /// <summary>
        /// Dispatches on the exact runtime type; a command whose type has no entry does nothing
        /// here.
        /// </summary>
        private void ExecuteProfileCommand(ProfileCommand command)
        {
            Action<ProfileCommand> commandHandler;
            if (_commandHandlers.TryGetValue(command.GetType(), out commandHandler))
            {
                commandHandler(command);
            }
        }

        /// <summary>
        /// Hands the task to the profile; the caller must subscribe to TaskCompleted before this
        /// call so the completion is not missed.
        /// </summary>
        private void ExecuteProfileTask(ProfileTask task)
        {
            _profile.RequestTask(task);
        }

        #region regular commands

        private void OnChangeUsernameProfileCommand(ChangeUsernameProfileCommand command)
        {
            // One-step command: no reload follows, so the handler below completes the command
            // directly.
            _profile.ChangeUsernameCompleted += new EventHandler<NodeProfileEventArgs>(ChangeUsernameCompletedHandler);
            _profile.ChangeUsername(command.Username);
        } 
        /// <summary>
        /// Login has two steps: the REST client login first, then the profile login with the id and
        /// ticket it returns.
        /// </summary>
        protected virtual void OnLoginProfileCommand(LoginProfileCommand command)
        {
            // With no mail address given, credentials can come from a JSON file in the working
            // directory, read with FullSerializer into LoginInfos.
            if (command.MailAddress == string.Empty && File.Exists("autologin.txt"))
            {
                LoginInfos infos = new LoginInfos();
                string json = File.ReadAllText("autologin.txt");
                fsData data;
                fsJsonParser.Parse(json, out data);
                fsSerializer serializer = new fsSerializer();
                serializer.TryDeserialize(data, ref infos);
                command.MailAddress = infos.MailAddress;
                command.Password = infos.Password;
            }

            // The key is kept in a field because it is needed only in the second login step,
            // inside the completion handler.
            _key = command.Key;
            _ubiservices.LoginCompleted += new EventHandler<NodeProfileEventArgs>(UbiservicesRegularLoginCompletedHandler);
            _ubiservices.Login(command.MailAddress, command.Password);
        }

        /// <summary>
        /// Uses the same REST login first, then migrates the profile instead of logging it in; the
        /// force flag is kept for that second step.
        /// </summary>
        protected virtual void OnMigrationProfileCommand(MigrationProfileCommand command)
        {
            _forceMigration = command.Force;
            _ubiservices.LoginCompleted += new EventHandler<NodeProfileEventArgs>(UbiservicesMigrationLoginCompletedHandler);
            _ubiservices.Login(command.MailAddress, command.Password);
        }

        /// <summary>
        /// Unsubscribes first so this handler reacts only to the login it was registered for.
        /// </summary>
        private void UbiservicesRegularLoginCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            _ubiservices.LoginCompleted -= UbiservicesRegularLoginCompletedHandler;
            if (e.success)
            {
                // A successful result is expected to carry the login details, so it is cast to the
                // login info type for the id and ticket.
                Assets.Scripts.NetworkClasses.UbiserviceLoginInfos info = (Assets.Scripts.NetworkClasses.UbiserviceLoginInfos)e;
                _profile.LoginCompleted += new EventHandler<NodeProfileEventArgs>(LoginCompletedHandler);
                _profile.Login(info.UplayId, info.VallaraTicket, _key, true);
            }
            else
            {
                // A failed REST login ends the command at once with that error; the profile login
                // is never tried.
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Same shape as the regular login handler, but the second step calls Migrate and its
        /// result goes to MigrationCompletedHandler.
        /// </summary>
        private void UbiservicesMigrationLoginCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            _ubiservices.LoginCompleted -= UbiservicesMigrationLoginCompletedHandler;
            if (e.success)
            {
                Assets.Scripts.NetworkClasses.UbiserviceLoginInfos info = (Assets.Scripts.NetworkClasses.UbiserviceLoginInfos)e;
                _profile.MigrationCompleted += new EventHandler<NodeProfileEventArgs>(MigrationCompletedHandler);
                _profile.Migrate(info.UplayId, info.VallaraTicket, _forceMigration);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Marks the profile as logging out before anything else so a token failure raised during
        /// logout is ignored by InvalidTokenDetectedHandler.
        /// </summary>
        private void OnLogoutProfileCommand(LogoutProfileCommand obj)
        {
            _profile.IsLoggingOut = true;
            // Pending tracking data is flushed while the logged-in profile still exists, before
            // cleanup terminates tracking.
            TrackingManager.Flush(true);
            _profile.LogoutCompleted += new EventHandler<NodeProfileEventArgs>(LogoutCompletedHandler);
            _profile.Logout();
        }

        /// <summary>
        /// Cleanup runs whether or not the profile logout succeeded; a failure is only logged as a
        /// warning.
        /// </summary>
        private void LogoutCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.LogoutCompleted -= LogoutCompletedHandler;
            
            if (!e.success)
            {
                UnityEngine.Debug.LogWarning("Fail to logout from Front-End:" + e.errorMessage);
            }

            // Cleanup must precede the REST logout and the callback so listeners already see the
            // fresh, logged-out profile.
            LogoutCleanup();

            _ubiservices.LogoutCompleted += new EventHandler<NodeProfileEventArgs>(UbiservicesLogoutCompletedHandler);
            _ubiservices.Logout();

            // The caller's callback gets the profile logout result; the REST logout result is only
            // logged by its own handler.
            ExecuteCurrentCommandHandler(e);
        }

        /// <summary>
        /// Resets all per-login state: a new empty profile, auto login blocked, first-load and
        /// upgrade flags cleared, token timer stopped and tracking terminated.
        /// </summary>
        private void LogoutCleanup()
        {
            FlurryTrackingManager.LogoutCompletedHandler();
            // Replacing the object drops every event subscription made on the previous profile.
            _profile = new NodeProfile();
            _preventAutoLogin = true;
            // Cleared so the next successful load after a new login raises ProfileReady again.
            _firstProfileLoadDone = false;
            _hasTriedUpgrading = false;
            StopCheckTokenTimer();
            TrackingManager.Term();
        }

        /// <summary>
        /// Clears the logging-out flag on the current profile and logs the REST logout outcome; it
        /// does not call any command callback.
        /// </summary>
        private void UbiservicesLogoutCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            _ubiservices.LogoutCompleted -= UbiservicesLogoutCompletedHandler;
            _profile.IsLoggingOut = false;

            if (e.success)
            {
                UnityEngine.Debug.Log("Successfully logout");
            }
            else
            {
                UnityEngine.Debug.LogError("Fail to logout : " + e.errorMessage);
            }
        }

        /// <summary>
        /// The load command's lock and history options are passed straight to the profile;
        /// LoadCompletedHandler decides whether the load finishes the command or triggers a repair
        /// task.
        /// </summary>
        private void OnLoadProfileCommand(LoadProfileCommand command)
        {
            _profile.LoadCompleted += new EventHandler<NodeProfileEventArgs>(LoadCompletedHandler);
            _profile.Load(command.AcquireLock, command.IncludeHistory);
        }

        /// <summary>
        /// Force flag of the last migration command, read when its REST login completes.
        /// </summary>
        private bool _forceMigration;
        /// <summary>
        /// Allows only one upgrade attempt per login cycle; cleared by LogoutCleanup.
        /// </summary>
        private bool _hasTriedUpgrading;
        private bool _preventAutoLogin;
        /// <summary>
        /// Set after the first complete load raises ProfileReady.
        /// </summary>
        private bool _firstProfileLoadDone;
        /// <summary>
        /// Set while a quest reset is in flight; still set on the next load means the reset did not
        /// fix the data, so a warning is logged instead of retrying.
        /// </summary>
        private bool _pendingQuestsReset;
        /// <summary>
        /// Same guard as the quest flag, for mission resets.
        /// </summary>
        private bool _pendingMissionsReset;
        protected string _key;

        #endregion

        #region complex commands (command then task then load commands)

        /// <summary>
        /// Validation failures throw before any task is sent; the create task then runs, and on
        /// success the profile is reloaded before the caller is answered.
        /// </summary>
        private void OnCreateDeckProfileCommand(CreateDeckProfileCommand command)
        {
            if (command.Deck == null)
            {
                throw new Exception("Null deck in CreateDeck command");
            }

            // A deck whose id already exists in the local collection cannot be created again.
            DeckHolder existingDeck = FindDeck(command.Deck.Id);
            if (existingDeck != null)
            {
                throw new Exception("Already existing deck id : " + command.Deck.Id);
            }

            // Basic decks cannot be created through this command.
            if (command.Deck.DeckType == DeckType.Basic)
            {
                throw new Exception("Can't create a basic deck");
            }

            CreateDeckProfileTask task = new CreateDeckProfileTask();
            task.Deck = command.Deck;
            task.ProfileId = UserId;

            // Subscribing before running the task ensures the completion is caught.
            _profile.TaskCompleted += new EventHandler<NodeProfileEventArgs>(DeckCreatedHandler);
            ExecuteProfileTask(task);
        }

        /// <summary>
        /// On success the reload starts first and then DeckCreationCompleted is raised; on failure
        /// the command ends with the task error and no reload.
        /// </summary>
        private void DeckCreatedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= DeckCreatedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
                OnDeckCreationCompleted(this, e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// The deck must already exist locally and the stored copy, not the incoming one, must not
        /// be basic; DeckModifyDeckStarted fires after the task is sent.
        /// </summary>
        private void OnModifyDeckProfileCommand(ModifyDeckProfileCommand command)
        {
            if (command.Deck == null)
            {
                throw new Exception("Null deck in ModifyDeck command");
            }

            DeckHolder existingDeck = FindDeck(command.Deck.Id);
            if (existingDeck == null)
            {
                throw new Exception("Unknown deck id : " + command.Deck.Id);
            }

            if (existingDeck.DeckType == DeckType.Basic)
            {
                throw new Exception("Can't modify a basic deck");
            }

            ModifyDeckProfileTask task = new ModifyDeckProfileTask();
            task.Deck = command.Deck;
            task.ProfileId = UserId;

            _profile.TaskCompleted += new EventHandler<NodeProfileEventArgs>(DeckModifiedHandler);
            ExecuteProfileTask(task);
            
            TriggerModifyDeckStarted(command);
        }

        /// <summary>
        /// Same success path as deck creation: reload, then DeckModificationCompleted.
        /// </summary>
        private void DeckModifiedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= DeckModifiedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
                OnDeckModificationCompleted(this, e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Checks the id against the local collection and refuses basic decks before sending the
        /// delete task.
        /// </summary>
        private void OnDeleteDeckProfileCommand(DeleteDeckProfileCommand command)
        {
            DeckHolder existingDeck = FindDeck(command.DeckId);
            if (existingDeck == null)
            {
                throw new Exception("Unknown deck id : " + command.DeckId);
            }

            if (existingDeck.DeckType == DeckType.Basic)
            {
                throw new Exception("Can't delete a basic deck");
            }

            DeleteDeckProfileTask task = new DeleteDeckProfileTask();
            task.DeckId = command.DeckId;
            task.ProfileId = UserId;

            _profile.TaskCompleted += new EventHandler<NodeProfileEventArgs>(DeckDeletedHandler);
            ExecuteProfileTask(task);
        }

        /// <summary>
        /// On success only the reload runs; no deletion event is raised here.
        /// </summary>
        private void DeckDeletedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= DeckDeletedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Sends the mission index and reward; CollectMissionRewardStarted fires after the task is
        /// handed to the profile.
        /// </summary>
        private void OnCollectMissionRewardProfileCommand(CollectMissionRewardProfileCommand command)
        {
            CollectMissionRewardProfileTask task = new CollectMissionRewardProfileTask();
            task.MissionIndex = command.MissionIndex;
            task.Reward = command.Reward;
            task.ProfileId = UserId;

            _profile.TaskCompleted += new EventHandler<NodeProfileEventArgs>(MissionRewardCollectedHandler);
            ExecuteProfileTask(task);
            
            TriggerCollectMissionRewardStarted(command);
        }
        /// <summary>
        /// On success the reload starts before CollectMissionRewardCompleted fires.
        /// </summary>
        private void MissionRewardCollectedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= MissionRewardCollectedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
                TriggerCollectMissionRewardCompleted();
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Level reward claim: task, then reload on success, with no extra event.
        /// </summary>
        private void OnCollectLevelRewardProfileCommand(CollectLevelRewardProfileCommand command)
        {
            CollectLevelRewardProfileTask task = new CollectLevelRewardProfileTask();
            task.LevelUpRewardId = command.LevelUpRewardId;
            task.ProfileId = UserId;

            _profile.TaskCompleted += new EventHandler<NodeProfileEventArgs>(LevelRewardCollectedHandler);
            ExecuteProfileTask(task);
        }
        private void LevelRewardCollectedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= LevelRewardCollectedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Achievement reward claim: task, then reload on success, with no extra event.
        /// </summary>
        private void OnClaimAchievmentRewardProfileCommand(ClaimAchievmentRewardProfileCommand command)
        {
            ClaimAchievmentRewardProfileTask task = new ClaimAchievmentRewardProfileTask();
            task.AchievmentId = command.AchievmentId;
            task.ProfileId = UserId;

            _profile.TaskCompleted += new EventHandler<NodeProfileEventArgs>(AchievmentRewardCollectedHandler);
            ExecuteProfileTask(task);
        }
        private void AchievmentRewardCollectedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= AchievmentRewardCollectedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Runs a mission refresh task for the current user; on success the profile is reloaded.
        /// </summary>
        private void OnPopulateMissionsProfileCommand(PopulateMissionsProfileCommand command)
        {
            RefreshMissionsProfileTask task = new RefreshMissionsProfileTask(UserId);

            _profile.TaskCompleted += new EventHandler<NodeProfileEventArgs>(MissionsPopulatedHandler);
            ExecuteProfileTask(task);
        }

        private void MissionsPopulatedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= MissionsPopulatedHandler;

            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Stores the new ordered mission index on the server; OrderedMissionIndex reflects it only
        /// after the reload.
        /// </summary>
        private void OnUpdateOrderedMissionIndexProfileCommand(UpdateOrederedMissionIndexProfileCommand command)
        {
            UpdateOrederedMissionIndexProfileTask task = new UpdateOrederedMissionIndexProfileTask();
            task.Index = command.Index;
            task.ProfileId = UserId;

            _profile.TaskCompleted += new EventHandler<NodeProfileEventArgs>(OrderedMissionIndexUpdatedHandler);
            ExecuteProfileTask(task);
        }

        private void OrderedMissionIndexUpdatedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= OrderedMissionIndexUpdatedHandler;

            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Needs the dynamic store service; without it the command throws before any event or task.
        /// </summary>
        private void OnInitPrimaryTradeProfileCommand(InitPrimaryTradeProfileCommand command)
        {
            DynamicStore dynamicStore = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.DS) as DynamicStore;
            if (dynamicStore == null)
            {
                throw new Exception("Primary trade command received but no available dynamic store.");
            }

            // PrimaryTradeStarted fires before the trade is looked up and the task is sent.
            TriggerPrimaryTradeStarted(command);

            // The trade is looked up by product id in the dynamic store and handed to the
            // initialize task.
            DynamicStorePrimaryTrade primaryTrade = dynamicStore.GetPrimaryTradeByProductId(command.ProductId);
            InitializePrimaryTradeProfileTask task = new InitializePrimaryTradeProfileTask(UserId, primaryTrade);

            _profile.TaskCompleted += InitPrimaryTradeDoneHandler;
            ExecuteProfileTask(task);
        }

        /// <summary>
        /// Second step of a primary trade: sends purchase number and transaction id from the store
        /// purchase to the server.
        /// </summary>
        private void OnExecPrimaryTradeProfileCommand(ExecPrimaryTradeProfileCommand command)
        {
            ExecutePrimaryTradeProfileTask task = new ExecutePrimaryTradeProfileTask(UserId, command.PurchaseNumber, command.TransactionId);

            _profile.TaskCompleted += ExecPrimaryTradeDoneHandler;
            ExecuteProfileTask(task);
        }

        /// <summary>
        /// Needs the dynamic store service; SecondaryTradeStarted fires before the task, and the
        /// trade is looked up by its id.
        /// </summary>
        private void OnSecondaryTradeProfileCommand(SecondaryTradeProfileCommand command)
        {
            DynamicStore dynamicStore = OnlineServiceLocator.GetOnlineService(OnlineServiceKey.DS) as DynamicStore;
            if (dynamicStore == null)
            {
                throw new Exception("Secondary trade command received but no available dynamic store.");
            }

            TriggerSecondaryTradeStarted(command);

            DynamicStoreSecondaryTrade secondaryTrade = dynamicStore.GetSecondaryTrade(command.TradeId);

            _profile.TaskCompleted += SecondaryTradeDoneHandler;
            ExecuteSecondaryTradeProfileTask task = new ExecuteSecondaryTradeProfileTask(UserId, secondaryTrade, command.Count);
            ExecuteProfileTask(task);
        }

        /// <summary>
        /// Logs the result and ends the command without a reload, since initializing a trade does
        /// not change stored profile data here.
        /// </summary>
        private void InitPrimaryTradeDoneHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= InitPrimaryTradeDoneHandler;

            UnityEngine.Debug.Log("InitPrimaryTradeDoneHandler:");
            UnityEngine.Debug.Log("  e.success: " + e.success);
            UnityEngine.Debug.Log("  e.errorCode: " + e.errorCode);
            UnityEngine.Debug.Log("  e.errorMessage: " + e.errorMessage);

            ExecuteCurrentCommandHandler(e);
        }

        /// <summary>
        /// Logs the result; on success reloads and then raises PrimaryTradeCompleted.
        /// </summary>
        private void ExecPrimaryTradeDoneHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= ExecPrimaryTradeDoneHandler;

            UnityEngine.Debug.Log("ExecPrimaryTradeDoneHandler:");
            UnityEngine.Debug.Log("  e.success: " + e.success);
            UnityEngine.Debug.Log("  e.errorCode: " + e.errorCode);
            UnityEngine.Debug.Log("  e.errorMessage: " + e.errorMessage);

            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
                TriggerPrimaryTradeCompleted();
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// On success reloads, then raises SecondaryTradeCompleted; on failure ends the command
        /// with the task error.
        /// </summary>
        private void SecondaryTradeDoneHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= SecondaryTradeDoneHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
                TriggerSecondaryTradeCompleted();
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Opens one pack for the current user; PackOpeningCompleted fires only on success, after
        /// the reload starts.
        /// </summary>
        private void OnOpenPackProfileCommand(OpenPackProfileCommand command)
        {
            OpenPackProfileTask task = new OpenPackProfileTask(UserId);
            _profile.TaskCompleted += PackOpenedHandler;
            ExecuteProfileTask(task);
        }

        private void PackOpenedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= PackOpenedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
                OnPackOpeningCompleted(e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Sends mission index, result and experience info; NotifyTutorialMissionEndStarted fires
        /// after the task is sent.
        /// </summary>
        private void OnNotifyTutorialMissionEndProfileCommand(NotifyTutorialMissionEndProfileCommand command)
        {
            NotifyTutorialMissionEndProfileTask task = new NotifyTutorialMissionEndProfileTask(UserId, command.MissionIndex, command.Result, command.XpInfos);
            _profile.TaskCompleted += TutorialMissionEndNotifiedHandler;
            ExecuteProfileTask(task);

            TriggerNotifyTutorialMissionEndStarted(command);
        }

        /// <summary>
        /// On success reloads, then raises NotifyTutorialMissionEndCompleted.
        /// </summary>
        private void TutorialMissionEndNotifiedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= TutorialMissionEndNotifiedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);

                TriggerNotifyTutorialMissionEndCompleted();
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Asks the server to update the Facebook connect counter for the current user;
        /// FbCounterUpdatedComplete fires on success.
        /// </summary>
        private void OnUpdateFbCounterProfileCommand(UpdateFacebookConnectCountCommand command)
        {
            UpdateFacebookConnectCountProfileTask task = new UpdateFacebookConnectCountProfileTask(UserId);
            _profile.TaskCompleted += FbCounterUpdatedHandler;
            ExecuteProfileTask(task);
        }

        private void FbCounterUpdatedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= FbCounterUpdatedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
                OnFbCounterUpdatedComplete(e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Card creation passes the card id and foil flag; CardCreationStarted fires after the task
        /// is handed to the profile.
        /// </summary>
        private void OnCreateCardProfileCommand(CreateCardProfileCommand command)
        {
            CreateCardProfileTask task = new CreateCardProfileTask(UserId, command.CardId, command.IsFoilCard);
            _profile.TaskCompleted += CardCreatedHandler;
            ExecuteProfileTask(task);
            TriggerCardCreationStarted(command);
        }

        /// <summary>
        /// On success reloads, then raises CardCreationCompleted with the task result.
        /// </summary>
        private void CardCreatedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= CardCreatedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
                OnCardCreatedCompleted(e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Card destruction mirrors creation: id and foil flag, then CardDestroyStarted.
        /// </summary>
        private void OnDestroyCardProfileCommand(DestroyCardProfileCommand command)
        {
            DestroyCardProfileTask task = new DestroyCardProfileTask(UserId, command.CardId, command.IsFoilCard);
            _profile.TaskCompleted += CardDestroyedHandler;
            ExecuteProfileTask(task);
            TriggerCardDestroyStarted(command);
        }

        /// <summary>
        /// On success reloads, then raises CardDestroyCompleted with the task result.
        /// </summary>
        private void CardDestroyedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= CardDestroyedHandler;
            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
                OnCardDestroyCompleted(e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        private void AchievmentUpdatedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= AchievmentUpdatedHandler;

            if (e.success)
            {
                ExecuteLoadProfileCommandAfterTaskCompleted(e);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        #endregion

        #region EventHandlers for asynchronous mechanism

        /// <summary>
        /// These raisers replace the incoming sender with this session, so listeners always see the
        /// session as the source.
        /// </summary>
        protected virtual void OnLoginCompleted(object sender, NodeProfileEventArgs e)
        {
            if (LoginCompleted != null)
            {
                LoginCompleted(this, e);
            }
        }

        protected virtual void OnLogoutCompleted(object sender, NodeProfileEventArgs e)
        {
            if (LogoutCompleted != null)
            {
                LogoutCompleted(this, e);
            }
        }

        protected virtual void OnLoadCompleted(object sender, NodeProfileEventArgs e)
        {
            if (LoadCompleted != null)
            {
                LoadCompleted(this, e);
            }
        }

        protected virtual void OnDeckCreationCompleted(object sender, NodeProfileEventArgs e)
        {
            if (DeckCreationCompleted != null)
            {
                DeckCreationCompleted(this, e);
            }
        }

        protected virtual void OnDeckModificationCompleted(object sender, NodeProfileEventArgs e)
        {
            if (DeckModificationCompleted != null)
            {
                DeckModificationCompleted(this, e);
            }
        }

        protected virtual void OnDeckDeletionCompleted(object sender, NodeProfileEventArgs e)
        {
            if (DeckDeletionCompleted != null)
            {
                DeckDeletionCompleted(this, e);
            }
        }

        /// <summary>
        /// Pack, counter and card raisers take only the event data and also send this session as
        /// sender.
        /// </summary>
        protected virtual void OnPackOpeningCompleted(NodeProfileEventArgs e)
        {
            if (PackOpeningCompleted != null)
            {
                PackOpeningCompleted(this, e);
            }
        }

        protected virtual void OnFbCounterUpdatedComplete(NodeProfileEventArgs e)
        {
            if (FbCounterUpdatedComplete != null)
            {
                FbCounterUpdatedComplete(this, e);
            }
        }

        protected virtual void OnCardCreatedCompleted(NodeProfileEventArgs e)
        {
            if (CardCreationCompleted != null)
            {
                CardCreationCompleted(this, e);
            }
        }

        protected virtual void OnCardDestroyCompleted(NodeProfileEventArgs e)
        {
            if (CardDestroyCompleted != null)
            {
                CardDestroyCompleted(this, e);
            }
        }

        protected virtual void OnCurrencyGainCompleted(object sender, NodeProfileEventArgs e)
        {
            if (CurrencyGainCompleted != null)
            {
                CurrencyGainCompleted(this, e);
            }
        }

        protected virtual void OnChangeUsernameCompleted(object sender, NodeProfileEventArgs e)
        {
            if (ChangeUsernameCompleted != null)
            {
                ChangeUsernameCompleted(this, e);
            }
        }

        /// <summary>
        /// Finishes the running command: picks the result to report, calls the callback and starts
        /// the next queued command.
        /// </summary>
        private void ExecuteCurrentCommandHandler(NodeProfileEventArgs e)
        {
            // Propagate command status of the last command result because in case of success all tasks have been processed 
            // otherwise use the returned error
            if (_currentCommandResult != null)
            {
                // After a task plus reload, a successful reload reports the stored task result; a
                // failed reload reports the reload error. Either way the stored result is cleared.
                if (e.success)
                {
                    e = _currentCommandResult;
                }
                _currentCommandResult = null;
            }

            // Call the handler for the processing command
            _currentCommand = null;
            // The current command is cleared before the callback, so a command requested from
            // inside the callback starts at once instead of being queued.
            if (_currentCommandHandler != null)
            {
                // Manage case where command callback may call RequestProfileCommand
                EventHandler<NodeProfileEventArgs> tmpHandler = _currentCommandHandler;
                // The handler field is cleared before the call so a new command started by the
                // callback can set its own handler without it being wiped afterwards.
                _currentCommandHandler = null;
                tmpHandler(this, e);
            }

            // Process next command if any in the queue
            if (_commandsQueue.Count > 0)
            {
                // Only one queued command is started here; the rest wait until it in turn reaches
                // this method.
                ProfileCommand command = _commandsQueue.Dequeue();
                EventHandler<NodeProfileEventArgs> handler = _handlersQueue.Dequeue();
                ProcessCommandRequest(command, handler);
            }
        }

        /// <summary>
        /// Username change finishes directly with the profile's result; no reload follows.
        /// </summary>
        private void ChangeUsernameCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.ChangeUsernameCompleted -= ChangeUsernameCompletedHandler;
            ExecuteCurrentCommandHandler(e);
        }

        // Front-End login request response
        protected void LoginCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            // Profile login result: on success both timers start and the profile is either loaded
            // or first initialized on the server.
            _profile.LoginCompleted -= LoginCompletedHandler;
            if (e.success)
            {
                StartCheckTokenTimer();
                StartSessionTimer();
                Logger.Log("Logged on profile : " + _profile.id);

                // An already initialized profile is loaded with history; the reset guards are
                // cleared first so this load may run new quest and mission resets.
                if (_profile.initialized)
                {
                    _pendingQuestsReset = false;
                    _pendingMissionsReset = false;
                    LoadProfileCommand commandInstance = new LoadProfileCommand();
                    commandInstance.IncludeHistory = true;
                    ExecuteProfileCommand(commandInstance);
                }
                else
                {
                    // A new profile is initialized by a server task, and OnInitializationCompleted
                    // then loads it.
                    InitializeProfileTask initTask = new InitializeProfileTask(_profile.id);
                    _profile.TaskCompleted += OnInitializationCompleted;
                    ExecuteProfileTask(initTask);
                }
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// After a successful migration the profile is loaded with history, just as after login.
        /// </summary>
        protected void MigrationCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            _profile.MigrationCompleted -= MigrationCompletedHandler;
            if (e.success)
            {
                UnityEngine.Debug.Log("Migrated profile: " + _profile.id);

                _pendingQuestsReset = false;
                _pendingMissionsReset = false;
                LoadProfileCommand commandInstance = new LoadProfileCommand();
                commandInstance.IncludeHistory = true;
                ExecuteProfileCommand(commandInstance);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        /// <summary>
        /// Initialization failure ends the login command with that error; success loads the profile
        /// with history.
        /// </summary>
        private void OnInitializationCompleted(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= OnInitializationCompleted;
            if (e.success)
            {
                _pendingQuestsReset = false;
                _pendingMissionsReset = false;
                LoadProfileCommand commandInstance = new LoadProfileCommand();
                commandInstance.IncludeHistory = true;
                ExecuteProfileCommand(commandInstance);
            }
            else
            {
                ExecuteCurrentCommandHandler(e);
            }
        }

        // Front-End load request response
        private void LoadCompletedHandler(object sender, NodeProfileEventArgs e)
        {
            // Each load is checked in order for a security mismatch, a season update, a quest
            // reset and a mission reset; only the first matching case runs, and it returns after
            // starting its repair task.
            _profile.LoadCompleted -= LoadCompletedHandler;
            // A hash or signature mismatch triggers one upgrade attempt per login cycle; a second
            // mismatch skips all other checks and finishes the command with the error.
            if (e.errorCode == (int)NOSEC.HASH_MISMATCH || e.errorCode == (int)NOSEC.SIGNATURE_MISMATCH)
            {
                if (!_hasTriedUpgrading)
                {
                    _hasTriedUpgrading = true;
                    UpgradeProfileTask upgradeTask = new UpgradeProfileTask(_profile.id);
                    _profile.TaskCompleted += OnUpgradeCompleted;
                    ExecuteProfileTask(upgradeTask);
                    return;
                }
            }
            else if (e.errorCode == (int)NOSEC.PROFILE_SEASON_UPDATE_REQUIRED || _profile.season == -1)
            {
                // A required season update, or a season of -1, starts a season reset;
                // OnResetSeasonCompleted raises SeasonReset and reloads.
                ResetSeasonProfileTask resetTask = new ResetSeasonProfileTask(_profile.id);
                _profile.TaskCompleted += OnResetSeasonCompleted;
                ExecuteProfileTask(resetTask);
                return;
            }
            else if (_profile.IsQuestsResetRequired || !_profile.CheckQuestIntegrity)
            {
                // If a quest reset was already started and the data still needs one, a warning is
                // logged and the load finishes normally instead of looping.
                if (_pendingQuestsReset)
                {
                    UnityEngine.Debug.LogWarning("Quests reset wasn't done.");
                }
                else
                {
                    // The flag is set before the task so the next load can tell a retry from a
                    // first attempt.
                    _pendingQuestsReset = true;
                    ResetQuestTask resetQuestTask = new ResetQuestTask(_profile.id);
                    _profile.TaskCompleted += OnResetQuestCompleted;
                    ExecuteProfileTask(resetQuestTask);
                    return;
                }
            }
            else if (_profile.IsMissionsResetRequired || !_profile.CheckMissionsIntegrity)
            {
                // Missions are checked only when quests are fine, so a load needing both resets
                // fixes quests first and missions on a later reload.
                if (_pendingMissionsReset)
                {
                    UnityEngine.Debug.LogWarning("Missions reset wasn't done.");
                }
                else
                {
                    _pendingMissionsReset = true;
                    ResetMissionTask resetMissionTask = new ResetMissionTask(_profile.id);
                    _profile.TaskCompleted += OnResetMissionCompleted;
                    ExecuteProfileTask(resetMissionTask);
                    return;
                }
            }

            // Reached only when no repair task was started; ProfileReady fires once until logout
            // cleanup clears the flag.
            if (!_firstProfileLoadDone)
            {
                TriggerProfileReady(_profile);
                _firstProfileLoadDone = true;
            }

            // The load result, or a stored task result if the load succeeded after a task, goes to
            // the caller.
            ExecuteCurrentCommandHandler(e);
        }

        /// <summary>
        /// Reloads whether or not the upgrade succeeded; the single-attempt flag stops a second
        /// upgrade if the mismatch persists.
        /// </summary>
        private void OnUpgradeCompleted(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= OnUpgradeCompleted;

			// Only in the DEV environment is the profile told to accept unsecure data before the
			// reload.
			if(BuildInfo.ENVIRONMENT == "DEV")
			{
            	_profile.allowUnsecureData = true;
			}

            // Both reset guards are cleared so the reload after the upgrade may start fresh quest
            // and mission resets.
            _pendingQuestsReset = false;
            _pendingMissionsReset = false;
            
            LoadProfileCommand commandInstance = new LoadProfileCommand();
            commandInstance.IncludeHistory = true;
            ExecuteProfileCommand(commandInstance);
        }

        /// <summary>
        /// A failed season reset ends the command with that error; success passes the reset data to
        /// SeasonReset listeners, then reloads.
        /// </summary>
        private void OnResetSeasonCompleted(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= OnResetSeasonCompleted;
            if (!e.success)
            {
                ExecuteCurrentCommandHandler(e);
                return;
            }
            // The reset data is read from the task output and is itself the event argument passed
            // to listeners.
            SeasonResetData data = (e as ProfileTaskCompleteEventArgs).output.data as SeasonResetData;
            invoke(this, SeasonReset, data);
            ExecuteLoadProfileCommandAfterTaskCompleted(e);
        }

        /// <summary>
        /// Reloads even when the reset failed; the guard then stays set, so the next load logs a
        /// warning instead of resetting again. On success QuestResetCompleted fires first.
        /// </summary>
        private void OnResetQuestCompleted(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= OnResetQuestCompleted;
            if (e.success)
            {
                _pendingQuestsReset = false;
                TriggerQuestResetCompleted();
            }
            ExecuteLoadProfileCommandAfterTaskCompleted(e);
        }

        /// <summary>
        /// Same as the quest reset handler, for missions, without an extra event.
        /// </summary>
        private void OnResetMissionCompleted(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= OnResetMissionCompleted;
            if (e.success)
            {
                _pendingMissionsReset = false;
            }
            ExecuteLoadProfileCommandAfterTaskCompleted(e);
        }

        private void OnRefreshMissionsCompleted(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= OnRefreshMissionsCompleted;
            if (!e.success)
            {
                ExecuteCurrentCommandHandler(e);
                return;
            }
            MissionsRefreshData data = (e as ProfileTaskCompleteEventArgs).output.data as MissionsRefreshData;
            invoke(this, MissionsRefreshed, data);
            ExecuteLoadProfileCommandAfterTaskCompleted(e);
        }

        private void OnRefreshQuestsCompleted(object sender, NodeProfileEventArgs e)
        {
            _profile.TaskCompleted -= OnRefreshQuestsCompleted;
            if (!e.success)
            {
                ExecuteCurrentCommandHandler(e);
                return;
            }
            QuestsRefreshData data = (e as ProfileTaskCompleteEventArgs).output.data as QuestsRefreshData;
            invoke(this, QuestsRefreshed, data);
            ExecuteLoadProfileCommandAfterTaskCompleted(e);
        }

        #endregion

        #region Asynchronous commands subscritions like simple getters

        // Compute the validity of the deck and returns the resulting data into the container
        public DeckValidity ComputeDeckValidity(DeckHolder deck)
        {
            // Validation is delegated to the profile.
            return _profile.ComputeDeckValidity(deck);
        }

        /// <summary>
        /// Stops the session stopwatch while the application is paused; does nothing before the
        /// first login.
        /// </summary>
        private void OnApplicationPaused(object sender, EventArgs e)
        {
            PauseSessionTimer();
        }

        private void OnApplicationResumed(object sender, EventArgs e)
        {
            ResumeSessionTimer();
        }

        /// <summary>
        /// Register and unregister helpers ignore a null handler and do nothing when there is no
        /// profile.
        /// </summary>
        public void RegisterLogoutDetectedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            LogoutDetected += handler;
        }

        public void UnregisterLogoutDetectedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            LogoutDetected -= handler;
        }

        public void RegisterPackOpeningCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            PackOpeningCompleted += handler;
        }

        public void UnregisterPackOpeningCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            PackOpeningCompleted -= handler;
        }

        public void RegisterFbCounterCompleteCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            FbCounterUpdatedComplete += handler;
        }

        public void UnregisterFbCounterCompleteCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            FbCounterUpdatedComplete -= handler;
        }

        public void RegisterCardCreationCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            CardCreationCompleted += handler;
        }

        public void UnregisterCardCreationCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            CardCreationCompleted -= handler;
        }

        public void RegisterCardDestroyCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            CardDestroyCompleted += handler;
        }

        public void UnRegisterCardDestroyCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            CardDestroyCompleted -= handler;
        }

        public void RegisterDeckCreationCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            DeckCreationCompleted += handler;
        }

        public void UnregisterDeckCreationCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            DeckCreationCompleted -= handler;
        }

        public void RegisterDeckModifyCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            DeckModificationCompleted += handler;
        }

        public void UnRegisterDeckModifyCompletedHandler(EventHandler<NodeProfileEventArgs> handler)
        {
            if (handler == null)
            {
                return;
            }
            if (_profile == null)
            {
                return;
            }
            DeckModificationCompleted -= handler;
        }

        /// <summary>
        /// Searches the current deck list by id and returns null when no deck matches.
        /// </summary>
        public DeckHolder FindDeck(Guid id)
        {
            DeckHolder findedDeck = DecksCollection.FirstOrDefault(deck => deck.Id == id);
            return findedDeck;
        }

        #endregion

        #region Check-Token process

        /// <summary>
        /// Restarts the token check from scratch: any existing timer is released before a new one
        /// is spawned with the value 15 * 1000.
        /// </summary>
        private void StartCheckTokenTimer()
        {
            StopCheckTokenTimer();
            _checkTokenTimer = TimerFactory.Spawn(15 * 1000);
            _checkTokenTimer.Elapsed += new ElapsedEventHandler(CheckTokenTokenTickHandler);
            _checkTokenTimer.Start();
        }

        private void StopCheckTokenTimer()
        {
            if (_checkTokenTimer != null)
            {
                _checkTokenTimer.Elapsed -= CheckTokenTokenTickHandler;
                TimerFactory.Release(ref _checkTokenTimer);
            }
        }

        /// <summary>
        /// When the profile is no longer logged in the timer is stopped, but this last tick still
        /// asks the profile to check its token.
        /// </summary>
        private void CheckTokenTokenTickHandler(object source, ElapsedEventArgs e)
        {
            if (!Profile.isLoggedIn)
            {
                StopCheckTokenTimer();
            }
            _profile.CheckToken();
        }

        #endregion

        /// <summary>
        /// Holds the token check timer between login and cleanup; null when none is running.
        /// </summary>
        private Timer _checkTokenTimer = null;

        /// <summary>
        /// Raises an event only when it has listeners, so callers can pass a possibly empty event
        /// directly.
        /// </summary>
        private void invoke(object target, EventHandler<NodeProfileEventArgs> handler, NodeProfileEventArgs args)
        {
            if (handler == null)
            {
                return;
            }
            handler(target, args);
        }

        /// <summary>
        /// Reacts to an invalid token by clearing the session just like a logout, then tells
        /// LogoutDetected listeners with an INVALID_TOKEN error code.
        /// </summary>
        private void InvalidTokenDetectedHandler(object source, EventArgs e)
        {
            // Ignored during a deliberate logout so LogoutDetected is not raised for a logout the
            // player started.
            if (_profile.IsLoggingOut)
				return;

            // Set before cleanup so auto login stays off after a forced logout.
            _preventAutoLogin = true;
            LogoutCleanup();
            invoke(this, LogoutDetected, new NodeProfileEventArgs((int)NOSEC.INVALID_TOKEN, string.Empty, null));
        }

        // Session properties
        private Stopwatch _sessionDuration;

        /// <summary>
        /// A new stopwatch per login, so session time starts at zero with each login.
        /// </summary>
        private void StartSessionTimer()
        {
            _sessionDuration = new Stopwatch();
            _sessionDuration.Start();
        }

        private void PauseSessionTimer()
        {
            if (_sessionDuration == null)
            {
                return;
            }
            _sessionDuration.Stop();
        }

        /// <summary>
        /// Resumes timing after a pause; does nothing before the first login.
        /// </summary>
        private void ResumeSessionTimer()
        {
            if (_sessionDuration == null)
            {
                return;
            }
            _sessionDuration.Start();
        }

        #endregion

        #region Online Profile Abstraction Methods

        /// <summary>
        /// Forwards to the profile; no command or reload is involved.
        /// </summary>
        public void IncreaseWinCount(CharacterClassType characterClass)
        {
            _profile.IncreaseWinCount(characterClass);
        }

        #endregion

        #region Flagged Operations

        /// <summary>
        /// Each trigger below calls its event only when it has listeners.
        /// </summary>
        protected void TriggerProfileReady(NodeProfile profile)
        {
            if (ProfileReady != null)
            {
                ProfileReady(profile);
            }
        }

        protected void TriggerProfileDisconnected()
        {
            if (ProfileDisconnected != null)
            {
                ProfileDisconnected();
            }
        }

        protected void TriggerCardCreationStarted(CreateCardProfileCommand command)
        {
            if (CardCreationStarted != null)
            {
                CardCreationStarted(command);
            }
        }

        protected void TriggerCardDestroyStarted(DestroyCardProfileCommand command)
        {
            if (CardDestroyStarted != null)
            {
                CardDestroyStarted(command);
            }
        }

        protected void TriggerCollectMissionRewardStarted(CollectMissionRewardProfileCommand command)
        {
            if (CollectMissionRewardStarted != null)
            {
                CollectMissionRewardStarted(command);
            }
        }

        protected void TriggerCollectMissionRewardCompleted()
        {
            if (CollectMissionRewardCompleted != null)
            {
                CollectMissionRewardCompleted();
            }
        }

        protected void TriggerNotifyTutorialMissionEndStarted(NotifyTutorialMissionEndProfileCommand command)
        {
            if (NotifyTutorialMissionEndStarted != null)
            {
                NotifyTutorialMissionEndStarted(command);
            }
        }

        protected void TriggerNotifyTutorialMissionEndCompleted()
        {
            if (NotifyTutorialMissionEndCompleted != null)
            {
                NotifyTutorialMissionEndCompleted();
            }
        }

        protected void TriggerModifyDeckStarted(ModifyDeckProfileCommand command)
        {
            if (DeckModifyDeckStarted!= null)
            {
                DeckModifyDeckStarted(command);
            }
        }

        /// <summary>
        /// Trade triggers are called by the trade command handlers, started before the task and
        /// completed after the reload starts.
        /// </summary>
        protected void TriggerSecondaryTradeStarted(SecondaryTradeProfileCommand command)
        {
            if (SecondaryTradeStarted != null)
            {
                SecondaryTradeStarted(command);
            }
        }

        protected void TriggerSecondaryTradeCompleted()
        {
            if (SecondaryTradeCompleted != null)
            {
                SecondaryTradeCompleted();
            }
        }

        protected void TriggerPrimaryTradeStarted(InitPrimaryTradeProfileCommand command)
        {
            if (PrimaryTradeStarted != null)
            {
                PrimaryTradeStarted(command);
            }
        }

        protected void TriggerPrimaryTradeCompleted()
        {
            if (PrimaryTradeCompleted != null)
            {
                PrimaryTradeCompleted();
            }
        }

        protected void TriggerQuestResetCompleted()
        {
            if (QuestResetCompleted != null)
            {
                QuestResetCompleted();
            }
        }

        #endregion
    }
}
