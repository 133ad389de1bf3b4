using Assets.Scripts.GameplayActions;

namespace Assets.Scripts
{
    public class CharacterDamagedArgs : GameplayEventArgs
    {
        #region properties

        public int DamageAmount { get; set; }
        public DamageType DamageType { get; set; }
        public VisualDamageType VisualDamageType { get; set; }
        public ActorType DamageSource { get; set; }
        public int DamageCardId { get; set; }

        #endregion
    }
}
