namespace Assets.Scripts
{
    public class CardCycledFromPileArgs : CardCycledArgs
    {
        #region properties

        public CardPileType Pile { get; set; }

        #endregion
    }
}
