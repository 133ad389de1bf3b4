/*
 * Bit flags for card status; Cursed | Frozen is 0x3, and None (0) clears both.
 */
using System;

namespace Assets.Scripts
{
	[Flags]
	public enum CardStatus
	{
		None = 0x0,
		Cursed = 0x1,
		Frozen = 0x2
	}
}
