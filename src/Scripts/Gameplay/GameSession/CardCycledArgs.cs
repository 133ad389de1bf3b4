namespace Assets.Scripts
{
    public class CardCycledArgs : CardEventArgs
    {
        #region properties

        public CardMoveCause CycleCause { get; set; }

        #endregion
    }
}
