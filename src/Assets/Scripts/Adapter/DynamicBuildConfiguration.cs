/*
 * Groups three network engine names as static string fields.
 */
namespace Assets.Scripts
{
    public class BuildNetworkEngine
    {
        public static string LEGACY = "Legacy";
        public static string NODE = "Node";
        public static string PHOTON = "Photon";
    }
}
