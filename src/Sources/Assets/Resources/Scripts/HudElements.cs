/*
 * Bit flags picking HUD elements. The fourteen non-None flags use bits 0 to 13, so all of them
 * together give 0x3FFF, and PlayerHealthPoints | OpponentHealthPoints gives 0x88.
 */
using System;

namespace Assets.Scripts
{
	[Flags]
	public enum HudElements
	{
		None = 0x0,
		PlayerStanceSlot = 0x1,
		PlayerItemSlot = 0x2,
		PlayerMove = 0x4,
		PlayerHealthPoints = 0x8,
		PlayerFuryArea = 0x10,
		OpponentStanceSlot = 0x20,
		OpponentItemSlot = 0x40,
		OpponentHealthPoints = 0x80,
		OpponentMove = 0x100,
		OpponentFuryArea = 0x200,
		OptionsButton = 0x400,
		Fight = 0x800,
		PlayerTurn = 0x1000,
		EndTurnButton = 0x2000
	}
}
