/*
 * Server command reporting a status change on one card: the card id, the CardStatus involved and
 * the CardStatusOperation applied to it. All three are serialized fields with plain accessors.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class NotifyCardStatusModificationCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private int _cardId;

		[fsProperty]
		[SerializeField]
		private CardStatus _status;

		[fsProperty]
		[SerializeField]
		private CardStatusOperation _statusOperation;

		public int CardId
		{
			get
			{
				return _cardId;
			}
			set
			{
				_cardId = value;
			}
		}

		public CardStatus Status
		{
			get
			{
				return _status;
			}
			set
			{
				_status = value;
			}
		}

		public CardStatusOperation StatusOperation
		{
			get
			{
				return _statusOperation;
			}
			set
			{
				_statusOperation = value;
			}
		}
	}
}
