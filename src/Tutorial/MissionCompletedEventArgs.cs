/*
 * Mission event data that adds a GameResult to the inherited mission number.
 */
namespace Assets.Scripts
{
    public class MissionCompletedEventArgs : MissionEventArgs
    {
        public GameResult MissionResult { get; set; }
    }
}
