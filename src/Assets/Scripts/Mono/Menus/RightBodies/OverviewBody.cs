namespace Assets.Scripts.Mono.Menus.RightBodies
{
	public class OverviewBody : RightBody
	{
	}
}
