/*
 * Player command choosing a deck by Guid. It opts out of forwarding and still fails validation
 * once the game has finished.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class SelectDeckCommand : PlayerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private Guid _deckId;

		public Guid DeckId
		{
			get
			{
				return _deckId;
			}
			set
			{
				_deckId = value;
			}
		}

		public override bool IsForwardableCommand
		{
			get
			{
				return false;
			}
		}
	}
}
