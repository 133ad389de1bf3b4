namespace Assets.Scripts
{
    public class CardDestroyedArgs : CardEventArgs
    {
        #region properties

        public CardMoveCause DestructionCause { get; set; }

        #endregion
    }
}
