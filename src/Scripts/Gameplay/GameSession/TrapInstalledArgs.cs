namespace Assets.Scripts
{
    public class TrapInstalledArgs : GameplayEventArgs
    {
        #region properties

        public int Position { get; set; }

        #endregion
    }
}
