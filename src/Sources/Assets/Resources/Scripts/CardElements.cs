/*
 * Bit flags that select card stats; ManaCost | Strength is 0x5.
 */
using System;

namespace Assets.Scripts
{
	[Flags]
	public enum CardElements
	{
		None = 0x0,
		ManaCost = 0x1,
		Speed = 0x2,
		Strength = 0x4
	}
}
