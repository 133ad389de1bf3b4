/*
 * Player command with no payload that opts out of forwarding.
 */
using System;

namespace Assets.Scripts
{
	[Serializable]
	public class StartServerCommand : PlayerGameCommand
	{
		public override bool IsForwardableCommand
		{
			get
			{
				return false;
			}
		}
	}
}
