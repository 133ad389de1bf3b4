/*
 * Server command naming one card pile by its CardPileType and carrying nothing else.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class NotifyPileEmptiedCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private CardPileType _pile;

		public CardPileType Pile
		{
			get
			{
				return _pile;
			}
			set
			{
				_pile = value;
			}
		}
	}
}
