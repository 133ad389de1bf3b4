/*
 * Defines region name constants, and isValid passes a value to ConstantHelper together with this
 * type for checking.
 */
namespace Assets.Scripts
{
    public class ServerRegion
    {
        public const string EMEA = "EMEA";

        public const string NCSA = "NCSA";

        public const string APAC = "APAC";

        public static bool isValid(string value)
        {
            return ConstantHelper.isValid(value, typeof (ServerRegion));
        }
    }
}
