/*
 * Event payload naming the player whose connection state changed.
 */
using System;
namespace Assets.Scripts.NetworkClasses
{
	public class PlayerNetworkActivityChangedArgs : EventArgs
	{
		public ActorType Player { get; set; }
	}
}
