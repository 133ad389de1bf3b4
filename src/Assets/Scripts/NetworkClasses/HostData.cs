/*
 * Describes one match, identified by name, with ids for the two players and the referee, per-side
 * versions and a storage key. It can be built for a LAN host from a client count, from known ids,
 * or from a JSON object. ClientCount counts the ids that are not null, so it ranges from 0 to 3.
 */
namespace Assets.Scripts.NetworkClasses
{
    /// <summary>
    /// Represents one registered match
    /// </summary>
    public class HostData
    {
        /// <summary>
        /// Constructor for LAN-based environments
        /// </summary>
        public HostData(string name, string ip = "", int port = -1, int clientCount = 0)
        {
            this.Name = name;
            this.Ip = ip;
            this.Port = port;

            this.PlayerIdA = null;
            this.PlayerIdB = null;
            this.RefereeId = null;

            this.PlayerDeckIdA = null;
            this.PlayerDeckIdB = null;

            // Placeholder ids are filled in the order referee, player A, player B, so ClientCount
            // returns the given count capped at 3. For example, clientCount 2 sets RefereeId and
            // PlayerIdA to "?", giving ClientCount 2. Zero or a negative count leaves all three
            // null.
            if (clientCount > 0)
            {
                this.RefereeId = "?";
            }

            if (clientCount > 1)
            {
                this.PlayerIdA = "?";
            }

            if (clientCount > 2)
            {
                this.PlayerIdB = "?";
            }
        }

        public HostData(string name, string playerIdA = null, string playerIdB = null, string refereeId = null,
            string storageKey = "")
        {
            this.Name = name;
            this.PlayerIdA = playerIdA;
            this.PlayerIdB = playerIdB;
            this.RefereeId = refereeId;

            // Deck ids start as "unknown" here but null in the LAN constructor. Ip and Port keep
            // their defaults of null and 0.
            this.PlayerDeckIdA = "unknown";
            this.PlayerDeckIdB = "unknown";

            this.StorageKey = storageKey;
        }

        public HostData(FullSerializer.fsData source)
        {
            // Expects "playerA", "playerB" and "referee" as nested objects, each with "id" and
            // "version". A missing object or field leaves that id or version null.
            System.Collections.Generic.Dictionary<string, FullSerializer.fsData> jsonData = source.AsDictionary;

            FullSerializer.fsData nameSource;
            jsonData.TryGetValue("name", out nameSource);

            FullSerializer.fsData playerASource;
            jsonData.TryGetValue("playerA", out playerASource);
            FullSerializer.fsData playerBSource;
            jsonData.TryGetValue("playerB", out playerBSource);
            FullSerializer.fsData refereeSource;
            jsonData.TryGetValue("referee", out refereeSource);

            FullSerializer.fsData playerAIdSource = null;
            if (playerASource != null)
            {
                playerASource.AsDictionary.TryGetValue("id", out playerAIdSource);
            }

            FullSerializer.fsData playerBIdSource = null;
            if (playerBSource != null)
            {
                playerBSource.AsDictionary.TryGetValue("id", out playerBIdSource);
            }

            FullSerializer.fsData refereeIdSource = null;
            if (refereeSource != null)
            {
                refereeSource.AsDictionary.TryGetValue("id", out refereeIdSource);
            }


            FullSerializer.fsData playerAVersionSource = null;
            if (playerASource != null)
            {
                playerASource.AsDictionary.TryGetValue("version", out playerAVersionSource);
            }

            FullSerializer.fsData playerBVersionSource = null;
            if (playerBSource != null)
            {
                playerBSource.AsDictionary.TryGetValue("version", out playerBVersionSource);
            }

            FullSerializer.fsData refereeVersionSource = null;
            if (refereeSource != null)
            {
                refereeSource.AsDictionary.TryGetValue("version", out refereeVersionSource);
            }

            FullSerializer.fsData storageKeySource;
            jsonData.TryGetValue("storageKey", out storageKeySource);


            // A missing name or storageKey becomes an empty string rather than null. Deck ids, Ip
            // and Port are not read from the JSON.
            this.Name = nameSource != null ? nameSource.AsString : string.Empty;
            this.PlayerIdA = playerAIdSource != null ? playerAIdSource.AsString : null;
            this.PlayerIdB = playerBIdSource != null ? playerBIdSource.AsString : null;
            this.RefereeId = refereeIdSource != null ? refereeIdSource.AsString : null;

            this.VersionA = playerAVersionSource != null ? playerAVersionSource.AsString : null;
            this.VersionB = playerBVersionSource != null ? playerBVersionSource.AsString : null;
            // VersionN holds the referee's version.
            this.VersionN = refereeVersionSource != null ? refereeVersionSource.AsString : null;

            this.StorageKey = storageKeySource != null ? storageKeySource.AsString : string.Empty;
        }

        public string Name { get; private set; }
        public string Ip { get; private set; }
        public int Port { get; private set; }
        public string PlayerIdA { get; private set; }
        public string PlayerIdB { get; private set; }
        public string RefereeId { get; private set; }
        public string VersionA { get; private set; }
        public string VersionB { get; private set; }
        public string VersionN { get; private set; }
        public string PlayerDeckIdA { get; private set; }
        public string PlayerDeckIdB { get; private set; }
        public string StorageKey { get; private set; }

        public int ClientCount
        {
            get
            {
                var count = 0;
                if (this.PlayerIdA != null) count++;
                if (this.PlayerIdB != null) count++;
                if (this.RefereeId != null) count++;
                return count;
            }
        }

    }
}
