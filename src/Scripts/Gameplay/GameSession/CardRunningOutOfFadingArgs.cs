namespace Assets.Scripts
{
    public class CardRunningOutOfFadingArgs : SlotCardEventArgs
    { }
}
