/*
 * Copies the fields of an account ticket JSON response into string properties, reading one JSON
 * key of the same name for each property.
 */
using SimpleJSON;

namespace Assets.Scripts
{
    public class TicketAccountResult
    {
        public string platformType { get; set; }

        public string token { get; set; }

        public string ticket { get; set; }

        public string profileId { get; set; }

        public string userId { get; set; }

        public string username { get; set; }

        public string nameOnPlatform { get; set; }

        /// <summary>
        /// The JSON key read into this property in the constructor uses the same spelling, so
        /// changing that key string would lose the value.
        /// </summary>
        public string hasAcceptedLegalOptins { get; set; }

        public string initializeUser { get; set; }

        public string environment { get; set; }

        public string expiration { get; set; }

        public string spaceId { get; set; }

        public string clientIp { get; set; }

        public string serverTime { get; set; }

        public string sessionId { get; set; }

        public string accountIssues { get; set; }

        public string rememberMeTicket { get; set; }

        /// <summary>
        /// Every value is cast to string, so flags and numbers such as hasAcceptedLegalOptins or
        /// expiration are kept as text and must be parsed by callers.
        /// </summary>
        public TicketAccountResult(JSONNode node)
        {
            this.platformType = (string)node["platformType"];
            this.token = (string)node["token"];
            this.ticket = (string)node["ticket"];
            this.profileId = (string)node["profileId"];
            this.userId = (string)node["userId"];
            this.username = (string)node["username"];
            this.nameOnPlatform = (string)node["nameOnPlatform"];
            this.hasAcceptedLegalOptins = (string)node["hasAcceptedLegalOptins"];
            this.initializeUser = (string)node["initializeUser"];
            this.environment = (string)node["environment"];
            this.expiration = (string)node["expiration"];
            this.spaceId = (string)node["spaceId"];
            this.clientIp = (string)node["clientIp"];
            this.serverTime = (string)node["serverTime"];
            this.sessionId = (string)node["sessionId"];
            this.accountIssues = (string)node["accountIssues"];
            this.rememberMeTicket = (string)node["rememberMeTicket"];
        }
    }
}
