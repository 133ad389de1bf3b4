using Assets.Scripts.GameplayActions;

namespace Assets.Scripts
{
    public class HitReceivedArgs : GameplayEventArgs
    {
        #region properties

        public int InitialDamage { get; set; }
        public VisualDamageType VisualDamageType { get; set; }

        #endregion
    }
}
