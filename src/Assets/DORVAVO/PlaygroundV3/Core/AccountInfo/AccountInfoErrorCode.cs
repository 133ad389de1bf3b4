/*
 * Numeric account-info result codes grouped in ranges: 1 to 6 for general request errors, 100 for
 * a server error, 1001 to 1018 for field checks, the 1100s for throttling, the 1200s for account
 * state and legal opt-ins, the 1300s for security checks, and 9999 for success.
 */
namespace Playground
{
    public enum AccountInfoErrorCode
    {
        AccountInfoErrorCode_Begin = 0,
        /// <summary>
        /// Shares value 0 with the Begin marker, so turning 0 into a name may give either one.
        /// </summary>
        Unknown = 0,

        // Community accountInfo errors
        MissingParameter = 1,
        InvalidParameter = 2,
        Unauthorized = 3,
        Forbidden = 4,
        ApiDeprecated = 5,
        CannotFulFillRequest = 6,

        InternalServerError = 100,

        EmailRequired = 1001,
        EmailWrongFormat = 1002,
        EmailNotAvailable = 1003,
        PasswordRequired = 1004,
        PasswordWrongFormat = 1005,

        CountryRequired = 1006,
        CountryWrongFormat = 1007,
        DateOfBirthRequired = 1008,
        DateOfBirthInvalid = 1009,

        UsernameWrongFormat = 1010,
        UsernameNotAvailable = 1011,

        UsernameWithinPassword = 1012,
        UseOfRestrictedWord = 1013,

        FirstNameWrongFormat = 1014,
        LastNameWrongFormat = 1015,
        UserUnderAge = 1016,
        LanguageWrongFormat = 1017,
        PasswordTooWeak = 1018,

        UserThrottled = 1100,
        IPThrottled = 1101,

        AccountIsUnconfirmed = 1201,
        AccountIsDeactivated = 1202,
        AccountIsBanned = 1203,

        LatestLegalOptInsMustBeAccepted = 1204,
        AccountIsAlreadyActivated = 1205,
        LegalOptInsKeyRequired = 1206,
        LegalOptInsKeyInvalid = 1207,

        ProfileNotLinked = 1208,

        SecurityCodeNeeded = 1300,
        SecurityChallengeNeeded = 1301,

        Success = 9999,
        /// <summary>
        /// End marker sits above every code, Success at 9999 included, so a check below it covers
        /// all values.
        /// </summary>
        AccountInfoErrorCode_End = 10000,
    }
}
