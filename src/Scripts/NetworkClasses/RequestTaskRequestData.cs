/*
 * Packs an id, a token and a ProfileTask payload into properties set once by the constructor and
 * read-only to other classes.
 */
namespace Assets.Scripts.NetworkClasses
{
    class RequestTaskRequestData
    {
        public RequestTaskRequestData(string id, string token, ProfileTask data)
        {
            this.id = id;
            this.token = token;
            this.data = data;
        }
        public string id { get; private set; }
        public string token { get; private set; }
        public ProfileTask data { get; private set; }
    }
}
