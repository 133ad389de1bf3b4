using Assets.Scripts.GameplayActions;

namespace Assets.Scripts
{
    public class StatModifierCreatedArgs : GameplayEventArgs
    {
        #region properties

        public StatModifier Modifier { get; set; }

        public bool IsCardCostModifier
        {
            get { return Modifier is CardCostStatModifier; }
        }

        #endregion
    }
}
