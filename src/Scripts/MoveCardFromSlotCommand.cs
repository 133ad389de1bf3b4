/*
 * Server command describing a card leaving a slot: which slot, the kind of move and the cause, all
 * stored as enums in serialized fields. Unset fields keep their enum's zero value.
 */
using System;
using Assets.Scripts.DataHolders;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class MoveCardFromSlotCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private SlotType _slot;

		[fsProperty]
		[SerializeField]
		private MoveCardType _moveCardType;

		[fsProperty]
		[SerializeField]
		private CardMoveCause _cause;

		public SlotType Slot
		{
			get
			{
				return _slot;
			}
			set
			{
				_slot = value;
			}
		}

		public MoveCardType MoveCardType
		{
			get
			{
				return _moveCardType;
			}
			set
			{
				_moveCardType = value;
			}
		}

		public CardMoveCause Cause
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
	}
}
