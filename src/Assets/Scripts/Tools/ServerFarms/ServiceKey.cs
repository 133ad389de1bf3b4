/*
 * Gives the service key strings used as ServerFarm dictionary keys. Keys in loaded data must match
 * them exactly to merge with or replace defaults.
 */
namespace Assets.Scripts
{
    public class ServiceKey
    {
        public const string FRONT_END = "front-end";

        public const string UBISERVICES = "ubiservices";

        public const string UPLAYCONNECT = "uplayconnect";

        public const string PUBLIC_STORAGE = "public-storage";

        public const string INTERNAL_STORAGE = "internal-storage";

        public const string SERVER_DIRECTORY = "server-directory";

        public const string DYNAMIC_STORE = "dynamic-store";

        public const string HOUSTON_STORE = "houston-store";

        public const string BETAMANAGER = "betamanager";
    }
}
