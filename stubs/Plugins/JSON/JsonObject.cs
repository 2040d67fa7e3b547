// Stand-in for the Boomlagoon JSON plug-in's JSON object (not the plug-in): named values in insertion order,
// parsed and written through System.Text.Json, plus the typed decode of the scripts' "_t"-tagged messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JsonObject : IEnumerable<KeyValuePair<string, JSONValue>>
    {
        private readonly Dictionary<string, JSONValue> values = new Dictionary<string, JSONValue>();

        // A key already present is replaced.
        public void Add(string key, JSONValue value) {
            values[key] = value;
        }

        public bool ContainsKey(string key) {
            return values.ContainsKey(key);
        }

        private JSONValue Get(string key) {
            JSONValue value;
            return key != null && values.TryGetValue(key, out value) ? value : null;
        }

        // A missing key or a value of another kind gives null.
        public string GetString(string key) {
            JSONValue value = Get(key);
            return value == null ? null : value.Str;
        }

        // A missing key gives NaN.
        public double GetNumber(string key) {
            JSONValue value = Get(key);
            return value == null ? double.NaN : value.Number;
        }

        // A missing key gives 0.
        public long GetLong(string key) {
            JSONValue value = Get(key);
            return value == null ? 0 : value.Long;
        }

        public bool GetBoolean(string key) {
            JSONValue value = Get(key);
            return value != null && value.Boolean;
        }

        public JsonObject GetObject(string key) {
            JSONValue value = Get(key);
            return value == null ? null : value.Obj;
        }

        public JSONArray GetArray(string key) {
            JSONValue value = Get(key);
            return value == null ? null : value.Array;
        }

        public IEnumerator<KeyValuePair<string, JSONValue>> GetEnumerator() {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public override string ToString() {
            return JsonText.Write(w => WriteTo(w));
        }

        internal void WriteTo(Utf8JsonWriter w) {
            w.WriteStartObject();
            foreach (var pair in values) {
                w.WritePropertyName(pair.Key);
                if (pair.Value == null) w.WriteNullValue();
                else pair.Value.WriteTo(w);
            }
            w.WriteEndObject();
        }

        // The JSON object in the text (comments such as the saves' "/*json*/" prefix are skipped),
        // or null when the text is empty, not JSON, or not an object.
        public static JsonObject Parse(string text) {
            if (string.IsNullOrEmpty(text)) return null;
            try {
                var r = new Utf8JsonReader(Encoding.UTF8.GetBytes(text), JsonText.ReaderOptions);
                if (!r.Read() || r.TokenType != JsonTokenType.StartObject) return null;
                JsonObject result = Read(ref r);
                return r.Read() ? null : result;
            } catch (JsonException) {
                return null;
            } catch (InvalidOperationException) {
                return null;
            }
        }

        internal static JsonObject Read(ref Utf8JsonReader r) {
            var obj = new JsonObject();
            while (r.Read() && r.TokenType != JsonTokenType.EndObject) {
                string key = r.GetString();
                r.Read();
                obj.Add(key, JSONValue.Read(ref r));
            }
            return obj;
        }

        // JSON text of a plain value: strings, numbers, booleans, dictionaries, lists and the JSON types.
        public static string Serialize(object value) {
            return JsonText.Write(w => WritePlain(w, value));
        }

        private static void WritePlain(Utf8JsonWriter w, object value) {
            if (value == null) { w.WriteNullValue(); return; }
            if (value is JSONValue) { ((JSONValue)value).WriteTo(w); return; }
            if (value is JsonObject) { ((JsonObject)value).WriteTo(w); return; }
            if (value is JSONArray) { ((JSONArray)value).WriteTo(w); return; }
            if (value is string || value is char || value is Enum) { w.WriteStringValue(value.ToString()); return; }
            if (value is bool) { w.WriteBooleanValue((bool)value); return; }
            if (value is float || value is double || value is decimal) { ((JSONValue)Convert.ToDouble(value)).WriteTo(w); return; }
            if (value is IConvertible) { w.WriteNumberValue(Convert.ToInt64(value)); return; }
            var dictionary = value as IDictionary;
            if (dictionary != null) {
                w.WriteStartObject();
                foreach (DictionaryEntry entry in dictionary) {
                    w.WritePropertyName(entry.Key.ToString());
                    WritePlain(w, entry.Value);
                }
                w.WriteEndObject();
                return;
            }
            var list = value as IEnumerable;
            if (list != null) {
                w.WriteStartArray();
                foreach (object item in list) WritePlain(w, item);
                w.WriteEndArray();
                return;
            }
            w.WriteStringValue(value.ToString());
        }

        // Decodes a message text into the scripts' own type named by its "_t" tag (through AutoJsonDecoder);
        // an array of messages becomes an array of their common type. Null for text that is not JSON.
        public static object Deserialize(string text) {
            if (string.IsNullOrEmpty(text)) return null;
            try {
                var r = new Utf8JsonReader(Encoding.UTF8.GetBytes(text), JsonText.ReaderOptions);
                if (!r.Read()) return null;
                return Decode(JSONValue.Read(ref r));
            } catch (JsonException) {
                return null;
            }
        }

        private static object Decode(JSONValue value) {
            if (value.Obj != null) return AutoJsonDecoder.DeserializeJson(value.Obj, value.Obj.GetString("_t"));
            if (value.Array == null) return null;
            var items = new List<object>();
            Type common = null;
            foreach (JSONValue item in value.Array) {
                object decoded = Decode(item);
                items.Add(decoded);
                if (decoded != null) common = common == null || common == decoded.GetType() ? decoded.GetType() : typeof(object);
            }
            Array result = Array.CreateInstance(common ?? typeof(object), items.Count);
            for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
            return result;
        }
    }
}
