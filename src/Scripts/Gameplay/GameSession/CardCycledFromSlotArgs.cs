namespace Assets.Scripts
{
    public class CardCycledFromSlotArgs : CardCycledArgs
    {
        #region properties

        public Slot Slot { get; set; }

        #endregion
    }
}
