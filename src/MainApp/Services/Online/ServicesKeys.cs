/*
 * String keys for the locator's named services. They are static but not readonly, so they can be
 * reassigned.
 */
namespace Assets.Scripts.NetworkClasses
{
	public class OnlineServiceKey
	{
		public static string CDN = "CDN";

		public static string BM = "BM";

		public static string VALLARA = "VALLARA";

		public static string DS = "DS";

		public static string SEASON = "SEASON";

		public static string GAMECFG = "GAMECFG";

		public static string PC = "PC";
	}
}
