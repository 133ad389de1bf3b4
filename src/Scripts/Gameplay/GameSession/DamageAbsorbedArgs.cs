namespace Assets.Scripts
{
    public class DamageAbsorbedArgs : GameplayEventArgs
    {
        #region properties

        public int InitialDamage { get; set; }

        #endregion
    }
}
