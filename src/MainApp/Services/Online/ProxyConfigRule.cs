namespace Assets.Scripts.NetworkClasses
{
	public class ProxyConfigRule
	{
		public string pattern;

		public string action;
	}
}
