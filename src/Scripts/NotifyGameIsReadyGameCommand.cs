/*
 * Server command announcing the game start: which actor plays first, plus the
 * InitializationPlayerInfos for player 1 and player 2. This class does not create the two info
 * objects, so they stay null until a sender assigns them.
 */
using System;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts
{
	[Serializable]
	public class NotifyGameIsReadyGameCommand : ServerGameCommand
	{
		[fsProperty]
		[SerializeField]
		private ActorType _startingPlayer;

		[fsProperty]
		[SerializeField]
		private InitializationPlayerInfos _player1Infos;

		[fsProperty]
		[SerializeField]
		private InitializationPlayerInfos _player2Infos;

		public ActorType StartingPlayer
		{
			get
			{
				return _startingPlayer;
			}
			set
			{
				_startingPlayer = value;
			}
		}

		public InitializationPlayerInfos Player1Infos
		{
			get
			{
				return _player1Infos;
			}
			set
			{
				_player1Infos = value;
			}
		}

		public InitializationPlayerInfos Player2Infos
		{
			get
			{
				return _player2Infos;
			}
			set
			{
				_player2Infos = value;
			}
		}
	}
}
