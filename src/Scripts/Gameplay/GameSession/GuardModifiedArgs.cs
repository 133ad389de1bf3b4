namespace Assets.Scripts
{
    public class GuardModifiedArgs : GameplayEventArgs
    {
        #region properties

        public GuardChangeType ChangeType { get; set; }
        public bool BrokenFromBehind { get; set; }

        #endregion
    }
}
