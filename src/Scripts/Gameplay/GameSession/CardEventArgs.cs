namespace Assets.Scripts
{
    public class CardEventArgs : GameplayEventArgs
    {
        #region properties

        public Card Card { get; set; }

        #endregion
    }
}
