using Assets.Scripts.GameplayActions;

namespace Assets.Scripts
{
    public class StatusChangedArgs : GameplayEventArgs
    {
        #region properties

        public CharacterStatus PreviousStatus { get; set; }
        public CharacterStatus NewStatus { get; set; }

        #endregion
    }
}
