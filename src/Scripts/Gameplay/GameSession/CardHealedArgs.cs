namespace Assets.Scripts
{
    public class CardHealedArgs : CardEventArgs
    { }
}
