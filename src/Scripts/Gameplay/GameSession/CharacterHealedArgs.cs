namespace Assets.Scripts
{
    public class CharacterHealedArgs : GameplayEventArgs
    {
        #region properties

        public int Amount { get; set; }
        public int RemainingHitPoints { get; set; }

        #endregion
    }
}
