/*
 * Serializable result records for one player at game end. GameResultInfos bundles the outcome and
 * cause, rank data before and after the game, and XP data before and after, both with and without
 * bonus. It also holds rewards and unlocks. PlayerRankAndStuffInfos and PlayerXpAndLevelInfos are
 * the nested value groups. All three classes are plain field-plus-property holders, written and
 * read through FullSerializer and Unity serialization.
 */
using System;
using System.Collections.Generic;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class PlayerRankAndStuffInfos
	{
		[fsProperty]
		[SerializeField]
		private int _rank;

		[fsProperty]
		[SerializeField]
		private int _stars;

		[fsProperty]
		[SerializeField]
		private int _elo;

		[fsProperty]
		[SerializeField]
		private int _position;

		public int Rank
		{
			get
			{
				return _rank;
			}
			set
			{
				_rank = value;
			}
		}

		public int Stars
		{
			get
			{
				return _stars;
			}
			set
			{
				_stars = value;
			}
		}

		public int Elo
		{
			get
			{
				return _elo;
			}
			set
			{
				_elo = value;
			}
		}

		public int Position
		{
			get
			{
				return _position;
			}
			set
			{
				_position = value;
			}
		}

	}

	[Serializable]
	public class PlayerXpAndLevelInfos
	{
		/// <summary>
		/// Field initializers run before this body, so the three ten-entry arrays already exist
		/// here and every entry becomes 1 instead of 0.
		/// </summary>
		public PlayerXpAndLevelInfos()
		{
			for (int i = 0; i < 10; i++)
			{
				_level[i] = 1;
				_xpInLevel[i] = 1;
				_globalXp[i] = 1;
			}
		}

		[fsProperty]
		[SerializeField]
		private int[] _level = new int[10];

		[fsProperty]
		[SerializeField]
		private int[] _xpInLevel = new int[10];

		[fsProperty]
		[SerializeField]
		private int[] _globalXp = new int[10];

		/// <summary>
		/// The getter hands out the array itself, so writes through it change this object; the same
		/// holds for XpInLevel and GlobalXp. The setter accepts an array of any length, replacing
		/// the ten-entry default.
		/// </summary>
		public int[] Level
		{
			get
			{
				return _level;
			}
			set
			{
				_level = value;
			}
		}

		public int[] XpInLevel
		{
			get
			{
				return _xpInLevel;
			}
			set
			{
				_xpInLevel = value;
			}
		}

		public int[] GlobalXp
		{
			get
			{
				return _globalXp;
			}
			set
			{
				_globalXp = value;
			}
		}
	}

	/// <summary>
	/// Carried by NotifyGameEndCommand. One instance describes the single actor stored in Player.
	/// </summary>
	[Serializable]
	public class GameResultInfos
	{
		[fsProperty]
		[SerializeField]
		private ActorType _player;

		[fsProperty]
		[SerializeField]
		private GameResult _result;

		[fsProperty]
		[SerializeField]
		private GameLostCause _cause;

		/// <summary>
		/// The nested info objects start non-null, so readers can use them without a check unless a
		/// setter later assigns null.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private PlayerRankAndStuffInfos _beforeGameInfos = new PlayerRankAndStuffInfos();

		[fsProperty]
		[SerializeField]
		private PlayerRankAndStuffInfos _afterGameInfos = new PlayerRankAndStuffInfos();

		[fsProperty]
		[SerializeField]
		private PlayerXpAndLevelInfos _beforeGameXpInfos = new PlayerXpAndLevelInfos();

		[fsProperty]
		[SerializeField]
		private PlayerXpAndLevelInfos _afterGameXpInfos = new PlayerXpAndLevelInfos();

		/// <summary>
		/// A third XP snapshot, kept apart from AfterGameXpInfos so that both post-game values are
		/// available.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private PlayerXpAndLevelInfos _afterGameXpInfosWithoutBonus = new PlayerXpAndLevelInfos();

		[fsProperty]
		[SerializeField]
		private int _remainingLifePoints;

		[fsProperty]
		[SerializeField]
		private int _currencyMainGain;

		[fsProperty]
		[SerializeField]
		private CharacterClassType _unlockedClass;

		[fsProperty]
		[SerializeField]
		private GameResultError _errorOccured;

		[fsProperty]
		[SerializeField]
		private bool _hasWonDailyQuest;

		/// <summary>
		/// Starts at -1, unlike the other int fields, which start at 0.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private int _levelUpRewardId = -1;

		[fsProperty]
		[SerializeField]
		private bool _hasLevelProgressedFirstTime;

		/// <summary>
		/// Starts as an empty list, not null; the setter can replace it with any list, including
		/// null.
		/// </summary>
		[fsProperty]
		[SerializeField]
		private List<int> _achievementUnlock = new List<int>();

		public ActorType Player
		{
			get
			{
				return _player;
			}
			set
			{
				_player = value;
			}
		}

		public GameResult Result
		{
			get
			{
				return _result;
			}
			set
			{
				_result = value;
			}
		}

		public GameLostCause Cause
		{
			get
			{
				return _cause;
			}
			set
			{
				_cause = value;
			}
		}

		public PlayerRankAndStuffInfos BeforeGameInfos
		{
			get
			{
				return _beforeGameInfos;
			}
			set
			{
				_beforeGameInfos = value;
			}
		}

		public PlayerRankAndStuffInfos AfterGameInfos
		{
			get
			{
				return _afterGameInfos;
			}
			set
			{
				_afterGameInfos = value;
			}
		}

		public PlayerXpAndLevelInfos BeforeGameXpInfos
		{
			get
			{
				return _beforeGameXpInfos;
			}
			set
			{
				_beforeGameXpInfos = value;
			}
		}

		public PlayerXpAndLevelInfos AfterGameXpInfos
		{
			get
			{
				return _afterGameXpInfos;
			}
			set
			{
				_afterGameXpInfos = value;
			}
		}

		public PlayerXpAndLevelInfos AfterGameXpInfosWithoutBonus
		{
			get
			{
				return _afterGameXpInfosWithoutBonus;
			}
			set
			{
				_afterGameXpInfosWithoutBonus = value;
			}
		}

		public int RemainingLifePoints
		{
			get
			{
				return _remainingLifePoints;
			}
			set
			{
				_remainingLifePoints = value;
			}
		}

		public int CurrencyMainGain
		{
			get
			{
				return _currencyMainGain;
			}
			set
			{
				_currencyMainGain = value;
			}
		}

		public CharacterClassType UnlockedClass
		{
			get
			{
				return _unlockedClass;
			}
			set
			{
				_unlockedClass = value;
			}
		}

		public GameResultError ErrorOccured
		{
			get
			{
				return _errorOccured;
			}
			set
			{
				_errorOccured = value;
			}
		}

		public int LevelUpRewardId
		{
			get
			{
				return _levelUpRewardId;
			}
			set
			{
				_levelUpRewardId = value;
			}
		}

		public List<int> AchievementUnlock
		{
			get
			{
				return _achievementUnlock;
			}
			set
			{
				_achievementUnlock = value;
			}
		}

		public bool HasWonDailyQuest
		{
			get
			{
				return _hasWonDailyQuest;
			}

			set
			{
				_hasWonDailyQuest = value;
			}
		}

		public bool HasLevelProgressedFirstTime
		{
			get
			{
				return _hasLevelProgressedFirstTime;
			}

			set
			{
				_hasLevelProgressedFirstTime = value;
			}
		}
	}
}
