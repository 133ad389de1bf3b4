/*
 * Where a friend comes from, with Unknown as 0 and the default.
 */
namespace Assets.Scripts.NetworkClasses {
	public enum FriendSource {
		Unknown,
		InGame,
		Facebook,
    }
}
