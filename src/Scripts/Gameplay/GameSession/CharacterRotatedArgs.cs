namespace Assets.Scripts
{
    public class CharacterRotatedArgs : GameplayEventArgs
    { }
}
