using System;

namespace Assets.Scripts
{
    public class GameplayEventArgs : EventArgs
    {
        #region properties

        public ActorType EventActor { get; set; }
        public GameSession GameSession { get; set; }

        #endregion
    }
}
