namespace Assets.Scripts
{
    public class DrawPileEmptiedArgs : GameplayEventArgs
    { }
}
