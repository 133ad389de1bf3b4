namespace Assets.Scripts
{
    public class GameLostArgs : GameplayEventArgs
    {
        #region properties

        public GameLostCause Cause { get; set; }

        #endregion
    }
}
