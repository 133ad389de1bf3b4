/*
 * Metadata request status, with UNDEFINED as 0 and the default.
 */
namespace Assets.Scripts
{
    public enum MetadataRequestStatus
	{
		UNDEFINED,
		SUCCESS,
		NO_DATA,
		BAD_DATA,
		INVALID_REGION,
		UNKNOWN_VERSION,
		UNSUITABLE_BUILD_ENV,
		FARM_NOT_FOUND,
		CONNECTION_ERROR
	}
}
