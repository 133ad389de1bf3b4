/*
 * Guard changes: Activated, Broken or Lost.
 */
namespace Assets.Scripts
{
	public enum GuardChangeType
	{
		Activated,
		Broken,
		Lost
	}
}
