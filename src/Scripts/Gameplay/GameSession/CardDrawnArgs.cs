namespace Assets.Scripts
{
    public class CardDrawnArgs : CardEventArgs
    {
        #region properties

        public CardPileType Source { get; set; }

        #endregion
    }
}
