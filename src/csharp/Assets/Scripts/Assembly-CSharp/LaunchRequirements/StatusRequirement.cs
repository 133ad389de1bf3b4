/*
 * Checks status conditions on one actor in a game session, reading its settings from a
 * StatusRequirementHolder handed to ResolveInfos. IsValid picks either the owner or the opposing
 * player, then tests character status, card status and guard state, and all three must pass.
 * ResolveInfos has to run before the getters or IsValid, since each of them reads _infos.
 */
using Assets.Scripts.DataHolders;
using Assets.Scripts.GameplayActions;
using FullSerializer;
using System;
using UnityEngine;

namespace Assets.Scripts.LaunchRequirements
{
	[Serializable]
	public class StatusRequirement : LaunchRequirement
	{
		public PlayerType Player
		{
			get
			{
				return this._infos.Player;
			}
		}

		public bool IsNotCharacterStatus
		{
			get
			{
				return this._infos.IsNotCharacterStatus;
			}
		}

		public CharacterStatus CharacterStatus
		{
			get
			{
				return this._infos.CharacterStatus;
			}
		}

		public bool GuardActivated
		{
			get
			{
				return this._infos.GuardActivated;
			}
		}

		public bool GuardNotActivated
		{
			get
			{
				return this._infos.GuardNotActivated;
			}
		}

		public bool IsNotCardStatus
		{
			get
			{
				return this._infos.IsNotCardStatus;
			}
		}

		public CardStatus CardStatus
		{
			get
			{
				return this._infos.CardStatus;
			}
		}

		public override void ResolveInfos(LaunchRequirementHolder infos)
		{
			// The as-cast stores null when infos is some other holder type.
			this._infos = (infos as StatusRequirementHolder);
		}

		protected override LaunchRequirementHolder GetInfos()
		{
			return this._infos;
		}

		public override bool IsValid(GameSession gameSession)
		{
			// Any Player value other than PlayerType.Player targets the owner's opponent.
			ActorType actorType = (this.Player != PlayerType.Player) ? GameTools.GetOtherPlayer(base._ownerPlayer) : base._ownerPlayer;
			bool characterStatusValid;
			if (this.IsNotCharacterStatus)
			{
				characterStatusValid = !gameSession.HasCharacterStatus(actorType, this.CharacterStatus);
			}
			else
			{
				// None means no character-status condition, so this check passes.
				characterStatusValid = (this.CharacterStatus == CharacterStatus.None || gameSession.HasCharacterStatus(actorType, this.CharacterStatus));
			}
			bool cardStatusValid;
			if (this.IsNotCardStatus)
			{
				cardStatusValid = !gameSession.HasCharacterCardStatus(actorType, this.CardStatus);
			}
			else
			{
				cardStatusValid = (this.CardStatus == CardStatus.None || gameSession.HasCharacterCardStatus(actorType, this.CardStatus));
			}
			// With no guard flag set, guard passes; with both set, the result is always false.
			bool guardValid = true;
			if (this.GuardActivated)
			{
				guardValid = gameSession.IsCharacterGuardActivated(actorType);
			}
			if (this.GuardNotActivated)
			{
				guardValid = (guardValid && !gameSession.IsCharacterGuardActivated(actorType));
			}
			return cardStatusValid && characterStatusValid && guardValid;
		}

		[SerializeField]
		[fsProperty]
		private StatusRequirementHolder _infos;
	}
}
