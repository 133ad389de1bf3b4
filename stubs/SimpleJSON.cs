// Stands in for SimpleJSON, the small JSON tree reader that the in-game news and the MSDK ticket result use:
// JSONNode (JSONNode.Parse, indexers by key and by index, Value, IsNull, Count, Add, ToString, the conversion
// to string) with JSONClass, JSONArray and JSONData. Parsing is done for real (Newtonsoft.Json).
// Reading a key or index that is not there gives an empty node (Value "", converts to a null string).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Newtonsoft.Json;

namespace SimpleJSON
{
    public class JSONNode
    {
        public virtual JSONNode this[string key]
        {
            get { return new JSONLazy(); }
            set { }
        }

        public virtual JSONNode this[int index]
        {
            get { return new JSONLazy(); }
            set { }
        }

        public virtual string Value
        {
            get { return string.Empty; }
            set { }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual bool IsNull
        {
            get { return false; }
        }

        public virtual void Add(string key, JSONNode item)
        {
        }

        public void Add(JSONNode item)
        {
            Add(null, item);
        }

        public override string ToString()
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                Write(writer);
            }
            return text.ToString();
        }

        internal virtual void Write(JsonTextWriter writer)
        {
            writer.WriteNull();
        }

        public static implicit operator string(JSONNode d)
        {
            if (d == null || d is JSONLazy || d.IsNull)
            {
                return null;
            }
            return d.Value;
        }

        public static JSONNode Parse(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            using (JsonTextReader reader = new JsonTextReader(new StringReader(json)))
            {
                reader.DateParseHandling = DateParseHandling.None;
                reader.FloatParseHandling = FloatParseHandling.Double;
                if (!reader.Read())
                {
                    return null;
                }
                return ReadValue(reader);
            }
        }

        private static JSONNode ReadValue(JsonTextReader reader)
        {
            while (reader.TokenType == JsonToken.Comment)
            {
                reader.Read();
            }
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    {
                        JSONClass node = new JSONClass();
                        while (reader.Read() && reader.TokenType != JsonToken.EndObject)
                        {
                            if (reader.TokenType == JsonToken.Comment)
                            {
                                continue;
                            }
                            string key = (string)reader.Value;
                            reader.Read();
                            node.Add(key, ReadValue(reader));
                        }
                        return node;
                    }
                case JsonToken.StartArray:
                    {
                        JSONArray node = new JSONArray();
                        while (reader.Read() && reader.TokenType != JsonToken.EndArray)
                        {
                            if (reader.TokenType == JsonToken.Comment)
                            {
                                continue;
                            }
                            node.Add(ReadValue(reader));
                        }
                        return node;
                    }
                case JsonToken.String:
                    return new JSONData((string)reader.Value);
                case JsonToken.Integer:
                    return new JSONData(Convert.ToString(reader.Value, CultureInfo.InvariantCulture), JSONData.Kind.Number);
                case JsonToken.Float:
                    return new JSONData(((double)reader.Value).ToString("R", CultureInfo.InvariantCulture), JSONData.Kind.Number);
                case JsonToken.Boolean:
                    return new JSONData((bool)reader.Value ? "true" : "false", JSONData.Kind.Bool);
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return new JSONData(null, JSONData.Kind.Null);
                default:
                    throw new FormatException("Unexpected JSON token " + reader.TokenType + " at " + reader.Path);
            }
        }
    }

    public class JSONClass : JSONNode
    {
        private readonly Dictionary<string, JSONNode> _items = new Dictionary<string, JSONNode>(StringComparer.Ordinal);
        private readonly List<string> _order = new List<string>();

        public override JSONNode this[string key]
        {
            get
            {
                JSONNode node;
                if (key != null && _items.TryGetValue(key, out node))
                {
                    return node;
                }
                return new JSONLazy();
            }
            set { Add(key, value); }
        }

        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= _order.Count)
                {
                    return new JSONLazy();
                }
                return _items[_order[index]];
            }
            set
            {
                if (index >= 0 && index < _order.Count)
                {
                    _items[_order[index]] = value;
                }
            }
        }

        public override int Count
        {
            get { return _order.Count; }
        }

        public override void Add(string key, JSONNode item)
        {
            if (key == null)
            {
                key = Guid.NewGuid().ToString();
            }
            if (!_items.ContainsKey(key))
            {
                _order.Add(key);
            }
            _items[key] = item;
        }

        internal override void Write(JsonTextWriter writer)
        {
            writer.WriteStartObject();
            foreach (string key in _order)
            {
                writer.WritePropertyName(key);
                JSONNode node = _items[key];
                if (node == null)
                {
                    writer.WriteNull();
                }
                else
                {
                    node.Write(writer);
                }
            }
            writer.WriteEndObject();
        }
    }

    public class JSONArray : JSONNode
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get
            {
                if (index < 0 || index >= _items.Count)
                {
                    return new JSONLazy();
                }
                return _items[index];
            }
            set
            {
                if (index < 0 || index >= _items.Count)
                {
                    _items.Add(value);
                }
                else
                {
                    _items[index] = value;
                }
            }
        }

        public override JSONNode this[string key]
        {
            get { return new JSONLazy(); }
            set { _items.Add(value); }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override void Add(string key, JSONNode item)
        {
            _items.Add(item);
        }

        internal override void Write(JsonTextWriter writer)
        {
            writer.WriteStartArray();
            foreach (JSONNode node in _items)
            {
                if (node == null)
                {
                    writer.WriteNull();
                }
                else
                {
                    node.Write(writer);
                }
            }
            writer.WriteEndArray();
        }
    }

    public class JSONData : JSONNode
    {
        internal enum Kind
        {
            String,
            Number,
            Bool,
            Null
        }

        private string _data;
        private Kind _kind;

        public JSONData(string value)
        {
            _data = value;
            _kind = value == null ? Kind.Null : Kind.String;
        }

        internal JSONData(string value, Kind kind)
        {
            _data = value;
            _kind = kind;
        }

        public override string Value
        {
            get { return _data == null ? string.Empty : _data; }
            set
            {
                _data = value;
                _kind = value == null ? Kind.Null : Kind.String;
            }
        }

        public override bool IsNull
        {
            get { return _kind == Kind.Null; }
        }

        internal override void Write(JsonTextWriter writer)
        {
            switch (_kind)
            {
                case Kind.Number:
                    writer.WriteRawValue(_data);
                    break;
                case Kind.Bool:
                    writer.WriteValue(_data == "true");
                    break;
                case Kind.Null:
                    writer.WriteNull();
                    break;
                default:
                    writer.WriteValue(_data);
                    break;
            }
        }
    }

    // A key or index that is not there: reads as empty.
    internal class JSONLazy : JSONNode
    {
        public override bool IsNull
        {
            get { return true; }
        }
    }
}
