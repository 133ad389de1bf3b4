/*
 * Right-hand body with no behaviour of its own beyond RightBody.
 */
namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class WipBody : RightBody
	{
	}
}
