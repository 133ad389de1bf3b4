
/*
 * Test server session that differs from its base only by setting _ignoreReplayCreation.
 */
#region Using Directives

#endregion

namespace Assets.Scripts
{
    public class TestServerGameSession : ServerGameSession
    {
        #region constructors

        public TestServerGameSession(int sessionId) : base(sessionId)
        {
            _ignoreReplayCreation = true;
        }
        #endregion
    }
}
