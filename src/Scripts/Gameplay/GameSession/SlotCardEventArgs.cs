namespace Assets.Scripts
{
    public class SlotCardEventArgs : CardEventArgs
    {
        #region properties

        public Slot Slot { get; set; }

        #endregion
    }
}
