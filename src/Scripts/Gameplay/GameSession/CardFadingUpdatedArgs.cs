namespace Assets.Scripts
{
    public class CardFadingUpdatedArgs : SlotCardEventArgs
    { }
}
