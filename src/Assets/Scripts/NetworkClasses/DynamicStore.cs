/*
 * Loads the store catalogue from the "houston-store" service and keeps it in six lists: items,
 * categories, primary trades, secondary trades, promos and views. The constructor picks the
 * service instances and the environment, sets the auto-refresh interval and sends a first Refresh.
 * Each Refresh sends a GET whose query string is built by AppendGetParams and serialize. process
 * turns the response text into fsData, and ClientRefreshCompletedHandler rebuilds the lists from
 * it. The lookup methods then search those lists, and the promo methods filter by each promo's UTC
 * start and end dates.
 */
using System.Collections.Generic;
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using FullSerializer;

namespace Assets.Scripts.NetworkClasses
{
    public class DynamicStore : OnlineService
    {
        #region Configuration Params
        private const string HOUSTON_APP_ID = "648";
        public const string HOUSTON_ENV_DEV = "dev";
        public const string HOUSTON_ENV_PROD = "prod";
        /// <summary>
        /// Static, so it is shared by every instance; the most recently constructed store decides
        /// its value.
        /// </summary>
        public static string houstonEnv = HOUSTON_ENV_PROD;
        /// <summary>
        /// Static and read by every Refresh, so a SetLanguage call affects the next request of all
        /// instances.
        /// </summary>
        private static string _language = "EN";
        #endregion

        private Timer _autoRefreshTimer;
        private int _autoRefreshInterval; // in seconds

        private List<DynamicStoreItem> _items;
        private List<DynamicStoreCategory> _categories;
        private List<DynamicStorePrimaryTrade> _primaryTrades;
        private List<DynamicStoreSecondaryTrade> _secondaryTrades;
        private List<DynamicStorePromo> _promos;
        private List<DynamicStoreView> _views;

        /// <summary>
        /// Any language other than the three listed falls back to "EN".
        /// </summary>
        public static void SetLanguage(Language value)
        {
            switch (value)
            {
                case Language.French:
                    _language = "FR";
                    break;
                case Language.Spanish:
                    _language = "ES";
                    break;
                case Language.Brazilian_Portuguese:
                    _language = "PT-BR";
                    break;
                default:
                    _language = "EN";
                    break;
            }
        }

        public DynamicStore(
            int autoRefreshInterval = 900,
            List<ServiceInstance> serviceInstances = null)
            : base(serviceInstances, null)
        {
            if (_serviceInstances == null)
            {
                // Used only when the caller passed no instances.
                _serviceInstances = ServerDirectory.CurrentFarm.GetServiceInstances("houston-store");
            }

            // Reset to prod first; a single instance URL containing "dev-" is enough to switch to
            // dev.
            houstonEnv = HOUSTON_ENV_PROD;
            foreach (ServiceInstance serviceInstance in _serviceInstances) {
                if (serviceInstance.URL.Contains("dev-")) {
                    houstonEnv = HOUSTON_ENV_DEV;
                }
            }

            // Goes through the property setter, so the timer starts here when the interval is
            // above zero.
            AutoRefreshInterval = autoRefreshInterval;

            _items = new List<DynamicStoreItem>();
            _categories = new List<DynamicStoreCategory>();
            _primaryTrades = new List<DynamicStorePrimaryTrade>();
            _secondaryTrades = new List<DynamicStoreSecondaryTrade>();
            _promos = new List<DynamicStorePromo>();
            _views = new List<DynamicStoreView>();

            // The lists are created before this call because a completed refresh clears and
            // refills them.
            this.Refresh();
        }

        #region Properties
        /// <summary>
        /// Every positive assignment replaces the running timer with a new one; zero or a negative
        /// value only stops it.
        /// </summary>
        public int AutoRefreshInterval
        {
            get { return _autoRefreshInterval; }
            set
            {
                _autoRefreshInterval = value;
                if (_autoRefreshInterval > 0)
                {
                    this.startRefreshTimer();
                }
                else
                {
                    this.stopRefreshTimer();
                }
            }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Each of these properties returns the same list instance for the life of the store, so
        /// callers see the in-place clear and refill done by each successful refresh.
        /// </summary>
        public List<DynamicStoreItem> Items
        {
            get { return _items; }
        }

        public List<DynamicStoreCategory> Categories
        {
            get { return _categories; }
        }

        public List<DynamicStorePrimaryTrade> PrimaryTrades
        {
            get { return _primaryTrades; }
        }

        public List<DynamicStoreSecondaryTrade> SecondaryTrades
        {
            get { return _secondaryTrades; }
        }

        public List<DynamicStorePromo> Promos
        {
            get { return _promos; }
        }

        public List<DynamicStoreView> Views
        {
            get { return _views; }
        }
        #endregion
        #region Public Methods

        public void Refresh()
        {
            // Sends the app id, a fixed platform string and the current language; serialize turns
            // them into the query string.
            DynamicStoreRequestData data = new DynamicStoreRequestData(HOUSTON_APP_ID, "Google", _language);
            Request("store/v2/", BestHTTP.HTTPMethods.Get, data, new OnlineCallback(ClientRefreshCompletedHandler), 5000, 3);
        }

        private void ClearDynamicStoreLists()
        {
            _items.Clear();
            _categories.Clear();
            _primaryTrades.Clear();
            _secondaryTrades.Clear();
            _promos.Clear();
            _views.Clear();
        }

        public DynamicStoreSecondaryTrade GetSecondaryTrade(string id)
        {
            // Returns null when no trade has the id; with duplicate ids the first one in server
            // order wins.
            DynamicStoreSecondaryTrade st = _secondaryTrades.FirstOrDefault((o) => o.trade_id == id);

            return st;
        }

        /// <summary>
        /// Returns null when the list is empty or has no match. A single entry is compared
        /// directly, and longer lists take the first entry whose trade_id matches.
        /// </summary>
        public DynamicStorePrimaryTrade GetPrimaryTrade(string id)
        {
            if (_primaryTrades != null)
            {
                if (_primaryTrades.Count > 1)
                {
                    DynamicStorePrimaryTrade pt = _primaryTrades.FirstOrDefault((o) => o.trade_id == id);

                    return pt;
                }
                else if (_primaryTrades.Count == 1)
                {
                    if (_primaryTrades[0].trade_id == id)
                    {
                        return _primaryTrades[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Same shape as GetPrimaryTrade, but it matches on the trade's source product_id.
        /// </summary>
        public DynamicStorePrimaryTrade GetPrimaryTradeByProductId(string productID)
        {
            if (_primaryTrades != null)
            {
                if (_primaryTrades.Count > 1)
                {
                    DynamicStorePrimaryTrade pt = _primaryTrades.FirstOrDefault((o) => o.source.product_id == productID);

                    return pt;
                }
                else if (_primaryTrades.Count == 1)
                {
                    if (_primaryTrades[0].source.product_id == productID)
                    {
                        return _primaryTrades[0];
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Returns the first promo that lists tradeID and is active at this moment. A promo that
        /// lists the trade but is outside its dates is discarded, and the search moves on to later
        /// promos.
        /// </summary>
        public DynamicStorePromo GetPromoForTrade(string tradeID)
        {
            DynamicStorePromo toReturn = null;

            if (_promos != null)
            {
                for (int i = 0; i < _promos.Count; i++)
                {
                    UnityEngine.Debug.Log("ShopGameCurrencyBody \\ _promos[" + i + "].bonus = " + _promos[i].bonus);

                    bool matching = false;
                    if (_promos[i].trade_ids != null)
                    {
                        // The loop keeps running after a hit; one match is enough to set the flag.
                        for (int j = 0; j < _promos[i].trade_ids.Length; j++)
                        {
                            if (_promos[i].trade_ids[j] == tradeID)
                            {
                                matching = true;
                            }
                        }
                    }
                    if (matching)
                    {
                        toReturn = _promos[i];

                        DateTime startDate;
                        // Dates are read as UTC when they carry no zone. If start_date cannot be
                        // parsed it becomes MaxValue, so the promo can never count as started.
                        if (!DateTime.TryParse(toReturn.start_date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out startDate))
                        {
                            startDate = DateTime.MaxValue;
                        }

                        DateTime endDate;
                        if (!DateTime.TryParse(toReturn.end_date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out endDate))
                        {
                            // In the same way, an end_date that cannot be parsed becomes MinValue,
                            // so the promo always counts as ended.
                            endDate = DateTime.MinValue;
                        }

                        // Both bounds are exclusive. A promo starting exactly now, or ending
                        // exactly now, is not active.
                        if (DateTime.UtcNow.Ticks > startDate.Ticks && DateTime.UtcNow.Ticks < endDate.Ticks)
                        {
                            break;
                        }
                        else
                        {
                            toReturn = null;
                        }
                    }
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Always returns a new list, which is empty when no promo is active; the date rules match
        /// GetPromoForTrade.
        /// </summary>
        public List<DynamicStorePromo> GetAllActivePromos()
        {
            List<DynamicStorePromo> toReturn = new List<DynamicStorePromo>();

            if (_promos != null)
            {
                for (int i = 0; i < _promos.Count; i++)
                {
                    DateTime startDate;
                    if (!DateTime.TryParse(_promos[i].start_date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out startDate))
                    {
                        startDate = DateTime.MaxValue;
                    }

                    DateTime endDate;
                    if (!DateTime.TryParse(_promos[i].end_date, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out endDate))
                    {
                        endDate = DateTime.MinValue;
                    }

                    if (DateTime.UtcNow.Ticks > startDate.Ticks && DateTime.UtcNow.Ticks < endDate.Ticks)
                    {
                        toReturn.Add(_promos[i]);
                    }
                }
            }

            return toReturn;
        }

        #endregion

        #region Service Event Handlers
        /// <summary>
        /// The lists are cleared only after a successful request, so a failed refresh keeps the
        /// previous catalogue.
        /// </summary>
        private void ClientRefreshCompletedHandler(OnlineRequest request, object data)
        {
            if (request.Success)
            {
                ClearDynamicStoreLists();

                // The cast relies on process passing a parsed fsData as the result of a successful
                // request.
                ParseDynamicStoreData((fsData)data);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// A key that is missing or null in the response leaves that list empty. Each element is
        /// handed to its type's constructor in server order.
        /// </summary>
        private void ParseDynamicStoreData(fsData data)
        {
            Dictionary<string, fsData> jsonData = data.AsDictionary;

            fsData itemListSource;
            jsonData.TryGetValue("items", out itemListSource);
            List<fsData> itemList = itemListSource != null ? itemListSource.AsList : null;

            fsData categoryListSource;
            jsonData.TryGetValue("category", out categoryListSource);
            List<fsData> categoryList = categoryListSource != null ? categoryListSource.AsList : null;

            fsData primaryTradeListSource;
            jsonData.TryGetValue("primaryStore", out primaryTradeListSource);
            List<fsData> primaryTradeList = primaryTradeListSource != null ? primaryTradeListSource.AsList : null;

            fsData secondaryTradeListSource;
            jsonData.TryGetValue("secondaryStore", out secondaryTradeListSource);
            List<fsData> secondaryTradeList = secondaryTradeListSource != null ? secondaryTradeListSource.AsList : null;

            fsData promoListSource;
            jsonData.TryGetValue("promos", out promoListSource);
            List<fsData> promoList = promoListSource != null ? promoListSource.AsList : null;

            fsData viewsListSource;
            jsonData.TryGetValue("views", out viewsListSource);
            List<fsData> viewsList = viewsListSource != null ? viewsListSource.AsList : null;
            if (itemList != null)
            {
                foreach (fsData e in itemList) _items.Add(new DynamicStoreItem(e));
            }

            if (categoryList != null)
            {
                foreach (fsData e in categoryList) _categories.Add(new DynamicStoreCategory(e));
            }

            if (primaryTradeList != null)
            {
                foreach (fsData e in primaryTradeList) _primaryTrades.Add(new DynamicStorePrimaryTrade(e));
            }

            if (secondaryTradeList != null)
            {
                foreach (fsData e in secondaryTradeList) _secondaryTrades.Add(new DynamicStoreSecondaryTrade(e));
            }

            if (promoList != null)
            {
                foreach (fsData e in promoList) _promos.Add(new DynamicStorePromo(e));
            }

            if (viewsList != null)
            {
                foreach (fsData e in viewsList) _views.Add(new DynamicStoreView(e));
            }
        }

        private void startRefreshTimer()
        {
            // Stopping first ensures that only one timer is subscribed to refreshTickHandler at a
            // time.
            this.stopRefreshTimer();

            // The interval is stored in seconds and converted here to milliseconds; the default of
            // 900 gives 900000.
            this._autoRefreshTimer = TimerFactory.Spawn(_autoRefreshInterval * 1000);
            this._autoRefreshTimer.Elapsed += new ElapsedEventHandler(this.refreshTickHandler);
            this._autoRefreshTimer.Start();
        }

        private void stopRefreshTimer()
        {
            if (this._autoRefreshTimer != null)
            {
                // Unsubscribes before releasing the timer so that the old timer can no longer
                // trigger Refresh.
                this._autoRefreshTimer.Elapsed -= new ElapsedEventHandler(this.refreshTickHandler);
                TimerFactory.Release(ref _autoRefreshTimer);
            }
        }

        private void invoke(object target, EventHandler<NodeProfileEventArgs> handler, NodeProfileEventArgs args)
        {
            if (handler != null) handler(target, args);
        }
        #endregion
        #region Overrides
        /// <summary>
        /// Returns an empty string when the request has no data. Otherwise it returns the query
        /// string from serialize.
        /// </summary>
        protected override string AppendGetParams(OnlineRequest cr)
        {
            if (cr.Data != OnlineService.NO_DATA && cr.Data != null)
            {
                object oSerializedData = this.serialize(cr.Data);
                return oSerializedData.ToString();
            }
            return string.Empty;
        }

        /// <summary>
        /// Builds "?name=value&amp;name=value" from the public fields, in the order reflection
        /// returns them. For example, fields a=1 and b=x give "?a=1&amp;b=x". The two known request
        /// types are chosen by runtime type check so that their own fields are read even when T is
        /// a less specific type.
        /// </summary>
        protected override object serialize<T>(T data)
        {
            string toReturn = null;

            Type t;
            if (data is DynamicStoreRequestData)
            {
                t = typeof(DynamicStoreRequestData);
            }
            else if (data is CheckPurchaseRequestData)
            {
                t = typeof(CheckPurchaseRequestData);
            }
            else
            {
                t = typeof(T);
            }

            FieldInfo[] finfos = t.GetFields();

            foreach (FieldInfo finfo in finfos)
            {
                if (toReturn == null)
                {
                    toReturn = "?";
                }
                else
                {
                    toReturn += "&";
                }

                toReturn += finfo.Name + "=" + finfo.GetValue(data);
            }

            return toReturn;
        }

        protected override void OnUnhandledException(Exception exception)
        {
            // Null content makes process complete the current request as a failure.
            this.process(null, _currentRequest);
        }

        protected override void process(object content, OnlineRequest request)
        {
            // Content that is null, empty or not a string counts as failure.
            string response = content as string;
            if (string.IsNullOrEmpty(response))
            {
                this.CompleteCurrentRequest(false, null);
                return;
            }

            // Unescapes "\/" sequences to plain "/" before parsing.
            response = response.Replace("\\/", "/");

            try
            {
                fsData contentData = fsJsonParser.Parse(response);
                this.CompleteCurrentRequest(true, contentData);
                return;
            }
            catch (Exception)
            {
                // Any parse error is reported as an unsuccessful request, so the lists stay as
                // they were.
                this.CompleteCurrentRequest(false, null);
            }
        }

        #endregion
        #region Events

        protected void refreshTickHandler(object source, ElapsedEventArgs e)
        {
            this.Refresh();
        }
        #endregion
    }

}
