/*
 * Both counts start at -1, so an unfilled value differs from a real zero.
 */
namespace Assets.Scripts.NetworkClasses
{
    public class UserCountResponseData : NodeProfileEventArgs
    {
        public int playerCount = -1;
        public int matchmakingQueueLength = -1;

        public UserCountResponseData() : base(0, null, null)
        {
        }
    }
}
