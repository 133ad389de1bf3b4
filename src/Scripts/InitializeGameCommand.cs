/*
 * Server command carrying a seed and both players' deck sizes. Each property stores or returns its
 * serialized int without validation, and ServerGameCommand's Validate rejects the command.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class InitializeGameCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private int _seed;

		[fsProperty]
		[SerializeField]
		private int _player1DeckSize;

		[fsProperty]
		[SerializeField]
		private int _player2DeckSize;

		public int Seed
		{
			get
			{
				return _seed;
			}
			set
			{
				_seed = value;
			}
		}

		public int Player1DeckSize
		{
			get
			{
				return _player1DeckSize;
			}
			set
			{
				_player1DeckSize = value;
			}
		}

		public int Player2DeckSize
		{
			get
			{
				return _player2DeckSize;
			}
			set
			{
				_player2DeckSize = value;
			}
		}
	}
}
