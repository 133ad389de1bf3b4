namespace Assets.Scripts
{
    public class ArmorUpdatedArgs : GameplayEventArgs
    {
        #region properties

        public int Amount { get; set; }
        public int RemainingArmor { get; set; }

        #endregion
    }
}
