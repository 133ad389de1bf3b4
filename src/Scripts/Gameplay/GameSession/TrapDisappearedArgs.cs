namespace Assets.Scripts
{
    public class TrapDisappearedArgs : GameplayEventArgs
    {
        #region properties

        public int Position { get; set; }
        public Card ReferenceCard { get; set; }
        public bool HasBeenTriggered { get; set; }

        #endregion
    }
}
