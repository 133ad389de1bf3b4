/*
 * A launch requirement that passes when one player's attribute lies strictly between optional
 * bounds. The bounds come from its AttributeRequirementHolder, which ResolveInfos must supply
 * before IsValid runs.
 */
using System;
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.LaunchRequirements
{
	[Serializable]
	public class AttributeRequirement : LaunchRequirement
	{
		public PlayerType Player
		{
			get
			{
				return _infos.Player;
			}
		}

		public AttributeType Attribute
		{
			get
			{
				return _infos.Attribute;
			}
		}

		public int LessThan
		{
			get
			{
				return _infos.LessThan;
			}
		}

		public int MoreThan
		{
			get
			{
				return _infos.MoreThan;
			}
		}

		public override void ResolveInfos(LaunchRequirementHolder infos)
		{
			_infos = infos as AttributeRequirementHolder;
		}

		protected override LaunchRequirementHolder GetInfos()
		{
			return _infos;
		}

		public override bool IsValid(GameSession gameSession)
		{
			// PlayerType.Player selects the owning player; any other value selects the opponent
			// through GameTools.
			ActorType actorType = Player == PlayerType.Player ? _ownerPlayer : GameTools.GetOtherPlayer(_ownerPlayer);
			int value = gameSession.GetPlayerAttribute(actorType, Attribute);
			// A bound of -1 turns that side off. Both checks are strict. Example: with LessThan 5
			// and MoreThan -1, a value of 4 passes and a value of 5 fails.
			bool isLessThan = LessThan == -1 || value < LessThan;
			bool isMoreThan = MoreThan == -1 || value > MoreThan;
			return isLessThan && isMoreThan;
		}

		[SerializeField]
		[fsProperty]
		private AttributeRequirementHolder _infos;
	}
}
