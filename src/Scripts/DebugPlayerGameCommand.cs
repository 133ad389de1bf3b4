/*
 * Player command that keeps PlayerGameCommand's finished-game check but reports itself as not
 * forwardable.
 */
using System;

namespace Assets.Scripts
{
	[Serializable]
	public class DebugPlayerGameCommand : PlayerGameCommand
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
