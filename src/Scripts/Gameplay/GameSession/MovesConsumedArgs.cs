namespace Assets.Scripts
{
    public class MovesConsumedArgs : GameplayEventArgs
    {
        #region properties

        public int Amount { get; set; }

        #endregion
    }
}
