namespace Assets.Scripts.Mono.Menus.RightBodies
{
	/// <summary>
	/// Shows the class chosen for the opponent of a practice game, with its fight button
	/// </summary>
	public class OpponentInfoBody : ChooseClassBody
	{
		public override bool IsChoosingForLocal
		{
			get { return false; }
		}
	}
}
