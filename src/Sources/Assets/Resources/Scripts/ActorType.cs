/*
 * Names the game actors, from Unknown (0, the default) through Invalid (5).
 */
namespace Assets.Scripts
{
    public enum ActorType
    {
        Unknown,
        Server,
        Player1,
        Player2,
        AllPlayers,
        Invalid
    }
}
