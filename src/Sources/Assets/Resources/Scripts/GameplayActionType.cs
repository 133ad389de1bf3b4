/*
 * Kinds of gameplay action, from Choose (0) through Status (14), numbered in declaration order.
 */
namespace Assets.Scripts
{
	public enum GameplayActionType
	{
        Choose,
		AbsorbDamage,
		Attack,
        CardStatus,
		Draw,
		Energy,
		Fury,
		Heal,
		InflictDamage,
        ModifyCard,
        ModifyDamage,
        ModifyStats,
		Move,
        MoveCard,
        Status,
	}
}
