namespace Assets.Scripts
{
    public class MovesUpdatedArgs : GameplayEventArgs
    {
        #region properties

        public int Amount { get; set; }
        public int RemainingMoves { get; set; }
        public GameEventCause MoveCause { get; set; }

        #endregion
    }
}
