// Stands in for FullSerializer, the JSON (de)serializer the game uses for its data files, its requests
// and the answers of its services. A small working replacement over Newtonsoft.Json, written from the
// game's calls: fsData (the JSON tree), fsJsonParser, fsResult, fsSerializer, fsObjectProcessor and the
// attributes [fsProperty], [fsIgnore], [fsObject].
// An object is a JSON object of its public fields, its public auto-properties that have a setter (a property with
// no compiler backing field is skipped) and every field or property marked [fsProperty] (private ones too), by
// member name; [fsIgnore] is skipped.
// Enums are written by name. A value whose runtime type differs from the declared one gets
// "$type": "<full type name>" as first key (a list, dictionary or plain value held as `object` is
// wrapped as {"$type": ..., "$content": ...}), and is read back as that type. Unknown keys are ignored,
// missing keys leave the member's initialised value.
// fsJsonParser.Parse(text) throws the parser's failure on text that isn't JSON; Parse(text, out data) returns it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Loader;
using System.Text;
using Newtonsoft.Json;

namespace FullSerializer
{
    public enum fsDataType
    {
        Array,
        Object,
        Double,
        Int64,
        Boolean,
        String,
        Null
    }

    public sealed class fsData
    {
        private readonly fsDataType _type;
        private readonly object _value;

        public fsData()
        {
            _type = fsDataType.Null;
        }

        public fsData(bool boolean)
        {
            _type = fsDataType.Boolean;
            _value = boolean;
        }

        public fsData(double f)
        {
            _type = fsDataType.Double;
            _value = f;
        }

        public fsData(long i)
        {
            _type = fsDataType.Int64;
            _value = i;
        }

        public fsData(string str)
        {
            if (str == null)
            {
                _type = fsDataType.Null;
                return;
            }
            _type = fsDataType.String;
            _value = str;
        }

        public fsData(Dictionary<string, fsData> dict)
        {
            if (dict == null)
            {
                _type = fsDataType.Null;
                return;
            }
            _type = fsDataType.Object;
            _value = dict;
        }

        public fsData(List<fsData> list)
        {
            if (list == null)
            {
                _type = fsDataType.Null;
                return;
            }
            _type = fsDataType.Array;
            _value = list;
        }

        public static fsData Null
        {
            get { return new fsData(); }
        }

        public static fsData CreateDictionary()
        {
            return new fsData(new Dictionary<string, fsData>(StringComparer.Ordinal));
        }

        public fsDataType Type
        {
            get { return _type; }
        }

        public bool IsNull
        {
            get { return _type == fsDataType.Null; }
        }

        public bool IsDouble
        {
            get { return _type == fsDataType.Double; }
        }

        public bool IsInt64
        {
            get { return _type == fsDataType.Int64; }
        }

        public bool IsBool
        {
            get { return _type == fsDataType.Boolean; }
        }

        public bool IsString
        {
            get { return _type == fsDataType.String; }
        }

        public bool IsDictionary
        {
            get { return _type == fsDataType.Object; }
        }

        public bool IsList
        {
            get { return _type == fsDataType.Array; }
        }

        public double AsDouble
        {
            get
            {
                if (_type == fsDataType.Double)
                {
                    return (double)_value;
                }
                if (_type == fsDataType.Int64)
                {
                    return (long)_value;
                }
                throw Mismatch("Double");
            }
        }

        public long AsInt64
        {
            get
            {
                if (_type == fsDataType.Int64)
                {
                    return (long)_value;
                }
                if (_type == fsDataType.Double)
                {
                    return (long)(double)_value;
                }
                throw Mismatch("Int64");
            }
        }

        public bool AsBool
        {
            get
            {
                if (_type == fsDataType.Boolean)
                {
                    return (bool)_value;
                }
                throw Mismatch("Boolean");
            }
        }

        public string AsString
        {
            get
            {
                if (_type == fsDataType.String)
                {
                    return (string)_value;
                }
                throw Mismatch("String");
            }
        }

        public Dictionary<string, fsData> AsDictionary
        {
            get
            {
                if (_type == fsDataType.Object)
                {
                    return (Dictionary<string, fsData>)_value;
                }
                throw Mismatch("Object");
            }
        }

        public List<fsData> AsList
        {
            get
            {
                if (_type == fsDataType.Array)
                {
                    return (List<fsData>)_value;
                }
                throw Mismatch("Array");
            }
        }

        private InvalidOperationException Mismatch(string wanted)
        {
            return new InvalidOperationException("fsData is " + _type + ", not " + wanted + ": " + ToString());
        }

        public override string ToString()
        {
            return fsJsonPrinter.CompressedJson(this);
        }
    }

    public static class fsJsonParser
    {
        public static fsData Parse(string input)
        {
            fsData data;
            Parse(input, out data).AssertSuccess();
            return data;
        }

        public static fsResult Parse(string input, out fsData data)
        {
            data = fsData.Null;
            if (string.IsNullOrEmpty(input))
            {
                return fsResult.Fail("No JSON input to parse.");
            }
            try
            {
                using (JsonTextReader reader = new JsonTextReader(new StringReader(input)))
                {
                    reader.DateParseHandling = DateParseHandling.None;
                    reader.FloatParseHandling = FloatParseHandling.Double;
                    if (!reader.Read())
                    {
                        return fsResult.Fail("No JSON input to parse.");
                    }
                    data = ReadValue(reader);
                    while (reader.Read())
                    {
                        if (reader.TokenType != JsonToken.Comment)
                        {
                            data = fsData.Null;
                            return fsResult.Fail("Unexpected content after the JSON value at " + reader.Path);
                        }
                    }
                }
                return fsResult.Success;
            }
            catch (JsonException e)
            {
                data = fsData.Null;
                return fsResult.Fail("Invalid JSON: " + e.Message);
            }
        }

        private static fsData ReadValue(JsonTextReader reader)
        {
            while (reader.TokenType == JsonToken.Comment)
            {
                if (!reader.Read())
                {
                    throw new JsonReaderException("Unexpected end of JSON input.");
                }
            }
            switch (reader.TokenType)
            {
                case JsonToken.StartObject:
                    {
                        Dictionary<string, fsData> dict = new Dictionary<string, fsData>(StringComparer.Ordinal);
                        while (reader.Read())
                        {
                            if (reader.TokenType == JsonToken.Comment)
                            {
                                continue;
                            }
                            if (reader.TokenType == JsonToken.EndObject)
                            {
                                return new fsData(dict);
                            }
                            string key = (string)reader.Value;
                            if (!reader.Read())
                            {
                                break;
                            }
                            dict[key] = ReadValue(reader);
                        }
                        throw new JsonReaderException("Unterminated JSON object.");
                    }
                case JsonToken.StartArray:
                    {
                        List<fsData> list = new List<fsData>();
                        while (reader.Read())
                        {
                            if (reader.TokenType == JsonToken.Comment)
                            {
                                continue;
                            }
                            if (reader.TokenType == JsonToken.EndArray)
                            {
                                return new fsData(list);
                            }
                            list.Add(ReadValue(reader));
                        }
                        throw new JsonReaderException("Unterminated JSON array.");
                    }
                case JsonToken.Integer:
                    if (reader.Value is long)
                    {
                        return new fsData((long)reader.Value);
                    }
                    return new fsData(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
                case JsonToken.Float:
                    return new fsData(Convert.ToDouble(reader.Value, CultureInfo.InvariantCulture));
                case JsonToken.String:
                    return new fsData((string)reader.Value);
                case JsonToken.Boolean:
                    return new fsData((bool)reader.Value);
                case JsonToken.Null:
                case JsonToken.Undefined:
                    return fsData.Null;
                default:
                    throw new JsonReaderException("Unexpected JSON token " + reader.TokenType + " at " + reader.Path);
            }
        }
    }

    public static class fsJsonPrinter
    {
        public static string CompressedJson(fsData data)
        {
            return Print(data, Formatting.None);
        }

        private static string Print(fsData data, Formatting formatting)
        {
            StringWriter text = new StringWriter(CultureInfo.InvariantCulture);
            using (JsonTextWriter writer = new JsonTextWriter(text))
            {
                writer.Formatting = formatting;
                writer.FloatFormatHandling = FloatFormatHandling.String;
                Write(writer, data);
            }
            return text.ToString();
        }

        private static void Write(JsonTextWriter writer, fsData data)
        {
            if (data == null)
            {
                writer.WriteNull();
                return;
            }
            switch (data.Type)
            {
                case fsDataType.Object:
                    writer.WriteStartObject();
                    foreach (KeyValuePair<string, fsData> entry in data.AsDictionary)
                    {
                        writer.WritePropertyName(entry.Key);
                        Write(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case fsDataType.Array:
                    writer.WriteStartArray();
                    foreach (fsData item in data.AsList)
                    {
                        Write(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                case fsDataType.Double:
                    writer.WriteValue(data.AsDouble);
                    break;
                case fsDataType.Int64:
                    writer.WriteValue(data.AsInt64);
                    break;
                case fsDataType.Boolean:
                    writer.WriteValue(data.AsBool);
                    break;
                case fsDataType.String:
                    writer.WriteValue(data.AsString);
                    break;
                default:
                    writer.WriteNull();
                    break;
            }
        }
    }

    public struct fsResult
    {
        private bool _success;
        private List<string> _messages;

        public static readonly fsResult Success = new fsResult { _success = true };

        public static fsResult Warn(string warning)
        {
            fsResult result = new fsResult { _success = true, _messages = new List<string>() };
            result._messages.Add(warning);
            return result;
        }

        public static fsResult Fail(string warning)
        {
            fsResult result = new fsResult { _success = false, _messages = new List<string>() };
            result._messages.Add(warning);
            return result;
        }

        public bool Failed
        {
            get { return !_success; }
        }

        public bool HasWarnings
        {
            get { return _messages != null && _messages.Count > 0; }
        }

        public string FormattedMessages
        {
            get
            {
                if (_messages == null)
                {
                    return string.Empty;
                }
                return string.Join(",\n", _messages.ToArray());
            }
        }

        public fsResult AddMessages(fsResult other)
        {
            if (other._messages != null && other._messages.Count > 0)
            {
                List<string> messages = new List<string>();
                if (_messages != null)
                {
                    messages.AddRange(_messages);
                }
                messages.AddRange(other._messages);
                _messages = messages;
            }
            _success = _success && other._success;
            return this;
        }

        public static fsResult operator +(fsResult a, fsResult b)
        {
            return a.AddMessages(b);
        }

        public fsResult AssertSuccess()
        {
            if (Failed)
            {
                throw new Exception("FullSerializer failure: " + FormattedMessages);
            }
            return this;
        }

        public override string ToString()
        {
            return (_success ? "Success" : "Failure") + (HasWarnings ? ": " + FormattedMessages : string.Empty);
        }
    }

    public abstract class fsObjectProcessor
    {
        public virtual bool CanProcess(Type type)
        {
            return true;
        }

        public virtual void OnBeforeSerialize(Type storageType, object instance)
        {
        }

        public virtual void OnAfterSerialize(Type storageType, object instance, ref fsData data)
        {
        }

        public virtual void OnBeforeDeserialize(Type storageType, ref fsData data)
        {
        }

        public virtual void OnBeforeDeserializeAfterInstanceCreation(Type storageType, object instance, ref fsData data)
        {
        }

        public virtual void OnAfterDeserialize(Type storageType, object instance)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsPropertyAttribute : Attribute
    {
        public string Name;

        public fsPropertyAttribute()
            : this(null)
        {
        }

        public fsPropertyAttribute(string name)
        {
            Name = name;
        }
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class fsIgnoreAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class fsObjectAttribute : Attribute
    {
        public Type Processor;

        public fsObjectAttribute()
        {
        }
    }

    public class fsSerializer
    {
        public const string TypeKey = "$type";
        public const string ContentKey = "$content";

        private const int MaxDepth = 128;

        private static readonly Dictionary<Type, List<fsMetaMember>> MemberCache = new Dictionary<Type, List<fsMetaMember>>();
        private static readonly Dictionary<string, Type> TypeCache = new Dictionary<string, Type>();
        private static readonly Dictionary<Type, fsObjectProcessor> ProcessorCache = new Dictionary<Type, fsObjectProcessor>();

        private readonly List<object> _serializing = new List<object>();

        public fsSerializer()
        {
            UseCycleOptimization = true;
            SpecifyOutputType = true;
        }

        // Kept as the code sets it; the stand-in writes no $id/$ref pairs, a cycle is cut with null.
        public bool UseCycleOptimization { get; set; }

        // When false, no "$type" is written.
        public bool SpecifyOutputType { get; set; }

        public fsResult TrySerialize<T>(T instance, out fsData data)
        {
            return TrySerialize(typeof(T), instance, out data);
        }

        public fsResult TrySerialize(Type storageType, object instance, out fsData data)
        {
            fsResult result = fsResult.Success;
            _serializing.Clear();
            try
            {
                data = Serialize(storageType, instance, 0, ref result);
            }
            catch (Exception e)
            {
                data = fsData.Null;
                result += fsResult.Fail("Serialization of " + storageType + " failed: " + e.Message);
            }
            return result;
        }

        public fsResult TryDeserialize<T>(fsData data, ref T instance)
        {
            object value = instance;
            fsResult result = TryDeserialize(data, typeof(T), ref value);
            if (value == null)
            {
                if (!typeof(T).IsValueType || Nullable.GetUnderlyingType(typeof(T)) != null)
                {
                    instance = default(T);
                }
            }
            else if (value is T)
            {
                instance = (T)value;
            }
            else
            {
                result += fsResult.Fail("Deserialized value of type " + value.GetType() + " is not a " + typeof(T));
            }
            return result;
        }

        public fsResult TryDeserialize(fsData data, Type storageType, ref object result)
        {
            fsResult status = fsResult.Success;
            if (storageType == null)
            {
                storageType = typeof(object);
            }
            try
            {
                result = Deserialize(data, storageType, result, 0, ref status);
            }
            catch (Exception e)
            {
                status += fsResult.Fail("Deserialization of " + storageType + " failed: " + e.Message);
            }
            return status;
        }

        // === Writing ===

        private fsData Serialize(Type storageType, object instance, int depth, ref fsResult result)
        {
            if (instance == null)
            {
                return fsData.Null;
            }
            if (depth > MaxDepth)
            {
                result += fsResult.Warn("Serialization depth exceeded at " + instance.GetType());
                return fsData.Null;
            }
            if (storageType == null)
            {
                storageType = typeof(object);
            }
            Type nullableOf = Nullable.GetUnderlyingType(storageType);
            if (nullableOf != null)
            {
                storageType = nullableOf;
            }

            Type type = instance.GetType();
            if (instance is fsData)
            {
                return (fsData)instance;
            }
            if (IsEngineObject(type) || typeof(Delegate).IsAssignableFrom(type) || typeof(Type).IsAssignableFrom(type) || typeof(MemberInfo).IsAssignableFrom(type))
            {
                if (typeof(Type).IsAssignableFrom(type))
                {
                    return new fsData(((Type)instance).FullName);
                }
                return fsData.Null;
            }

            fsData primitive = SerializePrimitive(instance, type);
            if (primitive != null)
            {
                if (type.IsEnum && SpecifyOutputType && storageType != type && !storageType.IsEnum)
                {
                    return Wrap(type, primitive);
                }
                return primitive;
            }

            if (instance is IDictionary || IsGenericDictionary(type) || type.IsArray || IsList(type))
            {
                fsData collection = SerializeCollection(type, instance, depth, ref result);
                if (SpecifyOutputType && storageType == typeof(object))
                {
                    return Wrap(type, collection);
                }
                return collection;
            }

            if (!type.IsValueType)
            {
                for (int i = 0; i < _serializing.Count; i++)
                {
                    if (ReferenceEquals(_serializing[i], instance))
                    {
                        result += fsResult.Warn("Cycle cut at " + type);
                        return fsData.Null;
                    }
                }
            }

            fsObjectProcessor processor = GetProcessor(type);
            if (processor != null)
            {
                processor.OnBeforeSerialize(storageType, instance);
            }

            if (!type.IsValueType)
            {
                _serializing.Add(instance);
            }
            Dictionary<string, fsData> dict = new Dictionary<string, fsData>(StringComparer.Ordinal);
            try
            {
                if (SpecifyOutputType && storageType != type)
                {
                    dict[TypeKey] = new fsData(type.FullName);
                }
                foreach (fsMetaMember member in GetMembers(type))
                {
                    object value;
                    try
                    {
                        value = member.Read(instance);
                    }
                    catch (Exception e)
                    {
                        result += fsResult.Warn("Could not read " + type.Name + "." + member.Name + ": " + e.Message);
                        continue;
                    }
                    dict[member.Name] = Serialize(member.StorageType, value, depth + 1, ref result);
                }
            }
            finally
            {
                if (!type.IsValueType)
                {
                    _serializing.RemoveAt(_serializing.Count - 1);
                }
            }

            fsData data = new fsData(dict);
            if (processor != null)
            {
                processor.OnAfterSerialize(storageType, instance, ref data);
            }
            return data;
        }

        private static fsData Wrap(Type type, fsData content)
        {
            fsData wrapped = fsData.CreateDictionary();
            wrapped.AsDictionary[TypeKey] = new fsData(type.FullName);
            wrapped.AsDictionary[ContentKey] = content;
            return wrapped;
        }

        private static fsData SerializePrimitive(object instance, Type type)
        {
            if (instance is string)
            {
                return new fsData((string)instance);
            }
            if (instance is bool)
            {
                return new fsData((bool)instance);
            }
            if (type.IsEnum)
            {
                return new fsData(instance.ToString());
            }
            if (instance is char)
            {
                return new fsData(instance.ToString());
            }
            if (instance is int || instance is long || instance is short || instance is sbyte || instance is byte || instance is ushort || instance is uint)
            {
                return new fsData(Convert.ToInt64(instance, CultureInfo.InvariantCulture));
            }
            if (instance is ulong)
            {
                ulong u = (ulong)instance;
                if (u <= long.MaxValue)
                {
                    return new fsData((long)u);
                }
                return new fsData((double)u);
            }
            if (instance is float || instance is double || instance is decimal)
            {
                return new fsData(Convert.ToDouble(instance, CultureInfo.InvariantCulture));
            }
            if (instance is Guid)
            {
                return new fsData(((Guid)instance).ToString());
            }
            if (instance is DateTime)
            {
                return new fsData(((DateTime)instance).ToString("o", CultureInfo.InvariantCulture));
            }
            if (instance is DateTimeOffset)
            {
                return new fsData(((DateTimeOffset)instance).ToString("o", CultureInfo.InvariantCulture));
            }
            if (instance is TimeSpan)
            {
                return new fsData(((TimeSpan)instance).ToString("c", CultureInfo.InvariantCulture));
            }
            return null;
        }

        private fsData SerializeCollection(Type type, object instance, int depth, ref fsResult result)
        {
            Type keyType;
            Type valueType;
            if (GetDictionaryTypes(type, out keyType, out valueType))
            {
                IDictionary dictionary = instance as IDictionary;
                List<KeyValuePair<object, object>> entries = new List<KeyValuePair<object, object>>();
                if (dictionary != null)
                {
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        entries.Add(new KeyValuePair<object, object>(entry.Key, entry.Value));
                    }
                }
                else
                {
                    foreach (object entry in (IEnumerable)instance)
                    {
                        Type entryType = entry.GetType();
                        entries.Add(new KeyValuePair<object, object>(entryType.GetProperty("Key").GetValue(entry, null), entryType.GetProperty("Value").GetValue(entry, null)));
                    }
                }
                if (IsStringLikeKey(keyType))
                {
                    Dictionary<string, fsData> dict = new Dictionary<string, fsData>(StringComparer.Ordinal);
                    foreach (KeyValuePair<object, object> entry in entries)
                    {
                        dict[KeyToString(entry.Key)] = Serialize(valueType, entry.Value, depth + 1, ref result);
                    }
                    return new fsData(dict);
                }
                List<fsData> pairs = new List<fsData>();
                foreach (KeyValuePair<object, object> entry in entries)
                {
                    Dictionary<string, fsData> pair = new Dictionary<string, fsData>(StringComparer.Ordinal);
                    pair["Key"] = Serialize(keyType, entry.Key, depth + 1, ref result);
                    pair["Value"] = Serialize(valueType, entry.Value, depth + 1, ref result);
                    pairs.Add(new fsData(pair));
                }
                return new fsData(pairs);
            }

            Type elementType = GetElementType(type);
            List<fsData> list = new List<fsData>();
            foreach (object item in (IEnumerable)instance)
            {
                list.Add(Serialize(elementType, item, depth + 1, ref result));
            }
            return new fsData(list);
        }

        // === Reading ===

        private object Deserialize(fsData data, Type storageType, object existing, int depth, ref fsResult result)
        {
            if (depth > MaxDepth)
            {
                result += fsResult.Fail("Deserialization depth exceeded at " + storageType);
                return existing;
            }
            if (storageType == typeof(fsData))
            {
                return data;
            }
            if (data == null || data.IsNull)
            {
                if (storageType.IsValueType && Nullable.GetUnderlyingType(storageType) == null)
                {
                    return existing != null ? existing : Activator.CreateInstance(storageType);
                }
                return null;
            }
            Type nullableOf = Nullable.GetUnderlyingType(storageType);
            if (nullableOf != null)
            {
                storageType = nullableOf;
            }

            Type type = storageType;
            if (data.IsDictionary)
            {
                fsData typeData;
                if (data.AsDictionary.TryGetValue(TypeKey, out typeData) && typeData.IsString)
                {
                    Type named = ResolveType(typeData.AsString);
                    if (named == null)
                    {
                        result += fsResult.Warn("Unknown $type " + typeData.AsString + ", read as " + storageType);
                    }
                    else if (!storageType.IsAssignableFrom(named))
                    {
                        result += fsResult.Warn("$type " + named + " is not a " + storageType + ", ignored");
                    }
                    else
                    {
                        type = named;
                    }
                    fsData content;
                    if (data.AsDictionary.TryGetValue(ContentKey, out content) && data.AsDictionary.Count == 2)
                    {
                        return Deserialize(content, type, null, depth + 1, ref result);
                    }
                }
            }

            if (type == typeof(object))
            {
                return DeserializeUntyped(data, depth, ref result);
            }

            object primitive;
            if (TryDeserializePrimitive(data, type, out primitive, ref result))
            {
                return primitive;
            }

            if (type.IsArray || IsList(type) || IsGenericDictionary(type) || typeof(IDictionary).IsAssignableFrom(type))
            {
                return DeserializeCollection(data, type, depth, ref result);
            }

            if (!data.IsDictionary)
            {
                result += fsResult.Fail("Expected a JSON object for " + type + ", got " + data.Type);
                return existing;
            }
            if (type.IsAbstract || type.IsInterface)
            {
                if (existing != null && type.IsInstanceOfType(existing))
                {
                    type = existing.GetType();
                }
                else
                {
                    result += fsResult.Fail("Cannot create an instance of " + type + " (no $type given)");
                    return existing;
                }
            }

            fsObjectProcessor processor = GetProcessor(type);
            if (processor != null)
            {
                processor.OnBeforeDeserialize(storageType, ref data);
                if (data == null || !data.IsDictionary)
                {
                    return existing;
                }
            }

            object instance = (existing != null && existing.GetType() == type) ? existing : CreateInstance(type);
            if (processor != null)
            {
                processor.OnBeforeDeserializeAfterInstanceCreation(storageType, instance, ref data);
            }
            Dictionary<string, fsData> dict = data.AsDictionary;
            foreach (fsMetaMember member in GetMembers(type))
            {
                fsData memberData;
                if (!dict.TryGetValue(member.Name, out memberData))
                {
                    continue;
                }
                try
                {
                    object current = null;
                    if (memberData != null && memberData.IsNull && member.StorageType.IsValueType)
                    {
                        continue;
                    }
                    object value = Deserialize(memberData, member.StorageType, current, depth + 1, ref result);
                    if (value == null && member.StorageType.IsValueType && Nullable.GetUnderlyingType(member.StorageType) == null)
                    {
                        continue;
                    }
                    member.Write(instance, value);
                }
                catch (Exception e)
                {
                    result += fsResult.Warn("Could not read " + type.Name + "." + member.Name + ": " + e.Message);
                }
            }
            if (processor != null)
            {
                processor.OnAfterDeserialize(storageType, instance);
            }
            return instance;
        }

        private object DeserializeUntyped(fsData data, int depth, ref fsResult result)
        {
            switch (data.Type)
            {
                case fsDataType.Boolean:
                    return data.AsBool;
                case fsDataType.Int64:
                    return data.AsInt64;
                case fsDataType.Double:
                    return data.AsDouble;
                case fsDataType.String:
                    return data.AsString;
                case fsDataType.Array:
                    {
                        List<object> list = new List<object>();
                        foreach (fsData item in data.AsList)
                        {
                            list.Add(Deserialize(item, typeof(object), null, depth + 1, ref result));
                        }
                        return list;
                    }
                case fsDataType.Object:
                    {
                        Dictionary<string, object> dict = new Dictionary<string, object>(StringComparer.Ordinal);
                        foreach (KeyValuePair<string, fsData> entry in data.AsDictionary)
                        {
                            dict[entry.Key] = Deserialize(entry.Value, typeof(object), null, depth + 1, ref result);
                        }
                        return dict;
                    }
                default:
                    return null;
            }
        }

        private static bool TryDeserializePrimitive(fsData data, Type type, out object value, ref fsResult result)
        {
            value = null;
            try
            {
                if (type == typeof(string))
                {
                    if (data.IsString)
                    {
                        value = data.AsString;
                    }
                    else if (data.IsInt64 || data.IsDouble || data.IsBool)
                    {
                        value = Convert.ToString(data.IsInt64 ? (object)data.AsInt64 : data.IsDouble ? (object)data.AsDouble : data.AsBool, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        result += fsResult.Fail("Expected a string, got " + data.Type);
                    }
                    return true;
                }
                if (type.IsEnum)
                {
                    if (data.IsString)
                    {
                        value = Enum.Parse(type, data.AsString, true);
                    }
                    else if (data.IsInt64 || data.IsDouble)
                    {
                        value = Enum.ToObject(type, data.AsInt64);
                    }
                    else
                    {
                        value = Activator.CreateInstance(type);
                        result += fsResult.Fail("Expected an enum name for " + type + ", got " + data.Type);
                    }
                    return true;
                }
                if (type == typeof(bool))
                {
                    if (data.IsBool)
                    {
                        value = data.AsBool;
                    }
                    else if (data.IsString)
                    {
                        value = bool.Parse(data.AsString);
                    }
                    else
                    {
                        value = data.AsInt64 != 0;
                    }
                    return true;
                }
                if (type.IsPrimitive || type == typeof(decimal))
                {
                    object raw;
                    if (data.IsInt64)
                    {
                        raw = data.AsInt64;
                    }
                    else if (data.IsDouble)
                    {
                        raw = data.AsDouble;
                        if (type != typeof(float) && type != typeof(double) && type != typeof(decimal))
                        {
                            raw = Math.Round(data.AsDouble);
                        }
                    }
                    else if (data.IsString)
                    {
                        raw = double.Parse(data.AsString, NumberStyles.Float, CultureInfo.InvariantCulture);
                    }
                    else if (data.IsBool)
                    {
                        raw = data.AsBool ? 1L : 0L;
                    }
                    else
                    {
                        result += fsResult.Fail("Expected a number for " + type + ", got " + data.Type);
                        value = Activator.CreateInstance(type);
                        return true;
                    }
                    if (type == typeof(char))
                    {
                        value = data.IsString && data.AsString.Length > 0 ? data.AsString[0] : Convert.ToChar(raw, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        value = Convert.ChangeType(raw, type, CultureInfo.InvariantCulture);
                    }
                    return true;
                }
                if (type == typeof(Guid))
                {
                    value = data.IsString && data.AsString.Length > 0 ? new Guid(data.AsString) : Guid.Empty;
                    return true;
                }
                if (type == typeof(DateTime))
                {
                    if (data.IsString)
                    {
                        value = DateTime.Parse(data.AsString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    }
                    else
                    {
                        value = new DateTime(data.AsInt64);
                    }
                    return true;
                }
                if (type == typeof(DateTimeOffset))
                {
                    value = DateTimeOffset.Parse(data.AsString, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
                    return true;
                }
                if (type == typeof(TimeSpan))
                {
                    value = data.IsString ? TimeSpan.Parse(data.AsString, CultureInfo.InvariantCulture) : new TimeSpan(data.AsInt64);
                    return true;
                }
                if (type == typeof(Type))
                {
                    value = data.IsString ? ResolveType(data.AsString) : null;
                    return true;
                }
            }
            catch (Exception e)
            {
                result += fsResult.Fail("Could not read " + data + " as " + type + ": " + e.Message);
                value = type.IsValueType ? Activator.CreateInstance(type) : null;
                return true;
            }
            return false;
        }

        private object DeserializeCollection(fsData data, Type type, int depth, ref fsResult result)
        {
            Type keyType;
            Type valueType;
            if (GetDictionaryTypes(type, out keyType, out valueType))
            {
                Type concrete = type;
                if (type.IsInterface || type.IsAbstract)
                {
                    concrete = typeof(Dictionary<,>).MakeGenericType(keyType, valueType);
                }
                object dictionary = CreateInstance(concrete);
                IDictionary plain = dictionary as IDictionary;
                MethodInfo add = plain == null ? FindAdd(concrete, 2) : null;
                if (data.IsDictionary)
                {
                    foreach (KeyValuePair<string, fsData> entry in data.AsDictionary)
                    {
                        object key = KeyFromString(entry.Key, keyType);
                        object value = Deserialize(entry.Value, valueType, null, depth + 1, ref result);
                        AddEntry(dictionary, plain, add, key, value);
                    }
                }
                else if (data.IsList)
                {
                    foreach (fsData pairData in data.AsList)
                    {
                        if (pairData == null || !pairData.IsDictionary)
                        {
                            continue;
                        }
                        fsData keyData;
                        fsData valueData;
                        pairData.AsDictionary.TryGetValue("Key", out keyData);
                        pairData.AsDictionary.TryGetValue("Value", out valueData);
                        object key = Deserialize(keyData, keyType, null, depth + 1, ref result);
                        object value = Deserialize(valueData, valueType, null, depth + 1, ref result);
                        if (key != null)
                        {
                            AddEntry(dictionary, plain, add, key, value);
                        }
                    }
                }
                else
                {
                    result += fsResult.Fail("Expected a JSON object for " + type + ", got " + data.Type);
                }
                return dictionary;
            }

            Type elementType = GetElementType(type);
            List<object> items = new List<object>();
            if (data.IsList)
            {
                foreach (fsData itemData in data.AsList)
                {
                    items.Add(Deserialize(itemData, elementType, null, depth + 1, ref result));
                }
            }
            else
            {
                result += fsResult.Fail("Expected a JSON array for " + type + ", got " + data.Type);
            }

            if (type.IsArray)
            {
                Array array = Array.CreateInstance(elementType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }
            Type listType = type;
            if (type.IsInterface || type.IsAbstract)
            {
                listType = typeof(List<>).MakeGenericType(elementType);
            }
            object list = CreateInstance(listType);
            IList plainList = list as IList;
            MethodInfo addItem = plainList == null ? FindAdd(listType, 1) : null;
            foreach (object item in items)
            {
                if (plainList != null)
                {
                    plainList.Add(item);
                }
                else if (addItem != null)
                {
                    addItem.Invoke(list, new object[] { item });
                }
            }
            return list;
        }

        private static void AddEntry(object dictionary, IDictionary plain, MethodInfo add, object key, object value)
        {
            if (plain != null)
            {
                plain[key] = value;
            }
            else if (add != null)
            {
                add.Invoke(dictionary, new object[] { key, value });
            }
        }

        private static MethodInfo FindAdd(Type type, int parameterCount)
        {
            foreach (MethodInfo method in type.GetMethods(BindingFlags.Instance | BindingFlags.Public))
            {
                if (method.Name == "Add" && method.GetParameters().Length == parameterCount)
                {
                    return method;
                }
            }
            return null;
        }

        // === Types and members ===

        private static bool IsEngineObject(Type type)
        {
            for (Type t = type; t != null; t = t.BaseType)
            {
                if (t.FullName == "UnityEngine.Object")
                {
                    return true;
                }
            }
            return false;
        }

        private static bool IsList(Type type)
        {
            if (type == typeof(string))
            {
                return false;
            }
            if (typeof(IList).IsAssignableFrom(type))
            {
                return true;
            }
            return FindGenericInterface(type, typeof(ICollection<>)) != null || (type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(IEnumerable<>) || type.GetGenericTypeDefinition() == typeof(IList<>) || type.GetGenericTypeDefinition() == typeof(ICollection<>)));
        }

        private static bool IsGenericDictionary(Type type)
        {
            Type keyType;
            Type valueType;
            return GetDictionaryTypes(type, out keyType, out valueType);
        }

        private static bool GetDictionaryTypes(Type type, out Type keyType, out Type valueType)
        {
            Type dictionaryInterface = FindGenericInterface(type, typeof(IDictionary<,>));
            if (dictionaryInterface != null)
            {
                Type[] args = dictionaryInterface.GetGenericArguments();
                keyType = args[0];
                valueType = args[1];
                return true;
            }
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                keyType = typeof(object);
                valueType = typeof(object);
                return true;
            }
            keyType = null;
            valueType = null;
            return false;
        }

        private static Type FindGenericInterface(Type type, Type definition)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == definition)
            {
                return type;
            }
            foreach (Type candidate in type.GetInterfaces())
            {
                if (candidate.IsGenericType && candidate.GetGenericTypeDefinition() == definition)
                {
                    return candidate;
                }
            }
            return null;
        }

        private static Type GetElementType(Type type)
        {
            if (type.IsArray)
            {
                return type.GetElementType();
            }
            Type collection = FindGenericInterface(type, typeof(ICollection<>));
            if (collection == null)
            {
                collection = FindGenericInterface(type, typeof(IEnumerable<>));
            }
            if (collection != null)
            {
                return collection.GetGenericArguments()[0];
            }
            return typeof(object);
        }

        private static bool IsStringLikeKey(Type keyType)
        {
            return keyType == typeof(string) || keyType.IsEnum || keyType == typeof(int) || keyType == typeof(long) || keyType == typeof(short) || keyType == typeof(uint) || keyType == typeof(ulong) || keyType == typeof(ushort) || keyType == typeof(byte) || keyType == typeof(Guid) || keyType == typeof(char);
        }

        private static string KeyToString(object key)
        {
            return Convert.ToString(key, CultureInfo.InvariantCulture);
        }

        private static object KeyFromString(string key, Type keyType)
        {
            if (keyType == typeof(string) || keyType == typeof(object))
            {
                return key;
            }
            if (keyType.IsEnum)
            {
                return Enum.Parse(keyType, key, true);
            }
            if (keyType == typeof(Guid))
            {
                return new Guid(key);
            }
            return Convert.ChangeType(key, keyType, CultureInfo.InvariantCulture);
        }

        private static object CreateInstance(Type type)
        {
            if (type.IsValueType)
            {
                return Activator.CreateInstance(type);
            }
            ConstructorInfo parameterless = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (parameterless != null)
            {
                return parameterless.Invoke(null);
            }
            foreach (ConstructorInfo constructor in type.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            {
                ParameterInfo[] parameters = constructor.GetParameters();
                bool allOptional = parameters.Length > 0;
                foreach (ParameterInfo parameter in parameters)
                {
                    if (!parameter.IsOptional)
                    {
                        allOptional = false;
                        break;
                    }
                }
                if (allOptional)
                {
                    object[] values = new object[parameters.Length];
                    for (int i = 0; i < parameters.Length; i++)
                    {
                        values[i] = parameters[i].DefaultValue == DBNull.Value ? null : parameters[i].DefaultValue;
                    }
                    return constructor.Invoke(values);
                }
            }
            return RuntimeHelpers.GetUninitializedObject(type);
        }

        private static fsObjectProcessor GetProcessor(Type type)
        {
            lock (ProcessorCache)
            {
                fsObjectProcessor processor;
                if (ProcessorCache.TryGetValue(type, out processor))
                {
                    return processor;
                }
                object[] attributes = type.GetCustomAttributes(typeof(fsObjectAttribute), true);
                if (attributes.Length > 0)
                {
                    fsObjectAttribute attribute = (fsObjectAttribute)attributes[0];
                    if (attribute.Processor != null && typeof(fsObjectProcessor).IsAssignableFrom(attribute.Processor))
                    {
                        processor = (fsObjectProcessor)CreateInstance(attribute.Processor);
                        if (!processor.CanProcess(type))
                        {
                            processor = null;
                        }
                    }
                }
                ProcessorCache[type] = processor;
                return processor;
            }
        }

        // The assemblies of this serializer's own load context first (a process may hold the game twice, each copy
        // in a load context of its own), then every other one.
        private static List<Assembly> SearchedAssemblies()
        {
            List<Assembly> assemblies = new List<Assembly>();
            AssemblyLoadContext own = AssemblyLoadContext.GetLoadContext(typeof(fsSerializer).Assembly);
            if (own != null)
            {
                assemblies.AddRange(own.Assemblies);
            }
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (!assemblies.Contains(assembly))
                {
                    assemblies.Add(assembly);
                }
            }
            return assemblies;
        }

        private static Type ResolveType(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return null;
            }
            lock (TypeCache)
            {
                Type type;
                if (TypeCache.TryGetValue(name, out type))
                {
                    return type;
                }
                type = Type.GetType(name, false);
                if (type == null)
                {
                    foreach (Assembly assembly in SearchedAssemblies())
                    {
                        type = assembly.GetType(name, false);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }
                if (type == null)
                {
                    string shortName = name;
                    int comma = shortName.IndexOf(',');
                    if (comma > 0 && shortName.IndexOf('[') < 0)
                    {
                        shortName = shortName.Substring(0, comma).Trim();
                        foreach (Assembly assembly in SearchedAssemblies())
                        {
                            type = assembly.GetType(shortName, false);
                            if (type != null)
                            {
                                break;
                            }
                        }
                    }
                }
                if (type != null)
                {
                    TypeCache[name] = type;
                }
                return type;
            }
        }

        private static List<fsMetaMember> GetMembers(Type type)
        {
            lock (MemberCache)
            {
                List<fsMetaMember> members;
                if (MemberCache.TryGetValue(type, out members))
                {
                    return members;
                }
                members = new List<fsMetaMember>();
                HashSet<string> names = new HashSet<string>(StringComparer.Ordinal);
                List<Type> hierarchy = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
                {
                    hierarchy.Add(t);
                }
                // most derived first so that a member hidden by a derived one is skipped, then written base first
                List<List<fsMetaMember>> levels = new List<List<fsMetaMember>>();
                foreach (Type level in hierarchy)
                {
                    List<fsMetaMember> levelMembers = new List<fsMetaMember>();
                    BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
                    foreach (FieldInfo field in level.GetFields(flags))
                    {
                        if (field.IsDefined(typeof(fsIgnoreAttribute), true) || field.Name.IndexOf('<') >= 0)
                        {
                            continue;
                        }
                        fsPropertyAttribute property = (fsPropertyAttribute)Attribute.GetCustomAttribute(field, typeof(fsPropertyAttribute), true);
                        if (property == null && !field.IsPublic)
                        {
                            continue;
                        }
                        if (property == null && typeof(Delegate).IsAssignableFrom(field.FieldType))
                        {
                            continue;
                        }
                        string name = property != null && !string.IsNullOrEmpty(property.Name) ? property.Name : field.Name;
                        if (names.Add(name))
                        {
                            levelMembers.Add(new fsMetaMember(name, field, null));
                        }
                    }
                    foreach (PropertyInfo info in level.GetProperties(flags))
                    {
                        if (info.GetIndexParameters().Length > 0 || info.IsDefined(typeof(fsIgnoreAttribute), true))
                        {
                            continue;
                        }
                        MethodInfo getter = info.GetGetMethod(true);
                        MethodInfo setter = info.GetSetMethod(true);
                        if (getter == null || setter == null || getter.IsStatic)
                        {
                            continue;
                        }
                        fsPropertyAttribute property = (fsPropertyAttribute)Attribute.GetCustomAttribute(info, typeof(fsPropertyAttribute), true);
                        if (property == null && (!getter.IsPublic || typeof(Delegate).IsAssignableFrom(info.PropertyType) || level.GetField("<" + info.Name + ">k__BackingField", flags) == null))
                        {
                            continue;
                        }
                        string name = property != null && !string.IsNullOrEmpty(property.Name) ? property.Name : info.Name;
                        if (names.Add(name))
                        {
                            levelMembers.Add(new fsMetaMember(name, null, info));
                        }
                    }
                    levels.Add(levelMembers);
                }
                for (int i = levels.Count - 1; i >= 0; i--)
                {
                    members.AddRange(levels[i]);
                }
                MemberCache[type] = members;
                return members;
            }
        }

        private sealed class fsMetaMember
        {
            public readonly string Name;
            private readonly FieldInfo _field;
            private readonly PropertyInfo _property;

            public fsMetaMember(string name, FieldInfo field, PropertyInfo property)
            {
                Name = name;
                _field = field;
                _property = property;
            }

            public Type StorageType
            {
                get { return _field != null ? _field.FieldType : _property.PropertyType; }
            }

            public object Read(object instance)
            {
                if (_field != null)
                {
                    return _field.GetValue(instance);
                }
                return _property.GetValue(instance, null);
            }

            public void Write(object instance, object value)
            {
                if (_field != null)
                {
                    _field.SetValue(instance, value);
                }
                else
                {
                    _property.SetValue(instance, value, null);
                }
            }
        }
    }
}
