namespace Assets.Scripts
{
    public class CardRanOutOfFadingArgs : SlotCardEventArgs
    { }
}
