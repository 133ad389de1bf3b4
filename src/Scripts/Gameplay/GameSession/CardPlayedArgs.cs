namespace Assets.Scripts
{
    public class CardPlayedArgs : SlotCardEventArgs
    {
        #region properties

        public Card CrushedCard { get; set; }

        #endregion
    }
}
