namespace Assets.Scripts
{
    public class CardModifiedArgs : CardEventArgs
    { }
}
