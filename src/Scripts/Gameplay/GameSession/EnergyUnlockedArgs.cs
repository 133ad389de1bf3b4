namespace Assets.Scripts
{
    public class EnergyUnlockedArgs : GameplayEventArgs
    {
        #region properties

        public int Amount { get; set; }

        #endregion
    }
}
