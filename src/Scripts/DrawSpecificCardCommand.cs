/*
 * Server command describing one card move: the card by session id, the source and destination
 * piles, the cause, and whether it is played for free. Only the destination pile has a non-default
 * starting value.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class DrawSpecificCardCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private int _sessionId;

		[fsProperty]
		[SerializeField]
		private CardPileType _fromPile;

		[fsProperty]
		[SerializeField]
		private CardPileType _toPile = CardPileType.Hand;

		[fsProperty]
		[SerializeField]
		private CardMoveCause _cause;

		[fsProperty]
		[SerializeField]
		private bool _playItForFree;

		public int SessionId
		{
			get
			{
				return _sessionId;
			}
			set
			{
				_sessionId = value;
			}
		}

		public CardPileType FromPile
		{
			get
			{
				return _fromPile;
			}
			set
			{
				_fromPile = value;
			}
		}

		public CardPileType ToPile
		{
			get
			{
				return _toPile;
			}
			set
			{
				_toPile = value;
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

		public bool PlayItForFree
		{
			get
			{
				return _playItForFree;
			}
			set
			{
				_playItForFree = value;
			}
		}
	}
}
