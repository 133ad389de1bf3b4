/*
 * Carries the menu state before and after a change. Both values are fixed at construction because
 * the setters are private.
 */
using System;

namespace Assets.Scripts.Mono.Menus
{
	public class MenuStateChangedArgs : EventArgs
	{
		#region PROPERTIES
		public EMenuState PreviousState
		{
			get; 
			private set;
		}

		public EMenuState NextState
		{
			get; 
			private set;
		}
		#endregion

		public MenuStateChangedArgs(EMenuState previous, EMenuState next)
		{
			PreviousState = previous;
			NextState = next;
		}
	}
}
