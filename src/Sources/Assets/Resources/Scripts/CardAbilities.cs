/*
 * Bit flags for card abilities; Heavy | Initiative is 0x5, and None (0) sets no ability.
 */
using System;

namespace Assets.Scripts
{
	[Flags]
	public enum CardAbilities
	{
		None = 0,
		Heavy = 0x1,
		DoubleStrike = 0x2,
		Initiative = 0x4
	}
}
