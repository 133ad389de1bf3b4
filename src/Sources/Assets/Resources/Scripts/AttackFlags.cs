/*
 * Bit flags describing an attack that can be combined; for example, HandToHand | Backstab is 0x3.
 */
using System;

namespace Assets.Scripts
{
	[Flags]
	public enum AttackFlags
	{
		None = 0,
		HandToHand = 0x1,
		Backstab = 0x2,
		Cornered = 0x4,
		Ranged = 0x8,
		Centered = 0x10,
		Front = 0x20,
		Back = 0x40
	}
}
