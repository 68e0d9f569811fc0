// Stand-in for GALVOVEL.LitJson (the SDK's JSON library, not served by any registry): a small replacement written from the SDK's calls, on System.Text.Json.
using System;
using System.Buffers;
using System.Collections;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace GALVOVEL.LitJson
{
    /// <summary>
    /// Thrown when JSON text can't be read, or a value can't be written as JSON.
    /// </summary>
    public class JsonException : Exception
    {
        public JsonException()
        {
        }

        public JsonException(string message) : base(message)
        {
        }

        public JsonException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    /// <summary>
    /// Reads JSON text into JsonData, and writes any value as JSON text.
    /// </summary>
    public static class JsonMapper
    {
        private static readonly JsonDocumentOptions ReadOptions = new JsonDocumentOptions
        {
            AllowTrailingCommas = true,
            CommentHandling = JsonCommentHandling.Skip
        };

        // Non-ASCII text is written as plain UTF-8; quotes and backslashes as \" and \\.
        private static readonly JsonWriterOptions WriteOptions = new JsonWriterOptions
        {
            Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
        };

        /// <summary>
        /// Parses JSON text; a top-level JSON null gives null. Malformed text throws JsonException.
        /// </summary>
        public static JsonData ToObject(string json)
        {
            if (json == null)
            {
                throw new JsonException("Can't read JSON from a null string");
            }
            try
            {
                using (JsonDocument document = JsonDocument.Parse(json, ReadOptions))
                {
                    return JsonData.FromElement(document.RootElement);
                }
            }
            catch (System.Text.Json.JsonException e)
            {
                throw new JsonException("Invalid JSON text: " + e.Message, e);
            }
        }

        /// <summary>
        /// Writes a value as JSON: dictionaries as objects (in the collection's order), lists and arrays as arrays,
        /// enums as numbers, other classes as objects of their public fields and properties.
        /// </summary>
        public static string ToJson(object obj)
        {
            ArrayBufferWriter<byte> buffer = new ArrayBufferWriter<byte>();
            using (Utf8JsonWriter writer = new Utf8JsonWriter(buffer, WriteOptions))
            {
                WriteValue(writer, obj);
            }
            return Encoding.UTF8.GetString(buffer.WrittenSpan);
        }

        internal static void WriteValue(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    break;
                case JsonData data:
                    data.WriteTo(writer);
                    break;
                case string s:
                    writer.WriteStringValue(s);
                    break;
                case char c:
                    writer.WriteStringValue(c.ToString());
                    break;
                case bool b:
                    writer.WriteBooleanValue(b);
                    break;
                case Enum e:
                    writer.WriteRawValue(e.ToString("D"));
                    break;
                case int i:
                    writer.WriteNumberValue(i);
                    break;
                case long l:
                    writer.WriteNumberValue(l);
                    break;
                case ulong u:
                    writer.WriteNumberValue(u);
                    break;
                case byte or sbyte or short or ushort or uint:
                    writer.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
                    break;
                case double d:
                    WriteFloating(writer, double.IsFinite(d), d.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case float f:
                    WriteFloating(writer, float.IsFinite(f), f.ToString("R", CultureInfo.InvariantCulture));
                    break;
                case decimal m:
                    writer.WriteNumberValue(m);
                    break;
                case IDictionary dictionary:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        WriteValue(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    break;
                case IEnumerable list:
                    writer.WriteStartArray();
                    foreach (object item in list)
                    {
                        WriteValue(writer, item);
                    }
                    writer.WriteEndArray();
                    break;
                case IFormattable formattable:
                    // DateTime, Guid, TimeSpan and the like: their invariant text, not their properties.
                    writer.WriteStringValue(formattable.ToString(null, CultureInfo.InvariantCulture));
                    break;
                default:
                    WriteMembers(writer, value);
                    break;
            }
        }

        // A whole number is written with ".0" so that reading it back gives a Double again.
        private static void WriteFloating(Utf8JsonWriter writer, bool isFinite, string text)
        {
            if (!isFinite)
            {
                throw new JsonException("Can't write " + text + " as a JSON number");
            }
            if (text.IndexOfAny(new char[] { '.', 'E', 'e' }) < 0)
            {
                text += ".0";
            }
            writer.WriteRawValue(text);
        }

        private static void WriteMembers(Utf8JsonWriter writer, object value)
        {
            Type type = value.GetType();
            writer.WriteStartObject();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                writer.WritePropertyName(field.Name);
                WriteValue(writer, field.GetValue(value));
            }
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.GetGetMethod() == null || property.GetIndexParameters().Length > 0)
                {
                    continue;
                }
                writer.WritePropertyName(property.Name);
                WriteValue(writer, property.GetValue(value));
            }
            writer.WriteEndObject();
        }
    }
}
