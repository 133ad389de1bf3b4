/*
 * Gateway that loops each sent command straight back into its own receive path, so it works with
 * no remote side.
 */
namespace Assets.Scripts.NetworkClasses
{
	public class LocalNetworkGateway : NetworkGateway
	{
		public LocalNetworkGateway()
		{
			ShouldLoopBack = true;
		}
		
		public override void Send(GameCommand commandData)
		{
			base.Send(commandData);
			RecieveInfos(commandData);
		}
	}
}
