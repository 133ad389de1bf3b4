namespace Assets.Scripts
{
    public class CharacterTeleportedArgs : CharacterMovedArgs
    { }
}
