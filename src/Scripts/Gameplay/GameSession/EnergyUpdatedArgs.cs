namespace Assets.Scripts
{
    public class EnergyUpdatedArgs : GameplayEventArgs
    {
        #region properties

        public int PreviousAmount { get; set; }
        public int CurrentAmount { get; set; }

        #endregion
    }
}
