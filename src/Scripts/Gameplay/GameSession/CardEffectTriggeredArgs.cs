namespace Assets.Scripts
{
    public class CardEffectTriggeredArgs : SlotCardEventArgs
    { }
}
