/*
 * Base for server-sent commands. Validate returns ServerShouldNotReceiveServerCommands, and none
 * of the subclasses in this set override it.
 */
using System;

namespace Assets.Scripts
{
	[Serializable]
	public class ServerGameCommand : GameCommand
	{
		public override CommandValidity Validate(GameSession gameSession)
		{
			return CommandValidity.ServerShouldNotReceiveServerCommands;
		}
	}
}
