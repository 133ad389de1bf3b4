namespace Assets.Scripts
{
    public class CardStatusChangedArgs : CardEventArgs
    {
        #region properties

        public CardStatus Status { get; set; }

        #endregion
    }
}
