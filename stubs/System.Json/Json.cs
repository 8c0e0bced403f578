// Stand-in for the old System.Json assembly (JsonValue/JsonObject/JsonArray/JsonPrimitive),
// which no package registry serves for this target. Only the members the code calls; parsing
// and writing hand on to System.Text.Json.
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace System.Json
{
    /// <summary>The kind of a JSON value.</summary>
    public enum JsonType { String, Number, Object, Array, Boolean }

    /// <summary>A JSON value; ToString gives its JSON text.</summary>
    public abstract class JsonValue
    {
        public abstract JsonType JsonType { get; }

        public virtual JsonValue this[string key]
        {
            get { throw new InvalidOperationException("Not a JSON object."); }
            set { throw new InvalidOperationException("Not a JSON object."); }
        }

        public virtual bool ContainsKey(string key)
        {
            throw new InvalidOperationException("Not a JSON object.");
        }

        /// <summary>Parses JSON text; a JSON null gives null.</summary>
        public static JsonValue Parse(string jsonString)
        {
            using (JsonDocument doc = JsonDocument.Parse(jsonString))
            {
                return FromElement(doc.RootElement);
            }
        }

        private static JsonValue FromElement(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JsonObject o = new JsonObject();
                    foreach (JsonProperty p in e.EnumerateObject()) o[p.Name] = FromElement(p.Value);
                    return o;
                case JsonValueKind.Array:
                    JsonArray a = new JsonArray();
                    foreach (JsonElement i in e.EnumerateArray()) a.Add(FromElement(i));
                    return a;
                case JsonValueKind.String: return new JsonPrimitive(e.GetString());
                case JsonValueKind.Number: return new JsonPrimitive(e.GetDouble());
                case JsonValueKind.True: return new JsonPrimitive(true);
                case JsonValueKind.False: return new JsonPrimitive(false);
                default: return null;
            }
        }

        /// <summary>Reads the value as the given type (invariant culture); objects and arrays read as their text.</summary>
        public virtual object ReadAs(Type type)
        {
            if (type == typeof(string)) return ToString();
            throw new InvalidCastException("Cannot read " + JsonType + " as " + type.Name);
        }

        public T ReadAs<T>()
        {
            return (T)ReadAs(typeof(T));
        }

        internal abstract void Write(Utf8JsonWriter writer);

        internal static void WriteValue(Utf8JsonWriter writer, JsonValue value)
        {
            if (value == null) writer.WriteNullValue(); else value.Write(writer);
        }

        public override string ToString()
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    Write(w);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static implicit operator JsonValue(string value) { return new JsonPrimitive(value); }
        public static implicit operator JsonValue(double value) { return new JsonPrimitive(value); }
        public static implicit operator JsonValue(int value) { return new JsonPrimitive(value); }
        public static implicit operator JsonValue(bool value) { return new JsonPrimitive(value); }
    }

    /// <summary>A string, number or boolean.</summary>
    public class JsonPrimitive : JsonValue
    {
        private readonly object _value;

        public JsonPrimitive(string value) { _value = value; }
        public JsonPrimitive(double value) { _value = value; }
        /// <summary>
        /// An int is stored as a double in this stub, so Value returns a double, unlike
        /// System.Json's JsonPrimitive, which keeps the int it was given.
        /// </summary>
        public JsonPrimitive(int value) { _value = (double)value; }
        public JsonPrimitive(bool value) { _value = value; }

        public object Value { get { return _value; } }

        public override JsonType JsonType
        {
            get { return _value is string ? JsonType.String : _value is bool ? JsonType.Boolean : JsonType.Number; }
        }

        public override object ReadAs(Type type)
        {
            if (type == typeof(string))
                return _value is double d ? d.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(_value, CultureInfo.InvariantCulture);
            return Convert.ChangeType(_value, Nullable.GetUnderlyingType(type) ?? type, CultureInfo.InvariantCulture);
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            if (_value is string s) writer.WriteStringValue(s);
            else if (_value is bool b) writer.WriteBooleanValue(b);
            else writer.WriteNumberValue((double)_value);
        }
    }

    /// <summary>An ordered set of named values.</summary>
    public class JsonObject : JsonValue, IEnumerable<KeyValuePair<string, JsonValue>>
    {
        private readonly List<KeyValuePair<string, JsonValue>> _items = new List<KeyValuePair<string, JsonValue>>();

        public override JsonType JsonType { get { return JsonType.Object; } }

        public int Count { get { return _items.Count; } }

        public void Add(string key, JsonValue value)
        {
            if (ContainsKey(key)) throw new ArgumentException("An item with the same key has already been added: " + key);
            _items.Add(new KeyValuePair<string, JsonValue>(key, value));
        }

        public override bool ContainsKey(string key)
        {
            return _items.FindIndex(i => i.Key == key) >= 0;
        }

        public override JsonValue this[string key]
        {
            get
            {
                int i = _items.FindIndex(p => p.Key == key);
                if (i < 0) throw new KeyNotFoundException(key);
                return _items[i].Value;
            }
            set
            {
                int i = _items.FindIndex(p => p.Key == key);
                if (i < 0) _items.Add(new KeyValuePair<string, JsonValue>(key, value));
                else _items[i] = new KeyValuePair<string, JsonValue>(key, value);
            }
        }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (var item in _items)
            {
                writer.WritePropertyName(item.Key);
                WriteValue(writer, item.Value);
            }
            writer.WriteEndObject();
        }

        public IEnumerator<KeyValuePair<string, JsonValue>> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>A list of values.</summary>
    public class JsonArray : JsonValue, IEnumerable<JsonValue>
    {
        private readonly List<JsonValue> _items = new List<JsonValue>();

        public override JsonType JsonType { get { return JsonType.Array; } }

        public int Count { get { return _items.Count; } }

        public JsonValue this[int index] { get { return _items[index]; } set { _items[index] = value; } }

        public void Add(JsonValue item) { _items.Add(item); }

        internal override void Write(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (var item in _items) WriteValue(writer, item);
            writer.WriteEndArray();
        }

        public IEnumerator<JsonValue> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
