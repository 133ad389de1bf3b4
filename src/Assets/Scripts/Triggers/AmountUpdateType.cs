/*
 * Whether an amount changes by gain or loss; Gain is the default.
 */
namespace Assets.Scripts.Triggers
{
    public enum AmountUpdateType
    {
        Gain,
        Loss
    }
}
