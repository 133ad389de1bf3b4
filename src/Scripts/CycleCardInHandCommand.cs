/*
 * Server command holding a single card index in hand; the private field is what FullSerializer and
 * Unity serialize, and the property only exposes it.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class CycleCardInHandCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private int _cardIndex;

		public int CardIndex
		{
			get
			{
				return _cardIndex;
			}

			set
			{
				_cardIndex = value;
			}
		}
	}
}
