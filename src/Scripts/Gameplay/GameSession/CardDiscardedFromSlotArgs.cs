namespace Assets.Scripts
{
    public class CardDiscardedFromSlotArgs : CardDiscardedArgs
    {
        #region properties

        public Slot Slot { get; set; }

        #endregion
    }
}
