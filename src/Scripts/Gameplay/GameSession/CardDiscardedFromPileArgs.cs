namespace Assets.Scripts
{
    public class CardDiscardedFromPileArgs : CardDiscardedArgs
    {
        #region properties

        public CardPileType Pile { get; set; }

        #endregion
    }
}
