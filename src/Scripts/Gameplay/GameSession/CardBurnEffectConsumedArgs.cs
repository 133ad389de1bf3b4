namespace Assets.Scripts
{
    public class CardBurnEffectConsumedArgs : SlotCardEventArgs
    { }
}
