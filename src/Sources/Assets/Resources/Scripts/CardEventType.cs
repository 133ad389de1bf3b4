/*
 * Kinds of card events, from Cycled (0) to Destroyed (4).
 */
namespace Assets.Scripts
{
    public enum CardEventType
    {
        Cycled,
        Drawn,
        Crushed,
        Discarded,
        Destroyed,
    }
}
