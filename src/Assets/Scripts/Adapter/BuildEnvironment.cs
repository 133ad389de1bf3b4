/*
 * Defines named build-environment and special-version string constants, and a serializable
 * version/region pair. The BuildEnvironment checks pass this class's Type to ConstantHelper, which
 * works on its constants.
 */
using System;
// ReSharper disable InconsistentNaming

namespace Assets.Scripts
{
    /// <summary>
    /// Marked serializable with public fields so that field-based serializers can read and write
    /// version and region by name.
    /// </summary>
    [Serializable]
    internal class MetadataRequestData
    {
        public string version;
        public string region;

        public MetadataRequestData(string version, string region)
        {
            this.version = version;
            this.region = region;
        }
    }

    public class BuildEnvironment
    {
        public const string LT = "LT";
        public const string DEV = "DEV";
        public const string DEV2 = "DEV2";
        public const string UAT = "UAT";
        public const string QA = "QA";
        public const string CERT = "CERT";
        public const string BETA = "BETA";
        public const string PROD = "PROD";

        public static bool isValid(string value)
        {
            // Delegates entirely to ConstantHelper, passing this class's Type so the check runs
            // against the constants declared above.
            return ConstantHelper.isValid(value, typeof(BuildEnvironment));
        }

        public static string bestMatch(string valueA, string valueB)
        {
            // Delegates the choice between the two values to ConstantHelper.getBestInOrder, with
            // this class's Type supplying the candidate constants.
            return ConstantHelper.getBestInOrder(valueA, valueB, typeof(BuildEnvironment));
        }
    }

    public class SpecialVersion
    {
        public const string LOAD_TESTS = "RCG_LT";
    }
}
