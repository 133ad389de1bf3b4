/*
 * Bit flags choosing help topics; Crush | FuryEffect is 0x9, and None (0) selects none.
 */
using System;

namespace Assets.Scripts
{
	[Flags]
	public enum ContextualHelp
	{
		None = 0x0,
		Crush = 0x1,
		Ruse = 0x2,
		AdditionalCardInfo = 0x4,
		FuryEffect = 0x8
	}
}
