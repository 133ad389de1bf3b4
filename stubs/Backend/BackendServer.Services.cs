// Backend stand-in: the houston store (store/v2, trades and promos with dates), the game config
// (gamecfg/v1/get), the season (seasons/v1/get), the news (news.txt on the public storage and the in-game news
// v1/spaces/news), the Ubisoft-services extras (application configuration, tracking events that are kept,
// profile link, policies/EULA), and the beta manager, which always refuses.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Backend
{
    public partial class BackendServer
    {
        private readonly List<BackendTrackingBatch> _trackingBatches = new List<BackendTrackingBatch>();

        private void InitServices()
        {
            CheckDataHash = true;
            SeasonEnd = DateTime.UtcNow.Date.AddDays(30);
            EventsEnabled = true;
            MatchArena = "Statue";
            BotName = "Bot";
            GameConfig = JObject.Parse("{\"showSpecialOfferPopups\":false,\"allowDynamicAIScaling\":false,\"disableDebugLogs\":false,\"enableInAppPurchases\":true,\"releaseScientist\":true}");
            NewsText = "Welcome to the local server.";
            DateTime now = DateTime.UtcNow;
            string start = now.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            string end = now.AddDays(7).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            Store = JObject.Parse(
                "{\"items\":[" +
                "{\"item_id\":\"2980\",\"type\":\"booster\",\"title\":\"Card pack\",\"description\":\"A pack of cards\",\"params\":[]}," +
                "{\"item_id\":\"2982\",\"type\":\"currency\",\"title\":\"Gold\",\"description\":\"Game currency\",\"params\":[]}]," +
                "\"category\":[{\"category_id\":\"1\",\"category_name\":\"Packs\",\"start_date\":\"" + start + "\",\"end_date\":\"" + end + "\",\"occur_every\":\"\"}]," +
                "\"primaryStore\":[{\"trade_id\":\"7423\",\"icon\":\"gold_s\",\"min_version\":\"\",\"max_version\":\"\",\"start_date\":\"" + start + "\",\"end_date\":\"" + end + "\",\"occur_every\":\"\",\"args\":[]," +
                "\"for\":{\"product_id\":\"starter_pack\",\"title\":\"Starter pack\",\"description\":\"Gold and packs\",\"price\":\"0.99\",\"currency\":\"EUR\",\"formatted_price\":\"0,99 EUR\",\"type\":\"consumable\"}," +
                "\"get\":{\"title\":\"Starter pack\",\"description\":\"Gold and packs\",\"items\":[{\"item_id\":\"2982\",\"amount\":\"500\"},{\"item_id\":\"2980\",\"amount\":\"3\"}]}}]," +
                "\"secondaryStore\":[{\"trade_id\":\"5000\",\"icon\":\"pack\",\"min_version\":\"\",\"max_version\":\"\",\"start_date\":\"" + start + "\",\"end_date\":\"" + end + "\",\"occur_every\":\"\",\"args\":[]," +
                "\"for\":{\"title\":\"Gold\",\"description\":\"\",\"items\":[{\"item_id\":\"2982\",\"amount\":\"100\"}]}," +
                "\"get\":{\"title\":\"Card pack\",\"description\":\"\",\"items\":[{\"item_id\":\"2980\",\"amount\":\"1\"}]}}]," +
                "\"promos\":[{\"title\":\"Launch week\",\"start_date\":\"" + start + "\",\"end_date\":\"" + end + "\",\"occur_every\":\"\",\"rebate\":\"0\",\"bonus\":\"10\",\"trade_ids\":[\"5000\"]}]," +
                "\"views\":[]}");
            InGameNews = JObject.Parse(
                "{\"news\":[{\"title\":\"Welcome\",\"body\":\"The local server is up.\",\"priority\":1,\"displayTime\":\"5\",\"type\":\"info\"," +
                "\"mediaURL\":\"news.png\",\"mediaType\":\"none\",\"placement\":\"home\",\"links\":[],\"obj\":{\"country\":\"\",\"isPaid\":\"no\"}}]}");
        }

        // The store document that store/v2 answers (items, category, primaryStore, secondaryStore, promos, views).
        public JObject Store { get; set; }

        // What gamecfg/v1/get answers (GameConfig's fields).
        public JObject GameConfig { get; set; }

        // news.txt when the public folder has none.
        public string NewsText { get; set; }

        // What v1/spaces/news answers ({"news":[...]}).
        public JObject InGameNews { get; set; }

        // The "Event_REST" switch of the application configuration.
        public bool EventsEnabled { get; set; }

        // The tracking event batches received (v2/profiles/{id}/events), in order.
        public List<BackendTrackingBatch> TrackingBatches
        {
            get
            {
                lock (_trackingBatches)
                {
                    return new List<BackendTrackingBatch>(_trackingBatches);
                }
            }
        }

        // The tracking events received, one JSON text each, in order.
        public List<string> TrackingEvents
        {
            get
            {
                List<string> events = new List<string>();
                lock (_trackingBatches)
                {
                    foreach (BackendTrackingBatch batch in _trackingBatches)
                    {
                        events.AddRange(batch.Events);
                    }
                }
                return events;
            }
        }

        private BackendAnswer StoreAnswer(BackendRequest request)
        {
            JObject store = Store;
            return BackendAnswer.Json(200, store == null ? new JObject() : store);
        }

        private BackendAnswer SeasonGet()
        {
            JObject season = new JObject();
            season["value"] = _currentSeason;
            season["endDate"] = SeasonEnd.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture);
            return Success(season);
        }

        private BackendAnswer InGameNewsAnswer(BackendRequest request)
        {
            JObject news = InGameNews;
            return BackendAnswer.Json(200, news == null ? JObject.Parse("{\"news\":[]}") : news);
        }

        private BackendAnswer BetaManager()
        {
            return BackendAnswer.Raw(404, "application/json", "{\"message\":\"This player is not registered in any beta group.\"}");
        }

        private BackendAnswer UbiConfiguration(string appId)
        {
            JObject featureSwitch = new JObject();
            featureSwitch["name"] = "Event_REST";
            featureSwitch["value"] = EventsEnabled;
            JObject custom = new JObject();
            custom["featuresSwitches"] = new JArray(featureSwitch);
            JObject configuration = new JObject();
            configuration["custom"] = custom;
            JObject answer = new JObject();
            answer["configuration"] = configuration;
            return BackendAnswer.Json(200, answer);
        }

        private BackendAnswer UbiEvents(BackendRequest request, string profileId)
        {
            BackendTrackingBatch batch = new BackendTrackingBatch(profileId, request.Body);
            JArray events = request.Json["events"] as JArray;
            if (events != null)
            {
                foreach (JToken item in events)
                {
                    batch.Events.Add(item.ToString(Formatting.None));
                }
            }
            lock (_trackingBatches)
            {
                _trackingBatches.Add(batch);
            }
            return BackendAnswer.Raw(200, "application/json", "{}");
        }

        private BackendAnswer UbiLinkProfile(BackendRequest request, string userId)
        {
            JObject answer = new JObject();
            answer["profileId"] = StableGuid("facebook:" + userId);
            answer["userId"] = userId;
            answer["platformType"] = request.Header("Vallara-RequestedPlatformType");
            return BackendAnswer.Json(200, answer);
        }

        // v1/policies/{country} (GET: the key to accept) and v1/policies/{country}/acceptance (POST).
        private BackendAnswer Policies(BackendRequest request, string[] parts)
        {
            string country = parts[2];
            if (parts.Length == 3 && request.Method == "GET")
            {
                JObject answer = new JObject();
                answer["country"] = country;
                answer["legalOptinsKey"] = _policiesKey;
                answer["eula"] = BaseUrl + "legal/eula.txt";
                answer["termsOfSale"] = BaseUrl + "legal/terms.txt";
                return BackendAnswer.Json(200, answer);
            }
            if (parts.Length == 4 && parts[3] == "acceptance" && request.Method == "POST")
            {
                if (Str(request.Json, "legalOptinsKey") != _policiesKey)
                {
                    return UbiError(400, 1015, "The legal opt-ins key is not the one to accept.");
                }
                lock (_lock)
                {
                    AcceptPolicies(true);
                }
                return BackendAnswer.Raw(200, "application/json", "{}");
            }
            return null;
        }
    }

    public class BackendTrackingBatch
    {
        public BackendTrackingBatch(string profileId, string body)
        {
            ProfileId = profileId;
            Body = body;
            Events = new List<string>();
        }

        public string ProfileId { get; private set; }

        // The request body as sent ({"info":..,"events":[..]}).
        public string Body { get; private set; }

        public List<string> Events { get; private set; }
    }
}
