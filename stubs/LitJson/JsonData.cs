// Stand-in for GALVOVEL.LitJson (the SDK's JSON library, not served by any registry): a small replacement written from the SDK's calls, on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Text.Json;

namespace GALVOVEL.LitJson
{
    /// <summary>
    /// The kind of value a JsonData holds. None is a JsonData made by new JsonData() and not filled yet.
    /// </summary>
    public enum JsonType
    {
        None,
        Object,
        Array,
        String,
        Int,
        Long,
        Double,
        Boolean
    }

    /// <summary>
    /// One JSON value: an object (keys kept in insertion order), an array, a string, a number or a bool.
    /// A JSON null is never a JsonData: it is stored as a C# null.
    /// </summary>
    public class JsonData : IEnumerable
    {
        private JsonType type;
        private object scalar;
        private List<JsonData> items;
        private Dictionary<string, JsonData> members;
        private List<string> keys;
        private ReadOnlyCollection<string> readOnlyKeys;

        public JsonData()
        {
        }

        private JsonData(JsonType type, object scalar)
        {
            this.type = type;
            this.scalar = scalar;
        }

        public bool IsObject => type == JsonType.Object;
        public bool IsArray => type == JsonType.Array;
        public bool IsString => type == JsonType.String;
        public bool IsInt => type == JsonType.Int;
        public bool IsLong => type == JsonType.Long;
        public bool IsDouble => type == JsonType.Double;
        public bool IsBoolean => type == JsonType.Boolean;

        public JsonType GetJsonType()
        {
            return type;
        }

        /// <summary>
        /// Number of members of an object or elements of an array; throws for any other kind, a new JsonData() included.
        /// </summary>
        public int Count
        {
            get
            {
                if (type == JsonType.Array)
                {
                    return items.Count;
                }
                if (type == JsonType.Object)
                {
                    return keys.Count;
                }
                throw new InvalidOperationException("JsonData of type " + type + " is not an object or an array, so it has no Count");
            }
        }

        /// <summary>
        /// The keys of an object, in insertion order.
        /// </summary>
        public ICollection<string> Keys
        {
            get
            {
                RequireObject();
                return readOnlyKeys;
            }
        }

        /// <summary>
        /// True if this is an object that has the key; false for an object without it and for any other kind.
        /// </summary>
        public bool ContainsKey(string key)
        {
            return type == JsonType.Object && members.ContainsKey(key);
        }

        public JsonData this[string key]
        {
            get
            {
                RequireObject();
                JsonData value;
                if (!members.TryGetValue(key, out value))
                {
                    throw new KeyNotFoundException("The key '" + key + "' is not in this JsonData object");
                }
                return value;
            }
            set
            {
                if (type == JsonType.None)
                {
                    MakeObject();
                }
                RequireObject();
                if (!members.ContainsKey(key))
                {
                    keys.Add(key);
                }
                members[key] = value;
            }
        }

        /// <summary>
        /// Element of an array, or the value at that position of an object.
        /// </summary>
        public JsonData this[int index]
        {
            get
            {
                if (type == JsonType.Array)
                {
                    return items[index];
                }
                if (type == JsonType.Object)
                {
                    return members[keys[index]];
                }
                throw new InvalidOperationException("JsonData of type " + type + " can't be indexed by position");
            }
            set
            {
                if (type == JsonType.Array)
                {
                    items[index] = value;
                }
                else if (type == JsonType.Object)
                {
                    members[keys[index]] = value;
                }
                else
                {
                    throw new InvalidOperationException("JsonData of type " + type + " can't be indexed by position");
                }
            }
        }

        /// <summary>
        /// Appends a value to an array (a new JsonData() becomes an array); returns its position.
        /// </summary>
        public int Add(object value)
        {
            if (type == JsonType.None)
            {
                type = JsonType.Array;
                items = new List<JsonData>();
            }
            if (type != JsonType.Array)
            {
                throw new InvalidOperationException("JsonData of type " + type + " is not an array, so Add can't be used");
            }
            items.Add(Wrap(value));
            return items.Count - 1;
        }

        /// <summary>
        /// Walks the elements of an array (or the values of an object, in key order).
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            if (type == JsonType.Array)
            {
                return items.GetEnumerator();
            }
            if (type == JsonType.Object)
            {
                return keys.ConvertAll(key => members[key]).GetEnumerator();
            }
            throw new InvalidOperationException("JsonData of type " + type + " is not an object or an array, so it can't be enumerated");
        }

        /// <summary>
        /// The JSON text of this value.
        /// </summary>
        public string ToJson()
        {
            return JsonMapper.ToJson(this);
        }

        /// <summary>
        /// A string gives its raw text, a bool "True"/"False", a number its invariant digits, an object or array its JSON text.
        /// </summary>
        public override string ToString()
        {
            switch (type)
            {
                case JsonType.String:
                    return (string)scalar;
                case JsonType.Boolean:
                    return (bool)scalar ? "True" : "False";
                case JsonType.Int:
                case JsonType.Long:
                    return ((IFormattable)scalar).ToString(null, CultureInfo.InvariantCulture);
                case JsonType.Double:
                    return ((double)scalar).ToString("R", CultureInfo.InvariantCulture);
                case JsonType.Object:
                case JsonType.Array:
                    return ToJson();
                default:
                    return string.Empty;
            }
        }

        public static implicit operator JsonData(string value)
        {
            return value == null ? null : new JsonData(JsonType.String, value);
        }

        public static implicit operator JsonData(bool value)
        {
            return new JsonData(JsonType.Boolean, value);
        }

        public static implicit operator JsonData(int value)
        {
            return new JsonData(JsonType.Int, value);
        }

        public static implicit operator JsonData(long value)
        {
            return new JsonData(JsonType.Long, value);
        }

        public static implicit operator JsonData(double value)
        {
            return new JsonData(JsonType.Double, value);
        }

        internal void WriteTo(Utf8JsonWriter writer)
        {
            switch (type)
            {
                case JsonType.Object:
                    writer.WriteStartObject();
                    foreach (string key in keys)
                    {
                        writer.WritePropertyName(key);
                        JsonMapper.WriteValue(writer, members[key]);
                    }
                    writer.WriteEndObject();
                    break;
                case JsonType.Array:
                    writer.WriteStartArray();
                    foreach (JsonData item in items)
                    {
                        JsonMapper.WriteValue(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                default:
                    // None holds a null scalar, so it is written as null.
                    JsonMapper.WriteValue(writer, scalar);
                    break;
            }
        }

        internal static JsonData FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonData obj = new JsonData();
                    obj.MakeObject();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = FromElement(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    JsonData array = new JsonData(JsonType.Array, null);
                    array.items = new List<JsonData>(element.GetArrayLength());
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.items.Add(FromElement(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                case JsonValueKind.Number:
                    return FromNumber(element);
                default:
                    return null;
            }
        }

        private static JsonData FromNumber(JsonElement element)
        {
            // Integers without a fraction or exponent are Int when they fit, else Long; everything else is Double.
            if (element.GetRawText().IndexOfAny(new char[] { '.', 'e', 'E' }) < 0)
            {
                int intValue;
                if (element.TryGetInt32(out intValue))
                {
                    return intValue;
                }
                long longValue;
                if (element.TryGetInt64(out longValue))
                {
                    return longValue;
                }
            }
            double doubleValue;
            if (!element.TryGetDouble(out doubleValue))
            {
                throw new JsonException("The number " + element.GetRawText() + " is out of range");
            }
            return doubleValue;
        }

        private static JsonData Wrap(object value)
        {
            if (value == null || value is JsonData)
            {
                return (JsonData)value;
            }
            switch (value)
            {
                case string s:
                    return s;
                case bool b:
                    return b;
                case int i:
                    return i;
                case long l:
                    return l;
                case double d:
                    return d;
                default:
                    return JsonMapper.ToObject(JsonMapper.ToJson(value));
            }
        }

        private void MakeObject()
        {
            type = JsonType.Object;
            members = new Dictionary<string, JsonData>();
            keys = new List<string>();
            readOnlyKeys = keys.AsReadOnly();
        }

        private void RequireObject()
        {
            if (type != JsonType.Object)
            {
                throw new InvalidOperationException("JsonData of type " + type + " is not an object");
            }
        }
    }
}
