namespace Assets.Scripts
{
    public class CardRemovedFromBoardArgs : SlotCardEventArgs
    {
        #region properties

        public bool WasFaceDownBeforeLeaving { get; set; }

        #endregion
    }
}
