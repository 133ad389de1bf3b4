/*
 * Account kinds; kInvalid is 0, so an unset field reads as invalid.
 */
namespace Playground
{
    public enum AccountType
    {
        kInvalid = 0,
        kUplay = 1,
        kFacebook = 2,
        kPSN = 3,
        kVallaraMobile = 4,
        kXBL = 5
    }
}
