namespace Assets.Scripts
{
    public class CharacterMovedArgs : GameplayEventArgs
    {
        #region properties

        public int InitialPosition { get; set; }
        public int Destination { get; set; }
        public CharacterMovement PerformedMovement { get; set; }

        #endregion
    }
}
