/*
 * Keeps the farm configuration in static state: a built-in default farm, a farm loaded from
 * directory data, and custom per-service overrides. CurrentFarm builds a new merged copy on every
 * read. It clones the loaded farm, or the default one if nothing was loaded, then fills in default
 * services it lacks, then lets custom entries replace whole service lists. Load parses fsData into
 * a farm, stores it, logs the merged result and sets IsReady.
 */
using FullSerializer;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Assets.Scripts
{
    public class ServerDirectory
    {
        private static ServerFarm _defaultFarm;

        public static ServerFarm DefaultFarm
        {
            get
            {
                return _defaultFarm;
            }
            set
            {
                _defaultFarm = value;
            }
        }

        private static ServerFarm _currentFarm;

        public static ServerFarm CurrentFarm
        {
            get
            {
                // The default farm is built on the first CurrentFarm read when none was assigned.
                // It has an empty name, the DEV environment and the EMEA region.
                if (_defaultFarm == null)
                {
                    _defaultFarm = new ServerFarm(string.Empty, "DEV", ServerRegion.EMEA);
                    _defaultFarm.AddServiceInstance(ServiceKey.FRONT_END, "http://203.0.113.24:8080/", 100);
                    _defaultFarm.AddServiceInstance(ServiceKey.UBISERVICES, "https://uat-public-services.example/", 100);
                    _defaultFarm.AddServiceInstance(ServiceKey.UPLAYCONNECT, "https://uat-connect.example/", 100);
                    _defaultFarm.AddServiceInstance(ServiceKey.PUBLIC_STORAGE, "http://static.cdn.example/0052/", 100);
                    // The three server-directory entries share one key and a load of 100 and
                    // differ only in priority (750, 500, 250). AddServiceInstance appends, so the
                    // list keeps this order.
                    _defaultFarm.AddServiceInstance(ServiceKey.SERVER_DIRECTORY, "https://directory-beta.example/", 100, 750);
                    _defaultFarm.AddServiceInstance(ServiceKey.SERVER_DIRECTORY, "https://directory-uat.example/", 100, 500);
                    _defaultFarm.AddServiceInstance(ServiceKey.SERVER_DIRECTORY, "https://directory-cert.example/", 100, 250);
                    _defaultFarm.AddServiceInstance(ServiceKey.BETAMANAGER, "https://uat-beta.example/", 100);
                }
                ServerFarm currentFarm;
                if (_currentFarm != null)
                {
                    currentFarm = _currentFarm.Clone();
                }
                else
                {
                    currentFarm = _defaultFarm.Clone();
                }
                // Order matters here. Defaults only fill keys the clone lacks, and overrides then
                // replace the list for each custom key. Example: a loaded farm with only front-end
                // plus a custom ubiservices entry gives front-end from the loaded farm,
                // ubiservices from the custom farm and every other key from the default.
                currentFarm.SetDefaultValuesFrom(_defaultFarm);
                currentFarm.OverrideServicesFrom(_customFarm);
                return currentFarm;
            }

            private set
            {
                _currentFarm = value;
            }
        }

        public static bool IsCurrentFarmOutOfSync
        {
            get
            {
                // Reading CurrentFarm first builds _defaultFarm if needed. The result is true
                // whenever loaded data or overrides differ from the defaults in name, environment,
                // region, keys or instance order.
                return !CurrentFarm.Equals(DefaultFarm);
            }
        }

        public static bool IsReady { get; private set; }

        /// <summary>
        /// Only the Services of this farm are used. Its name, environment and region stay empty.
        /// </summary>
        private static ServerFarm _customFarm = new ServerFarm(string.Empty, string.Empty, string.Empty);

        public static void AddServiceOverride(string key, string url)
        {
            // The first override for a key wins, and later calls with the same key are ignored.
            if (_customFarm.GetServiceInstances(key) != null) { return; }
            _customFarm.AddServiceInstance(key, url, 100);
        }

        public static void Load(fsData t)
        {
            Dictionary<string, fsData> tMapping = t.AsDictionary;

            fsData environmentToken;
            tMapping.TryGetValue("name", out environmentToken);
            fsData freeBoxUUIDToken;
            tMapping.TryGetValue("environment", out freeBoxUUIDToken);
            fsData regionToken;
            tMapping.TryGetValue("region", out regionToken);
            // All three of name, environment and region must be present. Otherwise nothing is
            // stored and IsReady keeps its previous value.
            if (environmentToken != null && freeBoxUUIDToken != null && regionToken != null)
            {
                ServerFarm serverFarm = new ServerFarm(environmentToken.AsString, freeBoxUUIDToken.AsString, regionToken.AsString);
                Logger.Log("Linked to the server farm '" + serverFarm.Name + "' from region " + serverFarm.Region + " for the environment " + serverFarm.Environment + ".");

                fsData servicesToken;
                tMapping.TryGetValue("services", out servicesToken);
                if (servicesToken != null)
                {
                    List<fsData> servicesDatas = servicesToken.AsList;
                    foreach (fsData serviceData in servicesDatas)
                    {
                        Dictionary<string, fsData> serviceMapping = serviceData.AsDictionary;
                        fsData keyToken;
                        serviceMapping.TryGetValue("key", out keyToken);
                        fsData urlToken;
                        serviceMapping.TryGetValue("url", out urlToken);
                        fsData loadToken;
                        serviceMapping.TryGetValue("load", out loadToken);
                        fsData priorityToken;
                        serviceMapping.TryGetValue("priority", out priorityToken);

                        int load;
                        // A missing or non-integer load token throws, including the null access
                        // when the key is absent, so load falls back to 100. Priority falls back
                        // to 0 the same way.
                        try
                        {
                            load = (int)loadToken.AsInt64;
                        }
                        catch
                        {
                            load = 100;
                        }

                        int priority;
                        try
                        {
                            priority = (int)priorityToken.AsInt64;
                        }
                        catch
                        {
                            priority = 0;
                        }

                        // Entries without both key and url are skipped silently.
                        if (keyToken != null && urlToken != null)
                        {
                            string key = keyToken.AsString;
                            string url = urlToken.AsString;
                            serverFarm.AddServiceInstance(key, url, load, priority);
                            // Example log line: "  - front-end: <url> [100%, p750]". The priority
                            // part is omitted when priority is 0 or less.
                            Logger.Log("  - " + key + ": " + url + " [" + load + "%" + (priority > 0 ? ", p" + priority : string.Empty) + "]");
                        }
                    }
                }

                _currentFarm = serverFarm;
                Logger.Log(string.Empty);
                // This logs through CurrentFarm, so defaults and overrides appear alongside the
                // loaded services.
                CurrentFarm.LogContent();
                IsReady = true;
            }
        }
    }
}
