namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class CreditBody : RightBody
	{
	}
}
