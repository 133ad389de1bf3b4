namespace Assets.Scripts
{
    public class CardCrushedArgs : SlotCardEventArgs
    { }
}
