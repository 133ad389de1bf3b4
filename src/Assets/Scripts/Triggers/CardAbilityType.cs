/*
 * Two card ability kinds; PaidAbility is zero and the default.
 */
namespace Assets.Scripts.Triggers
{
    public enum CardAbilityType
    {
        PaidAbility,
        ReachEmptyFading
    }
}
