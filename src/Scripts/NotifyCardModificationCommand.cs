/*
 * Server command reporting a CardOperation on the card with the given id; both values are stored
 * as-is behind pass-through properties.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class NotifyCardModificationCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private int _cardId;

		[fsProperty]
		[SerializeField]
		private CardOperation _cardOperation;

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

		public CardOperation CardOperation
		{
			get
			{
				return _cardOperation;
			}
			set
			{
				_cardOperation = value;
			}
		}
	}
}
