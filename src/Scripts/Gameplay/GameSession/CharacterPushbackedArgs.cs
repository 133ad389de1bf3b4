namespace Assets.Scripts
{
    public class CharacterPushbackedArgs : CharacterMovedArgs
    { }
}
