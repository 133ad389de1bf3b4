namespace Assets.Scripts
{
    public class CharacterDiedArgs : GameplayEventArgs
    { }
}
