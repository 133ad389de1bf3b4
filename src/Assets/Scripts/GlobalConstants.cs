using Assets.Scripts.DataHolders;
using System.Collections.Generic;

namespace Assets.Scripts
{
    /// <summary>
    /// Unchanging values are kept here.
    /// 
    /// Do not add anything to this class in the middle of a project, in case we ever try to merge projects.
    /// </summary>
    public static class GlobalConstants
    {

		/// <summary>
		/// The current game version.
		/// </summary>
		public const string CurrentGameVersion = "SoftLaunch";

        #region Game Rules

        /// <summary>
        /// Max 2 players
        /// </summary>
        public const int PlayerCount = 2;

		/// <summary>
		/// The size of the square board.
		/// </summary>
		public const int BoardSize = 9;

        /// <summary>
        /// Numver of energy slots players have at the beginning of the game.
        /// </summary>
        public const int InitialEnergySlots = 2;

        /// <summary>
        /// Max value of the energy slots. Cannot be increased above that.
        /// </summary>
        public const int MaxEnergySlots = 10;

		/// <summary>
		/// Energy cost to create a decoy.
		/// </summary>
		public const int DecoyEnergyCost = 1;

        /// <summary>
        /// Hit points players start with.
        /// </summary>
        public const int InitialHitPoints = 25;

        /// <summary>
        /// A card's rarity goes from 1 to 5.
        /// </summary>
        public const int MaxRarity = 5;

        /// <summary>
        /// Maximum character class value.
        /// </summary>
        public const int MaxCharacterClass = 10;

        /// <summary>
        /// Number of cards in a pack.
        /// </summary>
        public const int CardsPerPack = 5;

        /// <summary>
        /// Number of coins won for finishing the 3 tutorials.
        /// </summary>
        public const int FirstTutorialEndedReward = 100;

        /// <summary>
        /// Initial time bank.
        /// </summary>
        public const float InitialTimeBank = 60f;

        /// <summary>
        /// Time bank resplenished at the beginning of each turn.
        /// </summary>
        public const float TimeBankResplenishAmount = 0.05f; // 5%

        /// <summary>
        /// Minimum rank value.
        /// </summary>
        public const int MinRank = 1;

        /// <summary>
        /// Highest possible rank, excluding Elite rank which doesn't have any.
        /// </summary>
        public const int MaxRank = 15;

		/// <summary>
		/// Noob level max.
		/// </summary>
		public const int MaxNoobLevel = 10;

		/// <summary>
		/// Planck's constant.
		/// </summary>
		public const double MaxPlanck = 6.62607004e-34;

        /// <summary>
        /// Index of Elite rank in array.
        /// </summary>
        public const int EliteRank = 0;

        /// <summary>
        /// Rank from which stars can be lost after losing a match from fumble or time bank death.
        /// </summary>
        public const int MinRankToLoseStars = 10;

        /// <summary>
        /// Maximum number of stars.
        /// </summary>
        public const int MaxStars = 4;

        /// <summary>
        /// Maximum level.
        /// </summary>
        public const int LevelMax = 50;

        /// <summary>
        /// Maximum position.
        /// </summary>
        public const int MaxPosition = 999999999;

        /// <summary>
        /// Value marking an invalid value.
        /// </summary>
        public const int InvalidValue = -1;

        /// <summary>
        /// An item with an infinite durability lasts 999 hits.
        /// </summary>
        public const int InfiniteDurability = 999;
        
        /// <summary>
        /// A character can have a maximum of 3 power-up.
        /// </summary>
        public const int MaxPowerUp = 3;

        /// <summary>
        /// Hugo's dedicated ressource can go from 0 to 5.
        /// </summary>
        public const int MaxFury = 5;
        #endregion

        #region UI
        /// <summary>
        /// Time between two actions of the player in the begining of turn, if he does nothing, he gets penalized.
        /// </summary>
        public const int DelayForMulliganInMilliseconds = 30000;
        public const int ExtendedDelayForMulliganInMilliseconds = 35000;

        /// <summary>
        /// Time between two actions of the player in a turn, if he does nothing, he gets penalized.
        /// </summary>
        public const int DelayForTurnInMilliseconds = 90000;

        /// <summary>
        /// Time between two actions when the other player is inactive.
        /// </summary>
        public const int DelayForTurnInMillisecondsForInactivePlayer = 10000;

        /// <summary>
        /// Displayed delay for a turn.
        /// </summary>
        public const int DisplayedDelayForTurn = 30;

        /// <summary>
        /// Displayed delay for a turn when the other player is inactive.
        /// </summary>
        public const int DisplayedDelayForTurnForInactivePlayer = 10;

        /// <summary>
        /// Time of hover over hand before image preview is displayed.
        /// </summary>
        public const float DelayBeforeDisplayCardPreview = 0.65f;

		public const int FeedBackFrameNumber = 10;
		public const int BlinkFrameNumber = 15;

        /// <summary>
        /// Time bank value at which the defeat in Time bank occurs.
        /// </summary>
        public const float TimeBankThresholdBeforeGameLoss = -2f;
        #endregion

        #region Decks & Characters

        /// <summary>
        /// Number of cards in a deck.
        /// </summary>
		public const int DeckSize = 20;

        /// <summary>
        /// Number of cards in hand.
        /// </summary>
        public const int HandSize = 5;

        #endregion

        #region Inactivity/Disconnection
        public const int InactivityThreshold = 7000;
        #endregion

        #region Misc
        public const string UnknownCardName = "UNKNOWN";
        #endregion

		#region Missions

		/// <summary>
		/// Number of continuous days you need to play for quest reward to increase.
		/// </summary>
		public const int MaxQuestDays = 5;

		/// <summary>
		/// Maximum number of missions.
		/// </summary>
		public const int MaxMissions = 5;
		public const int InitialAmountOfMissions = 3;

		#endregion

		#region Deck Building
		// String-specific length.
		public const int MaxDeckNameLength = 16;
		#endregion

		#region MyTeam

		public const int MaxNicknameLength = 15;

		public const int MissionsDurationInDays = 1;
		public const int VIPStatusDurationInDays = 12;
		#endregion

		#region Timeout
		public const int MaxActionsPerTurn = 15;
		#endregion

		#region Devices Re-tardering Issues
		/// <summary>
		/// Time in milliseconds before we try to recover from a device missing some updates.
		/// We have observed that on some devices, the Time.deltaTime is not updated anymore after a screenlock/unlock cycle.
		/// Because of that, time bank players can be penalized when starting the game again.
		/// </summary>
		public const long RetardedDevicesTimeThreshold = 15000;
		#endregion

        #region Training Dummy
        public const string ReplaysPath = "Replays/";
        #endregion

        #region Basic Battle

        public const int TutorialMissionCount = 3;

        #endregion
        
        #region Restrictions

        /// <summary>
        /// Max custom deck per character.
        /// </summary>
        public const int MaxCustomDecksPerCharacter = 3;

		#endregion

		#region EliteRankDisplayPopup

		/// <summary>
		/// Key used load/save display choice state on server and disk
		/// </summary>
		public const string DisplayEliteRankPopupKey = "displayEliteRankPopup";

		#endregion

		#region Stats
		public const int CurrencyGainForVictory = 5;
		public const int LevelingXpBase = 20;
		public const int LevelingXpMultiplier = 13;
		public const float VipFactor = 1.5f;
		#endregion

		#region Restauration Patch 
		public const string UseMiniCardsCollectionKey = "UseMiniCardsCollection";
		#endregion

		#region Legal

		/// <summary>
		/// Url that contains the different legal content for our game.
		/// </summary>
		public const string LegalUrl = "http://legal.publisher.example/";

		/// <summary>
		/// Survey url redirected from the survey in settings screen
		/// </summary>
		public const string SurveyUrl = "http://surveys.publisher.example/s/rabbids-heroes/";

		public const string HasAcceptedOptinKey = "HasAcceptedOptin";

		private const string FaqUrlBase = "https://support.publisher.example/en-US/games/4905";
		/// <summary>
		/// Url that contains the FAQ
		/// </summary>
		public const string FaqUrl = FaqUrlBase + "?platform=61";
		#endregion

		#region Unity Analytics

		public static readonly List<GameMode> SoloGameModes = new List<GameMode>{ GameMode.BasicPractice, GameMode.RandomPractice, GameMode.DailyQuest };
		
		public static bool IsSoloGameMode(GameMode gameMode)
		{
			return SoloGameModes.Contains(gameMode);
		}

		public const string FirstAnonymousPurchaseKey = "FirstAnonymousPurchase";

		#endregion

		#region Game Analytics
		// All App Ids
		public const string VallaraAppId_iOS = "<APP_ID_IOS>";
		public const string VallaraSpaceId_iOS = "<SPACE_ID_IOS>";

		public const string VallaraAppId_Android = "<APP_ID_ANDROID>";
		public const string VallaraSpaceId_Android = "<SPACE_ID_ANDROID>";

		public const string VallaraAppId_Other = "<APP_ID_OTHER>";
		public const string VallaraSpaceId_Other = "<SPACE_ID_OTHER>";

		public const string VallaraAppId = "<APP_ID_ANDROID>";
		public const string VallaraSpaceId = "<SPACE_ID_ANDROID>";
		#endregion

		#region InGameNews
		
		private const string InGameNewsSpaceId_Android = "<SPACE_ID_ANDROID>";
		private const string InGameNewsAppId_Android = "<APP_ID_ANDROID>";
		
		private const string InGameNewsAppId_IOS = "<APP_ID_IOS>";
		private const string InGameNewsSpaceId_IOS = "<SPACE_ID_IOS>";
		
		public const string InGameNewsSpaceId = "<SPACE_ID_ANDROID>";
		public const string InGameNewsAppId = "<APP_ID_ANDROID>";

		public const int InGameNewsMaxCount = 5;
		public const string InGameNewsTag = "InGameNews";
		public const float IngameNewsScrollSnapSpeed = 10f;
		public const float InGameNewsScrollDelayDuration = 6f;
		
		#endregion

		#region Wwise
		public static string PullbackRtpc = "Pullback_Tension";
		public static string NumberHitRtpc = "NumberHit";
		public static string MusicVolumeRtpc = "MusicVolume";
		public static string SfxVolumeRtpc = "SFXVolume";

		#endregion
    }
}
