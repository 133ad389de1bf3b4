/*
 * Defines the request payloads for profile operations. ProfileTask holds a key and a profile id,
 * and each subclass adds only the fields its own operation needs. Those fields are marked for both
 * FullSerializer and Unity serialization. ProfileTaskRequest wraps one task with an id, a key,
 * request and completion times and an output. Most subclasses set the inherited protected
 * _profileId in their constructor; the deck, reward, achievement and mission-index tasks have no
 * constructor and take their values through setters. Small output and event-data classes sit
 * alongside the tasks.
 */
using UnityEngine;
using Assets.Scripts.NetworkClasses;
using System;
using System.Collections.Generic;
using FullSerializer;

namespace Assets.Scripts
{
    /// <summary>
    /// Pairs one ProfileTask with its id and key, the times it was requested and completed, and its
    /// output. Unlike the task types, it carries no Serializable attribute.
    /// </summary>
    public class ProfileTaskRequest
    {
		public string id;
		public string key;
		public ProfileTask data;
		public double requestTime;
		public double completeTime;
		public ProfileTaskOutput output;
    }

	[Serializable]
	public class ProfileTask : ProfileCommand
	{
		/// <summary>
		/// _key starts as null and changes only through Key. fsProperty lets FullSerializer write
		/// these non-public fields, and SerializeField does the same for Unity.
		/// </summary>
		[fsProperty, SerializeField]
		protected string _key = null;
		[fsProperty, SerializeField]
		protected string _profileId;

		public string Key
		{
			get { return _key; }
			set { _key = value; }
		}

		public string ProfileId
		{
			get { return _profileId; }
			set { _profileId = value; }
		}
	}

	[Serializable]
	public class InitializeProfileTask : ProfileTask
	{
		/// <summary>
		/// ProfileTask declares no constructor, so a task built here has a null Key until a caller
		/// assigns one.
		/// </summary>
		public InitializeProfileTask( string profileId )
		{
			this._profileId = profileId;
		}
	}

	[Serializable]
	public class UpgradeProfileTask : ProfileTask
	{
		public UpgradeProfileTask( string profileId )
		{
			this._profileId = profileId;
		}
	}

	/// <summary>
	/// A plain holder with no Serializable attribute, unlike the task classes around it.
	/// </summary>
	public class DeckTaskResult
	{
		private DataHolders.DeckValidity _lastCheckedValidity;
		public DataHolders.DeckValidity LastCheckedValidity
		{
			get { return _lastCheckedValidity; }
			set { _lastCheckedValidity = value; }
		}

	}

	[Serializable]
	public class CreateDeckProfileTask : ProfileTask
	{
		/// <summary>
		/// With no access modifier this field is private, so only fsProperty and SerializeField
		/// bring it into serialized output.
		/// </summary>
		[fsProperty, SerializeField]
		DataHolders.DeckHolder _deck;

		/// <summary>
        /// Gets or sets the deck.
        /// </summary>
        /// <value>The deck.</value>
		public DataHolders.DeckHolder Deck
		{
			get { return _deck; }
			set { _deck = value; }
		}
	}

	/// <summary>
	/// Same shape as CreateDeckProfileTask; the two differ only by type, and the type is what tells
	/// which deck operation is meant.
	/// </summary>
	[Serializable]
	public class ModifyDeckProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		DataHolders.DeckHolder _deck;

		/// <summary>
        /// Gets or sets the deck.
        /// </summary>
        /// <value>The deck.</value>
		public DataHolders.DeckHolder Deck
		{
			get { return _deck; }
			set { _deck = value; }
		}
	}

	[Serializable]
	public class DeleteDeckProfileTask : ProfileTask
	{
		/// <summary>
		/// No constructor sets this, so callers must assign DeckId after construction.
		/// </summary>
		[fsProperty, SerializeField]
		Guid _deckId;

		/// <summary>
        /// Gets or sets the deck identifier.
        /// </summary>
        /// <value>The deck identifier.</value>
		public Guid DeckId
		{
			get { return _deckId; }
			set { _deckId = value; }
		}
	}

	[Serializable]
	public class CollectMissionRewardProfileTask : ProfileTask
	{
		/// <summary>
		/// The task carries both which mission is rewarded and the reward parameters themselves.
		/// </summary>
		[fsProperty, SerializeField]
		int _missionIndex;
		[fsProperty, SerializeField]
		RewardParameters _reward;

		/// <summary>
        /// Gets or sets the index of the mission.
        /// </summary>
        /// <value>The index of the mission.</value>
		public int MissionIndex
		{
			get { return _missionIndex; }
			set { _missionIndex = value; }
		}

		/// <summary>
        /// Gets or sets the reward.
        /// </summary>
        /// <value>The reward.</value>
		public RewardParameters Reward
		{
			get { return _reward; }
			set { _reward = value; }
		}

	}

	[Serializable]
	public class CollectLevelRewardProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		int _levelUpRewardId;

		/// <summary>
        /// Gets or sets the level up reward identifier.
        /// </summary>
        /// <value>The level up reward identifier.</value>
		public int LevelUpRewardId
		{
			get { return _levelUpRewardId; }
			set { _levelUpRewardId = value; }
		}

	}

	[Serializable]
	public class ClaimAchievmentRewardProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		int _achievmentId;

		public int AchievmentId
		{
			get { return _achievmentId; }
			set { _achievmentId = value; }
		}

	}

    /// <summary>
    /// A plain data class, not a ProfileTask, so it carries no key or profile id.
    /// </summary>
    [Serializable]
    public class ClaimTaskRewardData
    {
        public int TaskId;
    }

	/// <summary>
	/// Has no constructor, so both the profile id and Index must be set through properties.
	/// </summary>
	[Serializable]
	public class UpdateOrederedMissionIndexProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		int _index;

		/// <summary>
        /// Gets or sets the index.
        /// </summary>
        /// <value>The index.</value>
		public int Index
		{
			get { return _index; }
			set { _index = value; }
		}

	}

	/// <summary>
	/// Adds no fields; its payload is only the inherited key and profile id.
	/// </summary>
	[Serializable]
	public class PopulateMissionsProfileTask : ProfileTask
	{
	}

	/// <summary>
	/// PurchaseNumber and TransactionId (below) share names with the parameters of the
	/// ExecutePrimaryTradeProfileTask constructor.
	/// </summary>
	[Serializable]
	public class PrimaryTradeInitOutput
	{
		public string PurchaseNumber;
	}

	[Serializable]
	public class PrimaryTradeExecOutput
	{
		public string TransactionId;
	}

	[Serializable]
	public class InitializePrimaryTradeProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		NetworkClasses.DynamicStorePrimaryTrade _tradeSource;
		[fsProperty, SerializeField]
		string _houstonEnv;

		public InitializePrimaryTradeProfileTask( string profileId, NetworkClasses.DynamicStorePrimaryTrade tradeSource )
		{
			_profileId = profileId;
			_tradeSource = tradeSource;
			// Reads DynamicStore.houstonEnv once, at construction. A task already built keeps the
			// value it captured even if that static later changes.
			_houstonEnv = DynamicStore.houstonEnv;
		}

	}

	[Serializable]
	public class ExecutePrimaryTradeProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		string _purchaseNumber;
		[fsProperty, SerializeField]
		string _transactionId;

		/// <summary>
		/// Both strings are stored as given; no check on empty or null is made here.
		/// </summary>
		public ExecutePrimaryTradeProfileTask( string profileId, string purchaseNumber, string transactionId )
		{
			_profileId = profileId;
			_purchaseNumber = purchaseNumber;
			_transactionId = transactionId;
		}
	}

	[Serializable]
	public class ExecuteSecondaryTradeProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		NetworkClasses.DynamicStoreSecondaryTrade _o;
		[fsProperty, SerializeField]
		int _count;

		/// <summary>
		/// Only the trade object is exposed, and read-only; _count has no accessor.
		/// </summary>
		public NetworkClasses.DynamicStoreSecondaryTrade O
		{
			get { return _o; }
		}

		public ExecuteSecondaryTradeProfileTask( string profileId, NetworkClasses.DynamicStoreSecondaryTrade o, int count )
		{
			_profileId = profileId;
			_o = o;
			_count = count;
		}

	}

	[Serializable]
	public class OpenPackResult
	{
		public List<int> OpenedRegularCardsId = new List<int>();
		public List<int> OpenedFoilCardsId = new List<int>();
	}

	[Serializable]
	public class OpenPackProfileTask : ProfileTask
	{
		/// <summary>
		/// These two fields carry neither fsProperty nor SerializeField, unlike every other task
		/// field.
		/// </summary>
		private List<DataHolders.CardHolder> _packCards;
		private List<CardAlternateRarity> _alternateRarities;

		public OpenPackProfileTask( string profileId )
		{
			_profileId = profileId;
		}
	}

	[Serializable]
	public class NotifyTutorialMissionEndProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		int _missionIndex;
		[fsProperty, SerializeField]
		GameResult _result;
		[fsProperty, SerializeField]
		PlayerXpAndLevelInfos _xpInfos;

		/// <summary>
		/// The mission parameter is stored as _missionIndex. The result and XP infos are kept by
		/// reference, not copied.
		/// </summary>
		public NotifyTutorialMissionEndProfileTask( string profileId, int mission, GameResult result, PlayerXpAndLevelInfos xpInfos )
		{
			_profileId = profileId;
			_missionIndex = mission;
			_result = result;
			_xpInfos = xpInfos;
		}

	}

	[Serializable]
	public class ResetSeasonProfileTask : ProfileTask
	{
		public ResetSeasonProfileTask( string profileId )
		{
			_profileId = profileId;
		}
	}

	/// <summary>
	/// Event data for a season reset, built with zero and two nulls for the base arguments. Its
	/// public fields are filled in after construction.
	/// </summary>
	public class SeasonResetData : NodeProfileEventArgs
	{
		/// <summary>
		/// The Previous* fields describe the season that ended; NewSeasonRank and RewardsList
		/// describe what follows it.
		/// </summary>
		public int PreviousSeasonRank;
		public int PreviousSeasonStars;
		public bool PlayedPreviousSeason;
		public int PreviousSeasonPosition;
		public int NewSeasonRank;
		public List<RewardParameters> RewardsList;
		public bool IsInitialSeasonReset;

		public SeasonResetData() : base(0, null, null)
		{
		}
	}

	[Serializable]
	public class ResetQuestTask : ProfileTask
	{
		public ResetQuestTask( string profileId )
		{
			_profileId = profileId;
		}
	}

	[Serializable]
	public class ResetMissionTask : ProfileTask
	{
		public ResetMissionTask( string profileId )
		{
			_profileId = profileId;
		}
	}

	[Serializable]
	public class RefreshMissionsProfileTask : ProfileTask
	{
		public RefreshMissionsProfileTask( string profileId )
		{
			_profileId = profileId;
		}

	}

	/// <summary>
	/// Adds no fields to the base event arguments, so its type alone signals the refresh.
	/// </summary>
	public class MissionsRefreshData : NodeProfileEventArgs
	{
		public MissionsRefreshData() : base(0, null, null)
		{
		}
	}

	[Serializable]
	public class RefreshQuestsProfileTask : ProfileTask
	{
		public RefreshQuestsProfileTask( string profileId )
		{
			_profileId = profileId;
		}
	}

	public class QuestsRefreshData : NodeProfileEventArgs
	{
		public QuestsRefreshData() : base(0, null, null)
		{
		}
	}

	/// <summary>
	/// Both strings are passed through unchecked and serialized as they are.
	/// </summary>
	[Serializable]
	public class CheckRewardProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		string _rewardType;
		[fsProperty, SerializeField]
		string _handlerName;

		public CheckRewardProfileTask( string profileId, string rewardType, string handlerName )
		{
			_profileId = profileId;
			_rewardType = rewardType;
			_handlerName = handlerName;
		}

	}

    [Serializable]
    public class UpdateFacebookConnectCountProfileTask : ProfileTask
    {
        public UpdateFacebookConnectCountProfileTask(string profileId)
        {
            _profileId = profileId;
        }

    }

    /// <summary>
    /// CreateCardProfileTask and DestroyCardProfileTask carry identical card id and foil fields.
    /// Only the task type tells the two operations apart.
    /// </summary>
    [Serializable]
	public class CreateCardProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		int _cardId;
		[fsProperty, SerializeField]
		bool _isFoilCard;

		public CreateCardProfileTask( string profileId, int cardId, bool isFoilCard )
		{
			_profileId = profileId;
			_cardId = cardId;
			_isFoilCard = isFoilCard;
		}

	}

	[Serializable]
	public class DestroyCardProfileTask : ProfileTask
	{
		[fsProperty, SerializeField]
		int _cardId;
		[fsProperty, SerializeField]
		bool _isFoilCard;

		public DestroyCardProfileTask( string profileId, int cardId, bool isFoilCard )
		{
			_profileId = profileId;
			_cardId = cardId;
			_isFoilCard = isFoilCard;
		}
	}

}
