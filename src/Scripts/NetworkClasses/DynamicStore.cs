/*
 * Data models for a store catalogue: request payloads, string constants for item types and ids,
 * and items, categories, packs, trades, promos and views built from FullSerializer fsData. Most of
 * these models fill themselves by calling fsSerializer.TryDeserialize with a ref to the instance
 * being constructed. Items and trades then read their nested "params", "for" and "get" entries by
 * hand into typed sub-objects. The typed Equals overloads compare selected fields only and do not
 * override object.Equals.
 */
using System;
using System.Collections.Generic;
using FullSerializer;
using UnityEngine;

namespace Assets.Scripts.NetworkClasses
{
    internal class CheckPurchaseRequestData
    {
        /// <summary>
        /// Request payload that carries a single transaction identifier.
        /// </summary>
        public string transaction;

        public CheckPurchaseRequestData(string transaction)
        {
            this.transaction = transaction;
        }
    }

    internal class DynamicStoreRequestData
    {
        public string product;
        public string portal;
        public string language;

        public DynamicStoreRequestData(string product, string portal, string language)
        {
            this.product = product;
            this.portal = portal;
            this.language = language;
        }
    }

    public class DynamicStoreItemType
    {
        public const string CONSUMABLE = "consumable";
        public const string DURABLE = "durable";
    }

    public class DynamicStoreSpecialTradeId
    {
        public const string STARTER_PACK_IOS = "7421";
        public const string STARTER_PACK_ANDROID = "7423";
    }

    public class DynamicStoreItemId
    {
        public const string BOOSTER = "2980";
        public const string CURRENCY = "2982";
        public const string LEGENDARY_CARD_CREATOR = "4415";
    }

    public class DynamicStoreItem
    {
        public string item_id;
        public string type;
        public string min_version;
        public string max_version;
        public string title;
        public string description;
        public Dictionary<string, string> parameters;

        public DynamicStoreItem(fsData data)
        {
            // Deserialising through a ref to this fills this instance's fields in place. The
            // params list is then parsed by hand into a dictionary.
            DynamicStoreItem self = this;
            fsSerializer s = new fsSerializer();
            s.TryDeserialize(data, ref self);
            Dictionary<string, fsData> vars = data.AsDictionary;

            // parameters stays null when "params" is absent; an empty list yields an empty
            // dictionary.
            fsData p; vars.TryGetValue("params", out p);
            List<fsData> paramData = p != null ? p.AsList : null;

            if (paramData != null)
            {
                parameters = new Dictionary<string, string>();

                foreach (fsData pd in paramData)
                {
                    parseParameter(pd);
                }
            }
        }

        /// <summary>
        /// Adds one key/value pair and skips the pair if either part is missing or empty.
        /// Dictionary.Add throws on a repeated key, so duplicate keys in params make the
        /// constructor throw.
        /// </summary>
        void parseParameter(fsData data)
        {
            Dictionary<string, fsData> parameter = data.AsDictionary;

            fsData k; parameter.TryGetValue("key", out k);
            string key = k != null ? k.AsString : null;

            fsData v; parameter.TryGetValue("value", out v);
            string value = v != null ? v.AsString : null;

            if (!String.IsNullOrEmpty(key) && !String.IsNullOrEmpty(value))
            {
                parameters.Add(key, value);
            }
        }
    }

    public class DynamicStoreCategory
    {
        public string category_id;
        public string category_name;
        public string start_date;
        public string end_date;
        public string occur_every;

        public DynamicStoreCategory(fsData data)
        {
            DynamicStoreCategory self = this;
            fsSerializer s = new fsSerializer();
            s.TryDeserialize(data, ref self);
        }
    }

    public class DynamicStorePrimaryPack
    {
        public string product_id;
        public string title;
        public string description;
        public string price;
        public string currency;
        public string formatted_price;
        public string type;

        public DynamicStorePrimaryPack(fsData data)
        {
            DynamicStorePrimaryPack self = this;
            fsSerializer s = new fsSerializer();
            s.TryDeserialize(data, ref self);
        }

        /// <summary>
        /// Two packs match when their product_id and price strings are equal; title, currency and
        /// the other fields are ignored. Both fields must be non-null on this instance.
        /// </summary>
        public bool Equals(DynamicStorePrimaryPack o)
        {
            return product_id.Equals(o.product_id) && price.Equals(o.price);
        }
    }

    public class DynamicStoreSecondaryPackItem
    {
        public string item_id;
        public string amount;

        public DynamicStoreSecondaryPackItem()
        {
        }
        
        /// <summary>
        /// Compares item_id and amount as strings, so "10" and "010" count as different.
        /// </summary>
        public bool Equals(DynamicStoreSecondaryPackItem o)
        {
            return item_id.Equals(o.item_id) && amount.Equals(o.amount);
        }
    }

    public class DynamicStoreSecondaryPack
    {
        public string title;
        public string description;
        public DynamicStoreSecondaryPackItem[] items;

        
        public DynamicStoreSecondaryPack(fsData data)
        {
            DynamicStoreSecondaryPack self = this;
            fsSerializer s = new fsSerializer();            
            s.TryDeserialize(data, ref self);
        }

        /// <summary>
        /// Compares items element by element in order, requiring equal lengths; title and
        /// description are ignored. Example: items [A,B] and [B,A] are not equal.
        /// </summary>
        public bool Equals(DynamicStoreSecondaryPack o)
        {
            if (items.Length != o.items.Length)
                return false;

            for (int i = 0; i < items.Length; ++i)
            {
                if (!items[i].Equals(o.items[i]))
                    return false;
            }

            return true;
        }
    }

    /// <summary>
    /// Trade fields shared by the subclasses, marked for both FullSerializer and Unity
    /// serialisation. There is no fsData constructor here; each subclass deserialises into itself.
    /// </summary>
    [Serializable]
    public class DynamicStoreTrade
    {
        [fsProperty]
        [SerializeField]
        public string trade_id;
        [fsProperty]
        [SerializeField]
        public string icon;

        [fsProperty]
        [SerializeField]
        public string min_version;

        [fsProperty]
        [SerializeField]
        public string max_version;

        [fsProperty]
        [SerializeField]
        public string start_date;

        [fsProperty]
        [SerializeField]
        public string end_date;

        [fsProperty]
        [SerializeField]
        public string occur_every;

        [fsProperty]
        [SerializeField]
        public List<string> args;

        /// <summary>
        /// Base trade equality compares trade_id alone.
        /// </summary>
        public bool Equals(DynamicStoreTrade o)
        {
            return trade_id.Equals(o.trade_id);
        }
    }

    [Serializable]
    public class DynamicStorePrimaryTrade : DynamicStoreTrade
    {
        public DynamicStorePrimaryPack source;
        public DynamicStoreSecondaryPack result;

        /// <summary>
        /// The "for" entry is parsed as the source pack and the "get" entry as the result pack;
        /// each stays null when its key is absent.
        /// </summary>
        public DynamicStorePrimaryTrade(fsData data)
        {            
            DynamicStorePrimaryTrade self = this;
            fsSerializer s = new fsSerializer();
            s.TryDeserialize(data, ref self);
            Dictionary<string, fsData> vars = data.AsDictionary;

            fsData f; vars.TryGetValue("for", out f);
            fsData g; vars.TryGetValue("get", out g);

            if (f != null)
            {
                source = new DynamicStorePrimaryPack(f);
            }

            if (g != null)
            {
                result = new DynamicStoreSecondaryPack(g);
            }
        }

        /// <summary>
        /// Requires equal trade ids, source packs and result packs; source and result must be
        /// non-null on this instance.
        /// </summary>
        public bool Equals(DynamicStorePrimaryTrade o)
        {
            return base.Equals(o) && source.Equals(o.source) && result.Equals(o.result);
        }
    }

    [Serializable]
    public class DynamicStoreSecondaryTrade : DynamicStoreTrade
    {
        public DynamicStoreSecondaryPack source;
        public DynamicStoreSecondaryPack result;

        /// <summary>
        /// Same as the primary trade, except that both source and result are secondary packs.
        /// </summary>
        public DynamicStoreSecondaryTrade(fsData data)
        {            
            DynamicStoreSecondaryTrade self = this;
            fsSerializer s = new fsSerializer();
            s.TryDeserialize(data, ref self);
            Dictionary<string, fsData> vars = data.AsDictionary;

            fsData f; vars.TryGetValue("for", out f);
            fsData g; vars.TryGetValue("get", out g);

            if (f != null)
            {
                source = new DynamicStoreSecondaryPack(f);
            }

            if (g != null)
            {
                result = new DynamicStoreSecondaryPack(g);
            }
        }

        public bool Equals(DynamicStoreSecondaryTrade o)
        {
            return base.Equals(o) && source.Equals(o.source) && result.Equals(o.result);
        }
    }

    public class DynamicStorePromo
    {
        public string title;
        public string start_date;
        public string end_date;
        public string occur_every;
        public string rebate;
        public string bonus;
        public string[] trade_ids;

        public DynamicStorePromo(fsData data)
        {
            DynamicStorePromo self = this;
            fsSerializer s = new fsSerializer();
            s.TryDeserialize(data, ref self);
        }

        /// <summary>
        /// Joins the start date, end date and trade ids, in array order, with underscores, then
        /// prefixes the digest of that string with "promo_". Example: start "a", end "b" and ids
        /// ["1","2"] give the digest input "a_b_1_2". trade_ids must be non-null.
        /// </summary>
        public string GetKey()
        {
            string key = start_date + "_" + end_date;
            foreach (string id in trade_ids)
            {
                key += "_" + id;
            }
            return "promo_" + Security.digestString(key);
        }
    }

    public class DynamicStoreView
    {
        public string name;
        public string formula;

        public DynamicStoreView(fsData data)
        {
            DynamicStoreView self = this;
            fsSerializer s = new fsSerializer();
            s.TryDeserialize(data, ref self);
        }
    }

    /// <summary>
    /// Outcome of a purchase; the constructor leaves contentId null until it is assigned.
    /// </summary>
    public class PurchaseResult
    {
        public bool success;
        public string contentId;

        public PurchaseResult(bool success)
        {
            this.success = success;
        }
    };
}
