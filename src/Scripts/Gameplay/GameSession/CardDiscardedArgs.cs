namespace Assets.Scripts
{
    public class CardDiscardedArgs : CardEventArgs
    { }
}
