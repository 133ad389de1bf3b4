/*
 * An empty type with only a parameterless constructor and no data.
 */
namespace Assets.Scripts.NetworkClasses
{
	public class NoRequestData
	{
		public NoRequestData()
		{
		}
	}
}
