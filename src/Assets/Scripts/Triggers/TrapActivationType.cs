/*
 * Trap activation scope: a card's own trap, or any trap the player owns.
 */
namespace Assets.Scripts.Triggers
{
    public enum TrapActivationType
    {
        TrapHeldByCard,
        AnyTrapOwnByPlayer
    }
}
