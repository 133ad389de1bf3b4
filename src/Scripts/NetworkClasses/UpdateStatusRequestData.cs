/*
 * Pairs a token with a UserStatus value, both assigned in the constructor and read-only to other
 * classes.
 */
namespace Assets.Scripts.NetworkClasses
{
    class UpdateStatusRequestData
    {
        public UpdateStatusRequestData(string token, UserStatus status)
        {
            this.token = token;
            this.status = status;
        }
        public string token { get; private set; }
        public UserStatus status { get; private set; }
    }
}
