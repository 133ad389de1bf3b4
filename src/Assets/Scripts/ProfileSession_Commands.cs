/*
 * Defines serializable profile command payloads. Each derives from ProfileCommand, except
 * UnlockAllCardsProfileCommand, which derives from DebugProfileCommand. Each carries only the
 * fields its action needs, as private fields marked for both FullSerializer and Unity
 * serialization, with pass-through properties. Several commands have no fields, so their type
 * alone names the request. None of the setters validates input.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	/// <summary>
	/// Pairs a trade identifier with a count. Zero or negative counts and a null id are stored as
	/// given.
	/// </summary>
	[Serializable]
	public class SecondaryTradeProfileCommand : ProfileCommand
	{
		[SerializeField]
		[fsProperty]
		private string _tradeId;

		[fsProperty]
		[SerializeField]
		private int _count;

		public string TradeId
		{
			get
			{
				return this._tradeId;
			}
			set
			{
				this._tradeId = value;
			}
		}

		public int Count
		{
			get
			{
				return this._count;
			}
			set
			{
				this._count = value;
			}
		}
	}

	/// <summary>
	/// Has no fields, so the command type alone is the whole request.
	/// </summary>
	[Serializable]
	public class OpenPackProfileCommand : ProfileCommand
	{
	}

	/// <summary>
	/// The only command here built on DebugProfileCommand rather than ProfileCommand.
	/// </summary>
	[Serializable]
	public class UnlockAllCardsProfileCommand : DebugProfileCommand
	{
	}

	/// <summary>
	/// Amount is a plain int, so its sign is kept exactly as set.
	/// </summary>
	[Serializable]
	public class GainCurrencyProfileCommand : ProfileCommand
	{
		[SerializeField]
		[fsProperty]
		private int _amount;

		public int Amount
		{
			get
			{
				return this._amount;
			}
			set
			{
				this._amount = value;
			}
		}
	}

	/// <summary>
	/// No name is passed to fsProperty, so each field is keyed by its member name. Renaming
	/// xpInfos, or any other field, changes the serialized shape and breaks reading of older data.
	/// </summary>
	[Serializable]
	public class NotifyTutorialMissionEndProfileCommand : ProfileCommand
	{
		[SerializeField]
		[fsProperty]
		private int _missionIndex;

		[fsProperty]
		[SerializeField]
		private GameResult _result;

		[fsProperty]
		[SerializeField]
		private PlayerXpAndLevelInfos xpInfos;

		public int MissionIndex
		{
			get
			{
				return this._missionIndex;
			}
			set
			{
				this._missionIndex = value;
			}
		}

		public GameResult Result
		{
			get
			{
				return this._result;
			}
			set
			{
				this._result = value;
			}
		}

		public PlayerXpAndLevelInfos XpInfos
		{
			get
			{
				return this.xpInfos;
			}
			set
			{
				this.xpInfos = value;
			}
		}
	}

	[Serializable]
	public class CollectLevelRewardProfileCommand : ProfileCommand
	{
		[SerializeField]
		[fsProperty]
		private int _levelUpRewardId;

		public int LevelUpRewardId
		{
			get
			{
				return this._levelUpRewardId;
			}
			set
			{
				this._levelUpRewardId = value;
			}
		}
	}

	/// <summary>
	/// Unlike the level reward command, this carries the RewardParameters object itself alongside
	/// the mission index.
	/// </summary>
	[Serializable]
	public class CollectMissionRewardProfileCommand : ProfileCommand
	{
		[SerializeField]
		[fsProperty]
		private int _missionIndex;

		[SerializeField]
		[fsProperty]
		private RewardParameters _reward;

		public int MissionIndex
		{
			get
			{
				return this._missionIndex;
			}
			set
			{
				this._missionIndex = value;
			}
		}

		public RewardParameters Reward
		{
			get
			{
				return this._reward;
			}
			set
			{
				this._reward = value;
			}
		}
	}

	[Serializable]
	public class ClaimAchievmentRewardProfileCommand : ProfileCommand
	{
		[fsProperty]
		[SerializeField]
		private int _achievmentId;

		public int AchievmentId
		{
			get
			{
				return this._achievmentId;
			}
			set
			{
				this._achievmentId = value;
			}
		}
	}

	[Serializable]
	public class PopulateMissionsProfileCommand : ProfileCommand
	{
	}

	/// <summary>
	/// Index is stored with no bounds check against any mission list.
	/// </summary>
	[Serializable]
	public class UpdateOrederedMissionIndexProfileCommand : ProfileCommand
	{
		[SerializeField]
		[fsProperty]
		private int _index;

		public int Index
		{
			get
			{
				return this._index;
			}
			set
			{
				this._index = value;
			}
		}
	}

    /// <summary>
    /// Shares its field pair with DestroyCardProfileCommand, so a card is addressed by its id and
    /// foil flag together.
    /// </summary>
    [Serializable]
    public class CreateCardProfileCommand : ProfileCommand
    {
        [SerializeField]
        [fsProperty]
        private int _cardId;

        [SerializeField]
        [fsProperty]
        private bool _isFoilCard;

        public int CardId
        {
            get { return _cardId; }
            set { _cardId = value; }
        }

        public bool IsFoilCard
        {
            get { return _isFoilCard; }
            set { _isFoilCard = value; }
        }
    }

    [Serializable]
    public class DestroyCardProfileCommand : ProfileCommand
    {
        [SerializeField]
        [fsProperty]
        private int _cardId;

        [SerializeField]
        [fsProperty]
        private bool _isFoilCard;

        public int CardId
        {
            get { return _cardId; }
            set { _cardId = value; }
        }

        public bool IsFoilCard
        {
            get { return _isFoilCard; }
            set { _isFoilCard = value; }
        }
    }
    /// <summary>
    /// Like OpenPackProfileCommand, this carries no data beyond its type.
    /// </summary>
    [Serializable]
    public class UpdateFacebookConnectCountCommand : ProfileCommand { }
}
