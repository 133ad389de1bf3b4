/*
 * User presence states; Online is zero and so the default.
 */
namespace Assets.Scripts.NetworkClasses
{
    public enum UserStatus
    {
        Online,
        Offline,
        InGame,
        InMatchmaking,
    }
}
