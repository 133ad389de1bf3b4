/*
 * Bit flags combining how a character moved with where the move ended; for example, Advance |
 * EndMoveOnBoardLimit is 0x24.
 */
using System;

namespace Assets.Scripts
{
	[Flags]
	public enum CharacterMovement
	{
		None = 0x0,
		Move = 0x1,
		Teleport = 0x2,
		Advance = 0x4,
		Retreat = 0x8,
		MoveOver = 0x10,
		EndMoveOnBoardLimit = 0x20,
		EndMoveNextToOtherPlayer = 0x40,
		EndMoveInFrontOfOtherPlayer = 0x80,
		EndMoveBehindOtherPlayer = 0x100
	}
}
