/*
 * Base for player commands: Validate accepts them until the session reports that the game is
 * finished.
 */
using System;

namespace Assets.Scripts
{
	[Serializable]
	public class PlayerGameCommand : GameCommand
	{
		public override CommandValidity Validate(GameSession gameSession)
		{
			if (gameSession.IsGameFinished())
			{
				return CommandValidity.GameIsAlreadyFinished;
			}

			return CommandValidity.Valid;
		}
	}
}
