/*
 * What caused a game event, from MoveCommand (0) to EndOfTurn (3).
 */
namespace Assets.Scripts
{
    public enum GameEventCause
    {
        MoveCommand,
        CardOrFuryEffect,
        BeginningOfTurn,
        EndOfTurn,
    }
}
