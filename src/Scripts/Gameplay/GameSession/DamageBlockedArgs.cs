namespace Assets.Scripts
{
    public class DamageBlockedArgs : GameplayEventArgs
    {
        #region properties

        public int InitialDamage { get; set; }
        public int BlockedDamage { get; set; }

        #endregion
    }
}
