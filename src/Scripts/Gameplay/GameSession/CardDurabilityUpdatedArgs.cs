namespace Assets.Scripts
{
    public class CardDurabilityUpdatedArgs : SlotCardEventArgs
    { }
}
