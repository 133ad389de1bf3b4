/*
 * Holds one player's server-side profile and runs the HTTP calls that log it in, load it, update
 * it and log it out. Static members keep per-device state in files under Unity's persistent data
 * path: a generated host id, a season number and a player id. They also hold a table of default
 * public values, all set up by Init. Each request method posts through one of two online services
 * and returns at once; the matching handler parses the fsData reply, updates fields and raises the
 * paired event. Login must succeed first because later requests carry the token it stores, and
 * data.sec holds server values only after a successful Load.
 */
using System;
using System.IO;
using System.Text;
using System.Linq;
using System.Collections.Generic;

using BestHTTP;
using FullSerializer;
using UnityEngine;

using Assets.Scripts.Missions;
using Assets.Scripts.Quests;
using Assets.Scripts.DataHolders;
using Assets.Scripts.Achievments;
using Assets.Scripts.Localization;


namespace Assets.Scripts.NetworkClasses
{
	using TimeZoneInfo = System.TimeZoneInfo;


	/// <summary>
	/// Represents the player profile on server side.
	/// </summary>
	public class NodeProfile
	{
		// REVIEW : === PRIVATE AND PROTECTED MEMBERS ===

		protected const int RESET_HOUR = 2; // The daily time at which the quest restarts.
		/// <summary>
		/// Compared in CanConsumeTheStarterPack against JsTime.GetTimestamp and the signup time
		/// received with the load.
		/// </summary>
		protected const int STARTER_PACK_DURATION = 604800000; // 7 Days = 604 800 000 millisecs


		/// <summary>
		/// -1 means no valid season number has been read; GetSeasonNumber treats any negative value
		/// as a cue to rerun Init.
		/// </summary>
		protected static int _season_number = -1;
		/// <summary>
		/// Set by Init from Application.persistentDataPath; every file helper below builds its path
		/// from it, so Init must run before any of them.
		/// </summary>
		protected static string _data_path;
		/// <summary>
		/// _host_id also acts as the "static state loaded" flag: the constructor and GetHostId call
		/// Init only while it is null.
		/// </summary>
		protected static string _host_id, _player_id;
		/// <summary>
		/// Fallback values for ReadPublicData when the loaded profile lacks a key; built by Init
		/// and shared by all instances.
		/// </summary>
		protected static Dictionary <  string, object > _defaultPublicData;

		protected string _id;
		protected string _uplayId;
		protected string _vallaraTicket;
		protected string _token;
		protected Gamertag _gamertag;
		protected bool _initialized;

		/// <summary>
		/// Lock taken while loadRequestCompleteHandler swaps in a new load, so data, signature,
		/// revision, season, time zone, signup time and play span are replaced together.
		/// </summary>
		protected object _pdcs = new object();
		protected NodeProfileData _data;
		protected string _signature;
		protected int _revision;
		protected int _season;
		/// <summary>
		/// Client UTC offset in units of 360,000,000 ticks; see utcOffset for the conversion.
		/// </summary>
		protected int _timeZone;
		protected long _signupTime;
		protected long _playSpan;
		protected string _lockId;
		protected NodeProfileHistory _history;

		protected object _ctcs = new object();

		/// <summary>
		/// Rebuilt by GenerateDecksCollection after each load, with player decks first and the
		/// bot's basic decks after them.
		/// </summary>
		protected List < DeckHolder > _decksCollection = new List < DeckHolder >();
		/// <summary>
		/// Profile calls and task calls use separate services, so CancelTaskRequest cancels only
		/// task requests and CheckToken's busy test looks only at profile traffic.
		/// </summary>
		protected NodeOnlineService _profilesService;
		protected NodeOnlineService _tasksService;
		/// <summary>
		/// While true, isLoggedIn reports false even when the id and token are set.
		/// </summary>
		protected bool _isLoggingOut;

		/// <summary>
		/// When true, a load whose signature fails verification is still applied, with warnings
		/// logged.
		/// </summary>
		public bool allowUnsecureData;


		// REVIEW : === CONSTRUCTORS AND FINALIZERS ===

		public NodeProfile()
		{
			// Static per-device state is loaded only once per process: the first time a profile is
			// built or GetHostId runs.
			if (_host_id == null)
			{
				Init();
			}

			// Reset sets _data to null, so the fresh NodeProfileData must be created after it;
			// this gives data-reading members an object before the first load.
			Reset();

			_data = new NodeProfileData();
			_profilesService = OnlineServiceLocator.CreateOnlineService(null);
			_tasksService = OnlineServiceLocator.CreateOnlineService(null);
		}


		// REVIEW : === EVENTS ===

		public event EventHandler < NodeProfileEventArgs > LoginCompleted;
		/// <summary>
		/// Each event below is raised by the handler of the matching request, with error code 0 on
		/// success or with the failure details in NodeProfileEventArgs.
		/// </summary>
		public event EventHandler < NodeProfileEventArgs > LogoutCompleted;
		public event EventHandler < NodeProfileEventArgs > LoadCompleted;
		public event EventHandler < NodeProfileEventArgs > TaskCompleted;
		public event EventHandler < NodeProfileEventArgs > LoadLeaderboardCompleted;
		public event EventHandler < NodeProfileEventArgs > CheckTokenCompleted;
		public event EventHandler < NodeProfileEventArgs > ValidatePurchaseCompleted;
		public event EventHandler < NodeProfileEventArgs > LoadUserCountCompleted;
		public event EventHandler < NodeProfileEventArgs > ChangeUsernameCompleted;
		public event EventHandler < NodeProfileEventArgs > WritePublicDataCompleted;
		public event EventHandler < NodeProfileEventArgs > RemovePublicDataCompleted;
		public event EventHandler < NodeProfileEventArgs > UpdateStatusCompleted;
		public event EventHandler < NodeProfileEventArgs > MigrationCompleted;


		// REVIEW : === STATIC METHODS ===

		public static int TicksToSeconds(long ticks)
		{
			// Divides DateTime ticks (10,000,000 per second) down to whole seconds and subtracts a
			// fixed offset, truncating any fraction of a second. For example, 63000000100 seconds'
			// worth of ticks gives 100.
			return (int)((ticks / (10 * 1000 * 1000)) - 63000000000L);
		}

		public static long SecondsToTicks(int seconds)
		{
			// Inverse of TicksToSeconds to whole-second precision, computed in long arithmetic:
			// 100 becomes (100 + 63000000000) × 10,000,000 = 630000001000000000 ticks.
			return (seconds + 63000000000L) * (10 * 1000 * 1000);
		}

		private static string GetPersistentFilePath (string name)
		{
			// Always joins with '/', and the path is only meaningful after Init has set
			// _data_path.
			return (_data_path + "/" + name);
		}

		private static string GetPlayerIdPath()
		{
			return GetPersistentFilePath("_player_id");
		}

		private static string GetSeasonNumberPath()
		{
			return GetPersistentFilePath("_season_number");
		}

		private static string GetHostIdPath()
		{
			return GetPersistentFilePath("_host_id");
		}

		private static string GetEulaValidationPath()
		{
			return GetPersistentFilePath("_eula_validation");
		}

		public static void Init()
		{
			// Every later step reads or writes files here, so this must be assigned first.
			_data_path = Application.persistentDataPath;

			string hostIdPath = GetHostIdPath();

			if (File.Exists(hostIdPath))
			{
				_host_id = File.ReadAllText(hostIdPath);
			}
			else
			{
				// On the first run on this device a new GUID is created and saved, so later runs
				// read back the same host id.
				GenerateHostId();
			}

			string seasonNumberPath = GetSeasonNumberPath();

			if (File.Exists(seasonNumberPath))
			{
				// A non-numeric file content leaves the season at -1; a missing file leaves the
				// current value untouched.
				if (!Int32.TryParse(File.ReadAllText(seasonNumberPath), out _season_number))
				{
					_season_number = -1;
				}
			}

			string playerIdPath = GetPlayerIdPath();

			if (File.Exists(playerIdPath))
			{
				_player_id = File.ReadAllText(GetPlayerIdPath());
			}
			else
			{
				// With no stored player id, the literal text "null" is written, so _player_id
				// becomes that non-null string and GetPlayerId stops triggering Init.
				SetPlayerId("null");
			}

			// The table is rebuilt on every Init call, replacing the objects an earlier call
			// created; the connection time below is therefore the time of the latest Init.
			_defaultPublicData = new Dictionary < string, object >();

			_defaultPublicData.Add("pendingPurchase", new PurchaseData(string.Empty, string.Empty, string.Empty));
			_defaultPublicData.Add("onboarding", new Onboarding());
			_defaultPublicData.Add("nbOfNewMissions", 0);
			_defaultPublicData.Add("lastUsedDecks", new LastUsedDecksList());
			_defaultPublicData.Add("lastUsedFuries", new LastUsedFuriesList());
			_defaultPublicData.Add("newCards", new CardsCollection());
			_defaultPublicData.Add("facebookConnected", false);

			_defaultPublicData.Add("HasAcceptedDailyQuest", false);
			_defaultPublicData.Add("HasAcceptedFriendRequest", false);
			_defaultPublicData.Add("HasAcceptedNewsAndAnnouncement", false);
			_defaultPublicData.Add("HasAcceptedOther", false);
			_defaultPublicData.Add("HasAcceptedSeasonReset", false);

			// Flurry public variables
			_defaultPublicData.Add("FlurryPlayerLastConnection", TicksToSeconds(DateTime.UtcNow.Ticks));
			_defaultPublicData.Add("FlurryPrimaryStoreVisits", 0);
			_defaultPublicData.Add("FlurrySessionNb", 0);
			_defaultPublicData.Add("FlurryMoneySpent", 0);
		}

		public static void GenerateHostId()
		{
			string hostIdPath = GetHostIdPath();
			// Overwrites any stored host id; the new one is what every later Login sends.
			_host_id = Guid.NewGuid().ToString();
			File.WriteAllText(hostIdPath, _host_id);
		}

		public static string GetHostId()
		{
			// Runs the full Init, which also reloads the season and player id and rebuilds the
			// default table.
			if (_host_id == null)
			{
				Init();
			}

			return _host_id;
		}

		public static void SetSeasonNumber(int value)
		{
			string seasonNumberPath = GetSeasonNumberPath();
			_season_number = value;
			// Saved at once so the value survives restarts; the path depends on Init having run.
			File.WriteAllText(seasonNumberPath, _season_number.ToString());
		}

		public static int GetSeasonNumber()
		{
			// Any negative value triggers Init. While no valid season file exists, every call
			// rereads the files, rebuilds the defaults and still returns -1.
			if (_season_number < 0)
			{
				Init();
			}

			return _season_number;
		}

		public static void SetPlayerId(string value)
		{
			string playerIdPath = GetPlayerIdPath();
			_player_id = value;
			File.WriteAllText(playerIdPath, _player_id);
		}

		public static string GetPlayerId()
		{
			if (_player_id == null)
			{
				Init();
			}

			return _player_id;
		}


		// REVIEW : === PROPERTIES ===

		public string id
		{
			get { return (_id); }
		}

		public string uplayId
		{
			get { return (_uplayId); }
		}

		public string vallaraTicket
		{
			get { return (_vallaraTicket); }
		}

		public Gamertag gamertag
		{
			get { return (_gamertag); }
		}

		public string token
		{
			get { return (_token); }
		}

		public bool initialized
		{
			get { return (_initialized); }
		}

		public NodeProfileData data
		{
			get { return (_data); }
		}

		public string signature
		{
			get { return (_signature); }
		}

		public int revision
		{
			get { return (_revision); }
		}

		public int season
		{
			get { return (_season); }
		}

		public TimeSpan utcOffset
		{
			// One unit is 360,000,000 ticks, or 36 seconds: 100 gives one hour and 550 gives five
			// and a half hours.
			get { return new TimeSpan(_timeZone * (360L * 1000 * 1000)); }
			// Integer division truncates toward zero, so a UTC+1 offset stores 100 and any part
			// below 36 seconds is dropped.
			set { _timeZone = (int)(value.Ticks / (360L * 1000 * 1000)); }
		}

		public long playSpan
		{
			get { return _playSpan; }
		}

		public int TimeInGame
		{
			// Scales playSpan by one thousandth in float arithmetic and truncates: 90500 becomes
			// 90.
			get { return (int)(playSpan * 1E-3f); }
		}

		public bool IsLoggingOut
		{
			get { return _isLoggingOut; }
			set { _isLoggingOut = value; }
		}

		public bool isLoggedIn
		{
			// All three conditions must hold. Reset and a failed login empty the id and token, and
			// the logout handler empties them on success.
			get { return (!string.IsNullOrEmpty(_id) && !string.IsNullOrEmpty(_token) && !_isLoggingOut); }
		}

		public NodeProfileHistory history
		{
			get { return (_history); }
		}


		public CardsCollection CardsCollection
		{
			// These shortcuts read data.sec directly and need _data to be set, which holds from
			// construction until Dispose calls Reset.
			get { return this.data.sec.cards; }
		}

		public CardsCollection NewCards
		{
			// Goes through ReadPublicData on each access, so a profile without this key gets the
			// shared default collection built by Init.
			get { return this.ReadPublicData<CardsCollection>("newCards"); }
		}

		public List<DeckHolder> DecksCollection
		{
			get { return _decksCollection; }
		}

		public int CraftCurrency
		{
			get { return this.data.sec.craftCurrency; }
		}

		public int Currency
		{
			get { return this.data.sec.currency; }
		}

		public int Medal
		{
			get { return this.data.sec.medal; }
		}

		public MissionParametersList MissionsParameters
		{
			get { return this.data.sec.missionParameters; }
		}

		public QuestsParametersList QuestsParameters
		{
			get { return this.data.sec.QuestsParametersList; }
		}
		public TimeSpan TimeUntilTheEndOfQuestDay
		{
			get
			{
				// Both values come from the same shifted clock, so the result is the time until
				// the next 02:00 in the quest time zone. It lies between just above zero and 24
				// hours.
				DateTime now = this.getQuestNow();
				DateTime reset = this.getQuestReset();
				return (reset - now);
			}
		}

		public bool IsCurrentQuestDayCompleted
		{
			get
			{
				// True when the stored quest timestamp falls within the 24 hours before the next
				// reset. With the next reset at 02:00 tomorrow, a timestamp at 03:00 today gives
				// 23 hours and counts. One at 01:00 today gives 25 hours and does not.
				return new TimeSpan(this.getQuestReset().Ticks - NodeProfile.SecondsToTicks(this.data.sec.questTimestamp)).TotalHours < 24;
			}
		}

		/// <summary>
		/// Checks run in order: no quests at all; a gap of more than one quest day since the stored
		/// timestamp; or five completed days while the stored timestamp is not in the current quest
		/// day.
		/// </summary>
		public bool IsQuestsResetRequired
		{
			get
			{
				// If the player don't have quest, it means  we need to reset
				if(this._data.sec.QuestsParametersList == null ||
					this._data.sec.QuestsParametersList.Content == null ||
					this._data.sec.QuestsParametersList.Content.Count == 0)
				{
					return true;
				}

				// Check if we are on a new quest day.
				// If the player has no valid timestamps, we'll be on a new mission day anyway.
				if(this.NumberOfCompletedQuestDays > 0)
				{
					// lastQuestReset is the first 02:00 after the stored timestamp, and
					// currentQuestReset is the next 02:00 from now minus one minute. For a
					// timestamp at 10:00 on day D, the first value is 02:00 on D+1, and the test
					// passes only from 02:00 on D+2, when the gap reaches 47 h 59 min.
					DateTime lastQuestReset = this.getQuestResetFor (new DateTime(NodeProfile.SecondsToTicks(data.sec.questTimestamp)));
					DateTime currentQuestReset = this.getQuestReset ().AddMinutes (-1);
					var delay = new TimeSpan(currentQuestReset.Ticks - lastQuestReset.Ticks).TotalHours;

					if(delay > 24.0)
					{
						return true;
					}
				}

				// Since the 6th day is infinite, we need to regenerate a day 6 as soon as the previous day is completed
				if(this.NumberOfCompletedQuestDays == 5 && !IsCurrentQuestDayCompleted)
				{
					return true;
				}
			
				return false;
			}
		}

		public int NumberOfCompletedQuestDays
		{
			get
			{
				return this.data.sec.questDay;
			}
		}

		public TimeSpan TimeUntilTheEndOfMissions
		{
			get
			{
				DateTime now = this.getMissionsNow();
				DateTime reset = this.getMissionsReset();
				return (reset - now);
			}
		}

		public int NumberOfMissionsOver
		{
			get
			{
				DateTime now = this.getMissionsNow();
				// The stored mission seconds are turned back into ticks and compared with the
				// mission-zone clock.
				long timestamp = NodeProfile.SecondsToTicks(this.data.sec.missionTimestamp);
				if(timestamp > now.Ticks)
				{
					return 0;
				}
				// Elapsed whole days plus one, capped at 5. A timestamp 30 hours ago gives 1 + 1 =
				// 2, one 10 days ago gives 5, and a future timestamp returns 0 above.
				return System.Math.Min(new TimeSpan(now.Ticks - timestamp).Days + 1, 5);
			}
		}

		private int NumberOfVipDaysLeft
		{
			get
			{
				long now = DateTime.UtcNow.Ticks;
				long timestamp = NodeProfile.SecondsToTicks(this.data.sec.vipTimestamp);
				if(now > timestamp)
				{
					return 0;
				}
				// Whole days remaining; the hours property below gives only the leftover hours, so
				// 2 days 5 hours yields 2 here and 5 there.
				return new TimeSpan(timestamp - now).Days;
			}
		}

		private int NumberOfVipHoursLeft
		{
			get
			{
				long now = DateTime.UtcNow.Ticks;
				long timestamp = NodeProfile.SecondsToTicks(this.data.sec.vipTimestamp);
				if(now > timestamp)
				{
					return 0;
				}
				return new TimeSpan(timestamp - now).Hours;
			}
		}

		public string VipTimerText
		{
			get
			{
				// With at least one full day left, the shown day count is one higher (2 days 5
				// hours displays 3). Under a day, the hour component is shown, so 40 minutes or an
				// expired VIP displays 0 hours.
				return NumberOfVipDaysLeft > 0 ? Strings.GetFormat(StringID.GENERAL_DESC_DAYS, NumberOfVipDaysLeft + 1) : Strings.GetFormat(StringID.GENERAL_DESC_HOUR, NumberOfVipHoursLeft);
			}
		}

		public bool IsNoob
		{
			get
			{
				// Level-1 characters add nothing, so the player counts as new until the levels
				// above 1 total more than 10.
				return ComputeTotalCharactersLevel() <= 10;
			}
		}

		private int ComputeTotalCharactersLevel()
		{
			int total = 0;
			foreach(int level in this.data.sec.level)
			{
				// Levels 3, 1 and 5 sum to 2 + 0 + 4 = 6.
				total += level - 1;
			}
			return total;
		}

		public bool IsMissionsResetRequired
		{
			get
			{
				// If the player don't have missions, it means  we need to reset
				if(this.MissionsParameters == null ||
					this.MissionsParameters.Content == null ||
					this.MissionsParameters.Content.Count == 0)
				{
					return true;
				}
				// Any finished mission day (one or more past the timestamp) forces a reset,
				// whereas quests look at the gap between reset days.
				if(this.NumberOfMissionsOver > 0)
				{
					return true;
				}
				return false;
			}
		}

		public bool CheckMissionsIntegrity
		{
			get
			{
                bool valid = true;
				if(this.MissionsParameters == null ||
					this.MissionsParameters.Content == null ||
					this.MissionsParameters.Content.Count == 0)
				{
					return false;
				}
				for(int i = 0; i < this.MissionsParameters.Content.Count; ++i)
				{
					// currentCompletedMissions is indexed in step with Content and must have at
					// least as many entries. A mission flagged completed while its counter is
					// below its goal makes the set invalid.
					if(this.MissionsParameters.Content[i].CompletionCounter < this.MissionsParameters.Content[i].GoalValue
					   && this.data.sec.currentCompletedMissions[i])
					{
						return false;
					}
				}
				// Second pass: every stored mission id must resolve through MissionManager, or the
				// set is rejected.
				MissionManager missionManager = new MissionManager(this);
				for(int i = 0; i < this.MissionsParameters.Content.Count; ++i)
				{
					if(missionManager.GetMissionByTaskId(this.MissionsParameters.Content[i].Id) == null)
					{
						return false;
					}
				}
				return valid;
			}
		}

		public bool CheckQuestIntegrity
		{
			get
			{
				bool valid = true;
				if(this.QuestsParameters == null ||
				   this.QuestsParameters.Content == null ||
				   this.QuestsParameters.Content.Count == 0)
					return false;
				for(int i = 0; i < this.QuestsParameters.Content.Count; i++)
				{
					// A quest with a null reward list makes the whole set invalid; an empty list
					// is accepted.
					if(this.QuestsParameters.Content[i].RewardList == null)
						return false;
				}
			
				return valid;
			}
		}

		public bool IsVIP
		{
			get
			{
				long now = DateTime.UtcNow.Ticks;
				long timestamp = NodeProfile.SecondsToTicks(this.data.sec.vipTimestamp);
				// VIP lasts while the stored end time is ahead of now; an end time equal to now
				// already counts as expired.
				return timestamp > now;
			}
		}

		public double Elo
		{
			get { return this.data.sec.elo; }
		}
		public int Rank
		{
			get { return this.data.sec.rank; }
			protected set { this.data.sec.rank = value; }
		}
		public int Stars
		{
			get { return this.data.sec.stars; }
			protected set { this.data.sec.stars = value; }
		}

		public bool IsElite
		{
			get
			{
				// Rank 0 is what HasAlreadyHighestRankAndStars and CanLoseRank treat as elite.
				return (this.Rank == 0);
			}
		}
		public int Position
		{
			get
			{
				// The server position is zero-based; adding one gives a position starting at 1.
				return (this.data.sec.position + 1);
			}
		}

		public bool IsTutorialMissionSuccessful(int missionIndex)
		{
			// Mission numbers 1 to 3 map to array slots 0 to 2. Anything else reads as
			// unsuccessful here, and the setter below ignores it.
			if(missionIndex <= 0 || missionIndex > 3)
				return false;

			return this.data.sec.successfulTutorialMissions[missionIndex - 1];
		}

		public void SetTutorialMissionSuccessfulFlag(int missionIndex, bool state)
		{
			if(missionIndex <= 0 || missionIndex > 3)
				return;

			this.data.sec.successfulTutorialMissions[missionIndex - 1] = state;
		}

		public bool IsCharacterClassUnlocked(CharacterClassType classToTest)
		{
			//If it's not a playable character, don't return any unlock state
			if(!GameTools.IsPlayableCharacterClassType(classToTest))
				return false;

			//Ninja is always unlocked
			if (classToTest == CharacterClassType.Ninja)
				return true;

			// The class value is used directly as the array slot and only slots 0 to 9 exist;
			// Ninja returns true before the array is read.
			int index = (int)classToTest;

			if (index < 0 || index >= 10)
				return false;
			
			return this.data.sec.unlockedCharacters[index];
		}

		public bool UnlockCharacter(CharacterClassType classToUnlock)
		{
			// There is no Ninja shortcut here; unlocking Ninja simply sets its slot.
			if(!GameTools.IsPlayableCharacterClassType(classToUnlock))
				return false;

			int index = (int)classToUnlock;

			if (index < 0 || index >= 10)
				return false;

			this.data.sec.unlockedCharacters[index] = true;

			return true;
		}

		public CharacterClassType CheckCharacterUnlock(CharacterClassType defeatedClass)
		{
			// Returns the class only when this call newly unlocks it. An already unlocked class
			// (Ninja included), a non-playable one or an out-of-range one yields None.
			int index = (int)defeatedClass;
			if (index < 0 || index >= 10)
				return CharacterClassType.None;
			
			//Don't check if the character is already unlocked
			if (IsCharacterClassUnlocked(defeatedClass))
				return CharacterClassType.None;


			bool unlockedCharacter = UnlockCharacter(defeatedClass);

			return unlockedCharacter ? defeatedClass : CharacterClassType.None;
		}

		public void IncreaseWinCount(CharacterClassType characterClass)
		{
			int index = (int)characterClass;
			if (index < 0 || index >= 10)
				return;

			// Out-of-range classes are ignored instead of indexing past the array.
			this.data.sec.winCount[index]++;
		}

		public Onboarding SkipOnboarding()
		{
			// The object from ReadPublicData is changed and returned; nothing is sent to the
			// server here, so it reaches the server only through WritePublicData.
			Onboarding	data = this.ReadPublicData < Onboarding > ("onboarding");
			data.HasFinishedTutorialOnce = true;
			data.HasSeenPractice = true;
			data.HasSeenPvp = true;
			data.HasSeenFuryChoice = true;
			data.TutorialStep = 3;
			data.MainMenuStep = 5;
			data.DeckBuilderStep = 3;
			data.CraftingStep = 4;
			data.QuestStep = 3;
			return data;
		}

		public bool CanConsumeTheStarterPack
		{
			get
			{
				// Offered only if not yet consumed and the current timestamp is before signup plus
				// the duration. For example, a signup time of 1,000,000 allows it until
				// 605,800,000.
				return (!this._data.sec.hasConsumedStarterPack && (JsTime.GetTimestamp() < (this._signupTime + STARTER_PACK_DURATION)));
			}
		}


		// REVIEW : === INTERNAL METHODS ===

		protected void Reset()
		{
			// Clears session and loaded values; the gamertag, initialized flag, season, signup
			// time, lock id and history keep their last values.
			_id = string.Empty;
			_uplayId = string.Empty;
			_vallaraTicket = string.Empty;
			_token = string.Empty;
			_data = null;
			_signature = string.Empty;
			_revision = 0;
			_timeZone = 0;
			_playSpan = 0;
			_decksCollection.Clear();
		}

		protected void ParseAndInitializeGamertag(Dictionary < string, fsData > response)
		{
			fsData usernameData;
			// Both keys are required. If either is missing, only a warning is logged and the
			// previous gamertag stays in place.
			bool hasUsername = response.TryGetValue("username", out usernameData);

			if (!hasUsername)
			{
				UnityEngine.Debug.LogWarning("Missing username to initialize Gamertag.");
				return;
			}

			fsData usercodeData;
			bool hasUsercode = response.TryGetValue("usercode", out usercodeData);

			if (!hasUsercode)
			{
				UnityEngine.Debug.LogWarning("Missing usercode to initialize Gamertag.");
				return;
			}

			string name = usernameData.AsString;
			int code = 0;

			try
			{
				// The code may arrive as a string or a JSON number, so the string parse runs first
				// and AsInt64 second. If both fail, the gamertag is still built with code 0.
				code = Int32.Parse(usercodeData.AsString);
			}
			catch
			{
				try
				{
					code = (int)usercodeData.AsInt64;
				}
				catch
				{
					UnityEngine.Debug.LogError("Unable to parse the usercode.");
				}
			}

			_gamertag = new Gamertag(name, code);
		}

		protected void GenerateCardsCollection()
		{
			List<int> addedCardsIds = new List<int>();
			// Walks every enum value. Non-playable or locked classes are skipped by
			// IsCharacterClassUnlocked, and classes without a basic default deck are skipped too.
			foreach(CharacterClassType characterClass in Enum.GetValues(typeof(CharacterClassType)))
			{
				if(!this.IsCharacterClassUnlocked(characterClass))
					continue;
				DeckHolder defaultDeck = DeckManager.Default.GetDeck(characterClass, DeckType.Basic);
				if(defaultDeck == null)
					continue;
				foreach(CollectedCard card in defaultDeck.Cards.AllCards)
				{
					// Each card id is collected once, even when several starter decks share a
					// card.
					if(!addedCardsIds.Contains(card.CardId))
						addedCardsIds.Add(card.CardId);
				}
			}

			foreach(int cardId in addedCardsIds)
			{
				// Each starter card is topped up to two regular copies; how existing copies are
				// counted is up to AddRegularCardUpTo.
				this.CardsCollection.AddRegularCardUpTo(cardId, 2);
			}

			// New-card flags live in public data, so this must run after the loaded data is in
			// place; each listed card is flagged in the owned collection with its rarity.
			CardsCollection newCards = this.NewCards;
			foreach(CollectedCard card in newCards.AllCards)
			{
				this.CardsCollection.SetCardAsNew(card.CardId, card.Rarity);
			}
		}

		protected void GenerateDecksCollection()
		{
			_decksCollection.Clear();

			// we add all decks from the player
			List<DeckHolder> playerDecks = this.data.sec.decks;
			foreach(DeckHolder deck in playerDecks)
			{
				// Player decks are validated as they are added and always come first in the list;
				// bot decks follow without validation.
				deck.ValidateContent();
				_decksCollection.Add(deck);
			}

			// we add all decks from the bot
			List<DeckHolder> botDecks = DeckManager.Default.Decks;
			// Only Basic bot decks are included, and the objects held by DeckManager.Default are
			// placed in the list.
			foreach(DeckHolder deck in botDecks.Where(deck => (deck.DeckType == DeckType.Basic)))
			{
				_decksCollection.Add(deck);
			}
		}

		protected void invoke(object target, EventHandler < NodeProfileEventArgs > handler, NodeProfileEventArgs args)
		{
			// Skips events with no subscribers; handlers run synchronously on the calling thread.
			if (handler != null)
			{
				handler(target, args);
			}
		}

		protected DateTime getQuestNow()
		{
			// The profile's quest zone is used first; a negative stored value falls back to the
			// client offset set at login or received with the load.
			int tz = this.data.sec.questTimezone;
			
			if (tz < 0.0)
			{
				tz = this._timeZone;
			}
			
			TimeZoneInfo utc = TimeZoneInfo.Utc;
			// The offset uses the same 36-second units as utcOffset. A custom zone with that fixed
			// offset, and no daylight-saving rules, converts the current UTC time to quest-local
			// time.
			TimeSpan spn = new TimeSpan(((long)tz) * (360L * 1000 * 1000));
			TimeZoneInfo tzi = TimeZoneInfo.CreateCustomTimeZone("qtzi", spn, string.Empty, string.Empty);
			DateTime rq = TimeZoneInfo.ConvertTime(DateTime.UtcNow, utc, tzi);
			
			return (rq);
		}

		protected DateTime getQuestResetFor (DateTime rt)
		{
			// The reset is 02:00 on the given day if that time has not yet been reached, otherwise
			// 02:00 the next day. So 01:30 maps to 02:00 the same day, while 02:00 or 14:00 map to
			// 02:00 the following day.
			DateTime rs = new DateTime(rt.Year, rt.Month, rt.Day, RESET_HOUR, 0, 0);

			if (rt.Hour >= RESET_HOUR)
			{
				rs = rs.AddDays(1);
			}

			return (rs);
		}

		protected DateTime getQuestReset()
		{
			DateTime rt = this.getQuestNow();

			return (this.getQuestResetFor(rt));
		}

		protected DateTime getMissionsNow()
		{
			int		tz	= data.sec.missionTimezone;

			// Same fallback and conversion as getQuestNow, but reading the mission time zone.
			if (tz < 0.0)
			{
				tz = this._timeZone;
			}
			TimeZoneInfo	utc = TimeZoneInfo.Utc;
			TimeSpan		spn = new TimeSpan(((long)tz) * (360L * 1000 * 1000));
			TimeZoneInfo	tzi = TimeZoneInfo.CreateCustomTimeZone("mtzi", spn, string.Empty, string.Empty);
			DateTime		rq = TimeZoneInfo.ConvertTime(DateTime.UtcNow, utc, tzi);

			return (rq);
		}

		protected DateTime getMissionsReset()
		{
			DateTime rt = this.getMissionsNow();
			DateTime rs;
			long ts = NodeProfile.SecondsToTicks(data.sec.missionTimestamp);
			// While the stored mission timestamp is still ahead, it is the reset time. Otherwise
			// the reset is exactly one day from now, so TimeUntilTheEndOfMissions then reads about
			// 24 hours.
			if(ts > rt.Ticks)
			{
				rs = new DateTime(ts);
			}
			else
			{
				rs = new DateTime(rt.Ticks);
				rs = rs.AddDays(1);
			}
			return (rs);
		}


		// REVIEW : === PUBLIC METHODS ===

		public void CancelTaskRequest()
		{
			// Only the task service is affected; profile requests such as loads keep running.
			_tasksService.CancelAllRequests();
		}

		public void Dispose()
		{
			// Releases both online services and clears the session; _data becomes null, so
			// data-reading members fail after this.
			if (_profilesService != null)
			{
				OnlineServiceLocator.DeleteOnlineService(_profilesService);
				_profilesService = null;
			}

			if (_tasksService != null)
			{
				OnlineServiceLocator.DeleteOnlineService(_tasksService);
				_tasksService = null;
			}

			Reset();
		}

		public void Load(bool acquireLock, bool includeHistory)
		{
			// The token from login goes with the request; the outcome arrives through
			// loadRequestCompleteHandler and LoadCompleted.
			_profilesService.Request(
				"profiles/v1/load",
				HTTPMethods.Post,
				new LoadRequestData(_token, acquireLock, includeHistory),
				this.loadRequestCompleteHandler);
		}

		public void ChangeUsername(string username)
		{
			// The name is sent as Base64 of its UTF-8 bytes; the reply's username and usercode
			// then rebuild the gamertag.
			byte[] usernameBytes = Encoding.UTF8.GetBytes(username);

			_profilesService.Request(
				"profiles/v1/changeUsername",
				HTTPMethods.Post,
				new ChangeUsernameRequestData(_token, Convert.ToBase64String(usernameBytes)),
				this.changeUsernameRequestCompleteHandler);
		}

		/// <summary>
		/// Fallback when unboxing fails because the stored number's boxed type differs from T. The
		/// value is converted with Convert.ChangeType for the nine numeric types, and any other T
		/// rethrows the original cast exception. Conversion can still throw: a long 300 read as
		/// byte overflows.
		/// </summary>
		private T TrySafeCastingAsNumber<T>(object value, InvalidCastException exception)
		{
			Type t = typeof(T);
			object result;
			if (t == typeof(byte))
				result = Convert.ChangeType(value, TypeCode.Byte);
			else if (t == typeof(short))
				result = Convert.ChangeType(value, TypeCode.Int16);
			else if (t == typeof(int))
				result = Convert.ChangeType(value, TypeCode.Int32);
			else if (t == typeof(long))
				result = Convert.ChangeType(value, TypeCode.Int64);
			else if (t == typeof(ushort))
				result = Convert.ChangeType(value, TypeCode.UInt16);
			else if (t == typeof(uint))
				result = Convert.ChangeType(value, TypeCode.UInt32);
			else if (t == typeof(ulong))
				result = Convert.ChangeType(value, TypeCode.UInt64);
			else if (t == typeof(float))
				result = Convert.ChangeType(value, TypeCode.Single);
			else if (t == typeof(double))
				result = Convert.ChangeType(value, TypeCode.Double);
			else
				throw exception;

			return (T)result;
		}
		
		public T ReadPublicData<T>(string property)
		{
			object value;
			// Looks in the loaded public data first, then in Init's defaults; a key found in
			// neither throws.
			if (!_data.pub.TryGetValue(property, out value))
			{
				if(!_defaultPublicData.TryGetValue(property, out value))
				{
					throw new Exception("The public property '" + property + "' is unknown.");
				}
			}

			T result;
			try
			{
				// Loaded JSON integers are stored as long, so reading one as int fails this
				// unboxing and falls through: a stored 3L read as int comes back as 3.
				result = (T)value;
			}
			catch (InvalidCastException exception)
			{
				result = this.TrySafeCastingAsNumber<T>(value, exception);
			}

			return (result);
		}

		public void WritePublicData<T>(string property, T value)
		{
			// The local copy changes at once, before the server replies; a failed write is
			// reported through WritePublicDataCompleted but is not rolled back.
			_data.pub[property] = value;

			// Primitive values and objects use different payloads on the same endpoint. Strings
			// are not primitive and take the object path. The value must be non-null for GetType.
			if (value.GetType().IsPrimitive)
			{
				_profilesService.Request(
					"profiles/v1/writePublicData",
					HTTPMethods.Post,
					new WritePublicPrimitiveDataRequestData<T>(_token, property, value),
					this.writePublicDataRequestCompleteHandler);
			}
			else
			{
				_profilesService.Request(
					"profiles/v1/writePublicData",
					HTTPMethods.Post,
					new WritePublicObjectDataRequestData(_token, property, value),
					this.writePublicDataRequestCompleteHandler);
			}
		}

		public void RemovePublicData(string property)
		{
			// Removed locally first, so later reads fall back to the default for this key if Init
			// defines one, and otherwise throw.
			_data.pub.Remove(property);

			_profilesService.Request(
				"profiles/v1/removePublicData",
				HTTPMethods.Post,
				new RemovePublicDataRequestData(_token, property),
				this.removePublicDataRequestCompleteHandler);
		}

		public void Login(string uplayId, string vallaraTicket, string key, bool force = false)
		{
			_uplayId = uplayId;
			_vallaraTicket = vallaraTicket;

			// Get the current time zone of the client
			utcOffset = TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now);

			// _timeZone here is the value just set through utcOffset. The static host id and the
			// device id identify this device to the server.
			LoginRequestData data = new LoginRequestData(uplayId, vallaraTicket, key, _timeZone, _host_id, force,MSDK.DeviceUDID());

			_profilesService.Request(
				"profiles/v1/login",
				HTTPMethods.Post,
				data,
				this.loginRequestCompleteHandler);
		}

		public void Logout()
		{
			// The local id and token are cleared only when the server confirms, in
			// logoutRequestCompleteHandler.
			LogoutRequestData data = new LogoutRequestData(_token, MSDK.DeviceUDID());

			_profilesService.Request(
				"profiles/v1/logout",
				HTTPMethods.Post,
				data,
				this.logoutRequestCompleteHandler);
		}

		public void Migrate(string uplayId, string vallaraTicket, bool force)
		{
			// The new identifiers are stored before sending and are kept even if migration fails.
			_uplayId = uplayId;
			_vallaraTicket = vallaraTicket;

			_profilesService.Request(
				"profiles/v1/migrate",
				HTTPMethods.Post,
				new MigrateRequestData(_token, uplayId, vallaraTicket, force),
				this.migrateRequestCompleteHandler);
		}

		public void CheckToken()
		{
			// While any profile request is in flight the check is skipped, and no
			// CheckTokenCompleted event is raised for this call.
			if (_profilesService.IsBusy)
			{
				return;
			}

			OnlineRequest request = _profilesService.createNewRequest(
				"profiles/v1/check",
				HTTPMethods.Post,
				new CheckTokenRequestData(_token),
				this.checkTokenRequestCompleteHandler);
			request.AddHeaderVariable("Content-Type", "application/json");
			_profilesService.Request(request);
		}

		public void ValidatePurchase(string transactionId)
		{
			_profilesService.Request(
				"purchases/v1/validate",
				HTTPMethods.Post,
				new ValidatePurchaseRequestData(_token, transactionId),
				this.validatePurchaseCompleteHandler);
		}

		public void RequestTask(ProfileTask taskData)
		{
			// Sends both the profile id and the token; the result comes back through
			// TaskCompleted.
			_tasksService.Request(
				"tasks/v1/request",
				HTTPMethods.Post,
				new RequestTaskRequestData(_id, _token, taskData),
				this.requestTaskRequestCompleteHandler, 10000, 0);
		}

		public DeckValidity ComputeDeckValidity(DeckHolder deck)
		{
			return deck.ComputeValidityBasedOnProfile(this.CardsCollection);
		}

		public void LoadLeaderboard()
		{
			OnlineRequest request = _profilesService.createNewRequest(
				"leaderboards/v1/get",
				HTTPMethods.Post,
				new LeaderboardRequestData(this.token, this.id),
				this.LoadLeaderboardCompleteHandler);
			_profilesService.Request(request);
		}

		public void LoadUserCount()
		{
			OnlineRequest request = _profilesService.createNewRequest(
				"profiles/v1/count",
				HTTPMethods.Get,
				OnlineService.NO_DATA,
				this.LoadUserCountCompleteHandler);
			_profilesService.Request(request);
		}

		public void UpdateStatus(UserStatus status)
		{
			OnlineRequest request = _profilesService.createNewRequest(
				"profiles/v1/updateStatus",
				HTTPMethods.Post,
				new UpdateStatusRequestData(_token, status),
				this.UpdateStatusCompleteHandler);
			request.AddHeaderVariable("Content-Type", "application/json");
			_profilesService.Request(request);
		}

		public void UnsetCardAsNew(int cardId, CardAlternateRarity rarity)
		{
			// The new-cards collection is read, edited, then read again and written back to the
			// server. After that, the owned collection's flag for the same card and rarity is
			// cleared.
			NewCards.RemoveAllOccurencesOf(cardId, rarity);
			this.WritePublicData<CardsCollection>("newCards", NewCards);
			this.CardsCollection.UnsetCardAsNew(cardId, rarity);
		}

		// REVIEW : === EVENT HANDLERS ===

		protected void requestTaskRequestCompleteHandler(OnlineRequest request, object o)
		{
			if (request.Success)
			{
				// A successful reply must hold both "key" and "output". The output is deserialized
				// into ProfileTaskOutput, and its own success flag chooses between the success
				// args and an error with the task's code and message.
				Dictionary < string, fsData > response = (o as fsData).AsDictionary;

				string key = null;
				fsData outputData = null;

				if (response.ContainsKey("key"))
				{
					key = response["key"].AsString;
				}

				if (response.ContainsKey("output"))
				{
					outputData = response["output"];
				}

				if ((key != null) && (outputData != null))
				{
					ProfileTaskOutput output = null;
					fsSerializer serializer = new fsSerializer();

					serializer.TryDeserialize < ProfileTaskOutput > (outputData, ref output);

					if (output != null)
					{
						if (output.success)
						{
							this.invoke(this, TaskCompleted, new ProfileTaskCompleteEventArgs(output));
						}
						else
						{
							this.invoke(this, TaskCompleted, new NodeProfileEventArgs(output.errorCode, output.errorMessage, null));
						}
					}
					else
					{
						this.invoke(this, TaskCompleted, new NodeProfileEventArgs((int)QueueError.RequestFailed, "The task check service returned invalid output.", null));
					}
				}
				else
				{
					this.invoke(this, TaskCompleted, new NodeProfileEventArgs((int)QueueError.RequestFailed, "The task check service returned incorrect data.", null));
				}
			}
			else
			{
				// Transport or server failures pass the raw error object to NodeProfileEventArgs.
				this.invoke(this, TaskCompleted, new NodeProfileEventArgs(o));
			}
		}

		protected void loadRequestCompleteHandler(OnlineRequest request, object o)
		{
			if (request.Success)
			{
				// Each reply field below is read with a default (null or 0) when absent; nothing
				// is stored on the profile until the checks pass.
				NodeProfileData data = new NodeProfileData();
				Dictionary < string, fsData > response = (o as fsData).AsDictionary;

				Dictionary < string, fsData > dataJson;
				if (response.ContainsKey("data"))
				{
					dataJson = response["data"].AsDictionary;
				}
				else
				{
					dataJson = null;
				}

				string signature;
				if (response.ContainsKey("signature"))
				{
					signature = response["signature"].AsString;
				}
				else
				{
					signature = null;
				}

				int revision;
				if (response.ContainsKey("revision"))
				{
					revision = (int)response["revision"].AsInt64;
				}
				else
				{
					revision = 0;
				}

				int season;
				if (response.ContainsKey("season"))
				{
					season = (int)response["season"].AsInt64;
				}
				else
				{
					season = 0;
				}

				if (response.ContainsKey("lockId"))
				{
					_lockId = response["lockId"].AsString;
				}
				else
				{
					_lockId = null;
				}

				int timeZone;
				if (response.ContainsKey("timeZone"))
				{
					timeZone = (int)response["timeZone"].AsInt64;
				}
				else
				{
					timeZone = 0;
				}

				long signupTime = 0;
				if (response.ContainsKey("signupTime"))
				{
					signupTime = response["signupTime"].AsInt64;
				}
				else
				{
					signupTime = 0;
				}



				long playSpan = 0;
				if (response.ContainsKey("playSpan"))
				{
					playSpan = response["playSpan"].AsInt64;
				}
				else
				{
					playSpan = 0;
				}



				{

					// ReSharper disable CompareOfFloatsByEqualityOperator
					if ((dataJson != null) && (signature != null) && (revision != 0))
						// ReSharper restore CompareOfFloatsByEqualityOperator
					{
						// Reaching here needs the data block, a signature and a non-zero revision;
						// a reply missing any of them raises RequestFailed and leaves the current
						// data untouched.
						if (dataJson.ContainsKey("pub"))
						{
							if (dataJson["pub"].IsDictionary)
							{
								Dictionary < string, fsData > properties = dataJson["pub"].AsDictionary;

								foreach (KeyValuePair < string, fsData > kvp in properties)
								{
									string name = kvp.Key;
									fsData item = kvp.Value;
									object value = null;

									fsData tagValue = null;

									// Objects may carry a "$type" tag naming a .NET type; with
									// one, the item is deserialized into that type through
									// Type.GetType.
									if (item.IsDictionary)
									{
										item.AsDictionary.TryGetValue("$type", out tagValue);
									}

									fsSerializer serializer = new fsSerializer();

									if (tagValue != null)
									{
										Type type = Type.GetType(tagValue.AsString);
										serializer.TryDeserialize(item, type, ref value);
									}
									else
									{
										serializer.TryDeserialize < object >(item, ref value);
									}


									// If deserialization gave null or a bare object, the value is
									// taken from the JSON kind instead: bool, integer as long,
									// double, string or null. Anything else is skipped with a
									// warning.
									if ((value != null) && (value.GetType().FullName != "System.Object"))
									{
										data.pub.Add(name, value);
									}
									else if (item.IsBool)
									{
										data.pub.Add(name, item.AsBool);
									}
									else if (item.IsInt64)
									{
										data.pub.Add(name, item.AsInt64);
									}
									else if (item.IsDouble)
									{
										data.pub.Add(name, item.AsDouble);
									}
									else if (item.IsString)
									{
										data.pub.Add(name, item.AsString);
									}
									else if (item.IsNull)
									{
										data.pub.Add(name, null);
									}
									else
									{
										Debug.LogWarning("Unsupported data type for property '" + name + "', value: " + item);
									}
								}
							}
						}


						if (dataJson.ContainsKey("sec"))
						{
							fsSerializer serializer = new fsSerializer();

							// Secured data is filled into data.sec, which Security.verify then
							// checks against the signature.
							serializer.TryDeserialize < NodeProfileSecuredData >(dataJson["sec"], ref data.sec);
						}

						// The signature "unknown" skips verification. Any other signature must
						// verify unless allowUnsecureData is set; in that case the data is used
						// and both the received and reserialized forms are logged.
						bool unverified = ((signature != "unknown") && (!Security.verify(data.sec, signature)));

						if (!unverified || this.allowUnsecureData)
						{
							if(unverified)
							{
								UnityEngine.Debug.LogWarning("Couldn't verify the received profile data signature. This is unsafe and won't work on non DEV environments.");
								UnityEngine.Debug.LogWarning("Received data: " + dataJson["sec"]);
								fsSerializer serializer = new fsSerializer();
								serializer.SpecifyOutputType = false;
								fsData serializedser;
								serializer.TrySerialize < NodeProfileSecuredData >(data.sec, out serializedser);
								Debug.LogWarning("Reserialized data: " + serializedser);
							}
							// All loaded scalars and the new data object are swapped in together
							// under _pdcs.
							lock (this._pdcs)
							{
								_data = data;
								_signature = signature;
								_revision = revision;
								_season = season;
								_timeZone = timeZone;
								_signupTime = signupTime;
								_playSpan = playSpan;
							}

							// The card and deck builders read the new _data (unlocked characters,
							// public new cards, player decks), so they must follow the swap.
							this.ParseAndInitializeGamertag(response);
							this.GenerateCardsCollection();
							this.GenerateDecksCollection();

							// History arrives as Base64 of a binary blob read with ASCII encoding;
							// without a "history" key, the previous _history object is kept.
							if (response.ContainsKey("history"))
							{
								string hsi = response["history"].AsString;
								byte[] hbs = Convert.FromBase64String(hsi);
								Stream fs = new MemoryStream(hbs);
								BinaryReader fx = new BinaryReader(fs, Encoding.ASCII);

								_history = new NodeProfileHistory();
								_history.Deserialize(fx);
							}

							this.invoke(this, this.LoadCompleted, new NodeProfileEventArgs(0, null, null));
						}
						else
						{
							// Failed verification raises SecurityError and discards the parsed
							// data.
							this.invoke(this, this.LoadCompleted, new NodeProfileEventArgs((int)QueueError.SecurityError, "Couldn't verify the received profile data signature.", null));
						}
					}
					else
					{
						this.invoke(this, this.LoadCompleted, new NodeProfileEventArgs((int)QueueError.RequestFailed, "Something wrong happened when deserializing data.", null));
					}
				}
			}
			else
			{
				this.invoke(this, this.LoadCompleted, new NodeProfileEventArgs(o));
			}
		}

		protected void loginRequestCompleteHandler(OnlineRequest request, object o)
		{
			// The handler is captured once at entry and used for whichever outcome follows.
			EventHandler < NodeProfileEventArgs > handler = LoginCompleted;

			if (request.Success)
			{
				Dictionary < string, fsData > data = (o as fsData).AsDictionary;

				// Missing fields fall back to empty or false; an empty id or token then makes the
				// login count as failed below.
				if (data.ContainsKey("id"))
				{
					_id = data["id"].AsString;
				}
				else
				{
					_id = string.Empty;
				}

				if (data.ContainsKey("token"))
				{
					_token = data["token"].AsString;
				}
				else
				{
					_token = string.Empty;
				}

				if (data.ContainsKey("initialized"))
				{
					_initialized = data["initialized"].AsBool;
				}
				else
				{
					_initialized = false;
				}
			}
			else
			{
				// On failure only the id and token are cleared; _initialized keeps its previous
				// value.
				_id = string.Empty;
				_token = string.Empty;
			}

			// The outcome depends on isLoggedIn, not on request.Success alone. A reply without an
			// id or token, or one arriving while logout is in progress, is reported as a failure.
			// The service error is used when o is one; otherwise a generic Unknown error is sent.
			if (this.isLoggedIn)
			{
				this.invoke(this, handler, new NodeProfileEventArgs(0, null, null));
			}
			else
			{
				if (o is NodeOnlineServiceError)
				{
					this.invoke(this, handler, new NodeProfileEventArgs(o));
				}
				else
				{
					this.invoke(this, handler, new NodeProfileEventArgs((int)QueueError.Unknown, "Unable to log in, for an unknown reason.", null));
				}
			}
		}

		protected void migrateRequestCompleteHandler(OnlineRequest request, object o)
		{
			if (request.Success)
			{
				this.invoke(this, MigrationCompleted, new NodeProfileEventArgs(0, null, null));
			}
			else
			{
				this.invoke(this, MigrationCompleted, new NodeProfileEventArgs(o));
			}
		}

		protected void changeUsernameRequestCompleteHandler(OnlineRequest request, object o)
		{
			if (request.Success)
			{
				Dictionary < string, fsData > response = (o as fsData).AsDictionary;
				this.ParseAndInitializeGamertag(response);
				this.invoke(this, this.ChangeUsernameCompleted, new NodeProfileEventArgs(0, null, null));
			}
			else
			{
				this.invoke(this, this.ChangeUsernameCompleted, new NodeProfileEventArgs(o));
			}
		}

		protected void writePublicDataRequestCompleteHandler(OnlineRequest request, object o)
		{
			if (request.Success)
			{
				this.invoke(this, this.WritePublicDataCompleted, new NodeProfileEventArgs(0, null, null));
			}
			else
			{
				this.invoke(this, this.WritePublicDataCompleted, new NodeProfileEventArgs(o));
			}
		}

		protected void removePublicDataRequestCompleteHandler(OnlineRequest request, object o)
		{
			if (request.Success)
			{
				this.invoke(this, this.RemovePublicDataCompleted, new NodeProfileEventArgs(0, null, null));
			}
			else
			{
				this.invoke(this, this.RemovePublicDataCompleted, new NodeProfileEventArgs(o));
			}
		}

		protected void logoutRequestCompleteHandler(OnlineRequest request, object o)
		{
			if (request.Success)
			{
				// Only a confirmed logout empties the id and token, which makes isLoggedIn false;
				// _isLoggingOut is not changed here.
				_id = string.Empty;
				_token = string.Empty;
				this.invoke(this, this.LogoutCompleted, new NodeProfileEventArgs(0, null, null));
			}
			else
			{
				this.invoke(this, this.LogoutCompleted, new NodeProfileEventArgs(o));
			}
		}

		protected void checkTokenRequestCompleteHandler(OnlineRequest request, object o)
		{
			if (request.Success)
			{
				this.invoke(this, CheckTokenCompleted, new NodeProfileEventArgs(0, null, null));
			}
			else
			{
				this.invoke(this, CheckTokenCompleted, new NodeProfileEventArgs(o));
			}
		}

		protected void validatePurchaseCompleteHandler(OnlineRequest request, object o)
		{
			if (request.Success)
			{
				this.invoke(this, ValidatePurchaseCompleted, new NodeProfileEventArgs(0, null, null));
			}
			else
			{
				this.invoke(this, ValidatePurchaseCompleted, new NodeProfileEventArgs(o));
			}
		}

		protected void LoadLeaderboardCompleteHandler(OnlineRequest request, object o)
		{
			if (!request.Success)
			{
				// Failures report a fixed RequestFailed message; the reply body is not passed on.
				this.invoke(this, LoadLeaderboardCompleted, new NodeProfileEventArgs((int)QueueError.RequestFailed, "LB Error", null));
				return;
			}

			List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
			// A parsing exception is only logged, and an empty leaderboard is still delivered
			// because entries keeps its initial empty list.
			try
			{
				entries = this.ParseJsonLeaderboard(o);
			}
			catch(Exception e)
			{
				Debug.LogError(e.Message);
			}
			LeaderBoard leaderboard = new LeaderBoard(entries);
			// LeaderBoard is passed directly as the event argument, so it is itself a
			// NodeProfileEventArgs type.
			this.invoke(this, LoadLeaderboardCompleted, leaderboard);
		}

		private List<LeaderboardEntry> ParseJsonLeaderboard(object o)
		{
			// The reply must be a JSON array; each element is deserialized separately and appended
			// in order.
			List<fsData> entriesData = (o as fsData).AsList;
			List<LeaderboardEntry> entries = new List<LeaderboardEntry>();
			foreach(fsData entryData in entriesData)
			{
				LeaderboardEntry entry = null;
				fsSerializer serializer = new fsSerializer();
				serializer.TryDeserialize<LeaderboardEntry>(entryData, ref entry);
				entries.Add(entry);
			}
			return entries;
		}

		private void LoadUserCountCompleteHandler(OnlineRequest request, object o)
		{
			if(!request.Success)
			{
				this.invoke(this, LoadUserCountCompleted, new NodeProfileEventArgs((int)QueueError.RequestFailed, "Cannot load user count.", null));
				return;
			}
			UserCountResponseData res = new UserCountResponseData();
			fsSerializer serializer = new fsSerializer();
			// The reply is deserialized into a fresh UserCountResponseData, which is itself the
			// event argument.
			serializer.TryDeserialize<UserCountResponseData>(o as fsData, ref res);
			this.invoke(this, LoadUserCountCompleted, res);
		}

		private void UpdateStatusCompleteHandler(OnlineRequest request, object o)
		{
			NodeProfileEventArgs args = request.Success ?
				new NodeProfileEventArgs(0, null, null) :
				new NodeProfileEventArgs(o);
			this.invoke(this, UpdateStatusCompleted, args);
		}

		public bool HasAlreadyHighestRankAndStars()
		{ 
			return IsElite; 
		}

		public bool CanLoseRank()
		{
			// Only non-elite players with a rank of at most 10 get true; rank 0 and ranks above 10
			// return false.
			return (!IsElite && Rank <= 10);
		}

		public void SetAchievmentComplete(int achievmentId)
		{
			// Ids are appended without a duplicate check; IsAchievementComplete only tests
			// membership.
			this.data.sec.CompletedAchievmentList.AchievmentIds.Add (achievmentId);
		}

		public bool IsAchievementComplete(int achievmentId)
		{
			return this.data.sec.CompletedAchievmentList.AchievmentIds.Contains(achievmentId);
		}

		public AchievmentCounter GetCounterForAchievmentType(AchievmentCounterType type)
		{
			// SingleOrDefault returns null when no counter of this type exists and throws if more
			// than one does, so each type must appear at most once.
			AchievmentCounter achCounter = this.data.sec.AchievmentCounters.Counters.SingleOrDefault(ac => ac.Type == type);
			return achCounter;
		}

		public int  GetCountForAchievmentType(AchievmentCounterType type)
		{
			AchievmentCounter achCounter = GetCounterForAchievmentType(type);
			if (achCounter != null)
			{
				return achCounter.Count;
			}
			// -1 marks a missing counter, distinct from an existing counter at 0.
			return -1;
		}


		public void UpdateAchievmentCounter(AchievmentCounterType type, int value)
		{
			// Creates the counter at 0 on first use, then adds value, which may be negative.
			AchievmentCounter counter = GetCounterForAchievmentType(type) ?? AddAchievmentCounterForType(type);
			counter.Count += value ;
		}

		public AchievmentCounter AddAchievmentCounterForType(AchievmentCounterType type)
		{
			AchievmentCounter newCounter = new AchievmentCounter 
			{
				Type = type,
				Count = 0,
			};

			// Appends unconditionally, so keeping one counter per type relies on calling it only
			// after the lookup returned null, as UpdateAchievmentCounter does.
			this.data.sec.AchievmentCounters.Counters.Add(newCounter);
			return newCounter;
		}

		public void IncreaseCounterOfType(AchievmentCounterType type)
		{
			// A missing counter is not created here, so the call then does nothing.
			AchievmentCounter achCounter = this.data.sec.AchievmentCounters.Counters.SingleOrDefault(c => c.Type == type);
			if (achCounter != null)
			{
				achCounter.Count++;
			}
		}

		public void UpdateQuests(List < Quest > questList)
		{
			// Creates the list if absent, replaces its content with each quest's parameters in
			// order and resets LastWonQuest to 0. Only local data changes.
			if(this.data.sec.QuestsParametersList == null) {
				this.data.sec.QuestsParametersList = new QuestsParametersList ();
			}
			this.data.sec.QuestsParametersList.Content.Clear ();
			foreach (Quest param in questList) {
				this.data.sec.QuestsParametersList.Content.Add (param.Param);
			}
			this.data.sec.QuestsParametersList.LastWonQuest = 0;
		}
	
		public void AcceptAllNotification()
		{
			// Each flag is written separately, so this sends five writePublicData requests and
			// raises WritePublicDataCompleted once per reply.
			this.WritePublicData<bool>("HasAcceptedDailyQuest", true); 
			this.WritePublicData<bool>("HasAcceptedFriendRequest", true); 
			this.WritePublicData<bool>("HasAcceptedNewsAndAnnouncement", true); 
			this.WritePublicData<bool>("HasAcceptedOther", true); 
			this.WritePublicData<bool>("HasAcceptedSeasonReset", true); 
		}
	}
}
