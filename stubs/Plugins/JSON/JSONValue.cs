// Stand-in for the Boomlagoon JSON plug-in's JSONValue (not the plug-in): one JSON value of the kinds JSONValueType names.
using System;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONValue
    {
        // string, double, long, bool, JsonObject, JSONArray, or null for a JSON null.
        private readonly object value;

        public JSONValueType Type { get; private set; }

        public JSONValue(JsonObject obj) : this(obj, obj == null ? JSONValueType.Null : JSONValueType.Object) {
        }

        private JSONValue(object value, JSONValueType type) {
            this.value = value;
            Type = value == null ? JSONValueType.Null : type;
        }

        public string Str { get { return value as string; } }
        public JsonObject Obj { get { return value as JsonObject; } }
        public JSONArray Array { get { return value as JSONArray; } }

        public long Long {
            get {
                if (value is long) return (long)value;
                if (value is double) return (long)(double)value;
                return 0;
            }
        }

        internal double Number {
            get {
                if (value is double) return (double)value;
                if (value is long) return (long)value;
                return double.NaN;
            }
        }

        internal bool Boolean { get { return value is bool && (bool)value; } }

        public static implicit operator JSONValue(string s) { return new JSONValue(s, JSONValueType.String); }
        public static implicit operator JSONValue(double d) { return new JSONValue(d, JSONValueType.Number); }
        public static implicit operator JSONValue(long l) { return new JSONValue(l, JSONValueType.Long); }
        public static implicit operator JSONValue(bool b) { return new JSONValue(b, JSONValueType.Boolean); }
        public static implicit operator JSONValue(JsonObject o) { return new JSONValue(o); }
        public static implicit operator JSONValue(JSONArray a) { return new JSONValue(a, JSONValueType.Array); }

        public override string ToString() {
            return JsonText.Write(w => WriteTo(w));
        }

        internal void WriteTo(Utf8JsonWriter w) {
            switch (Type) {
                case JSONValueType.String: w.WriteStringValue((string)value); break;
                case JSONValueType.Long: w.WriteNumberValue((long)value); break;
                case JSONValueType.Number:
                    double d = (double)value;
                    // JSON has no NaN or infinity: they are written as null.
                    if (double.IsNaN(d) || double.IsInfinity(d)) w.WriteNullValue();
                    else w.WriteNumberValue(d);
                    break;
                case JSONValueType.Boolean: w.WriteBooleanValue((bool)value); break;
                case JSONValueType.Object: ((JsonObject)value).WriteTo(w); break;
                case JSONValueType.Array: ((JSONArray)value).WriteTo(w); break;
                default: w.WriteNullValue(); break;
            }
        }

        // Reads the value the reader stands on (the reader is moved past it).
        internal static JSONValue Read(ref Utf8JsonReader r) {
            switch (r.TokenType) {
                case JsonTokenType.String: return r.GetString();
                case JsonTokenType.Number:
                    long l;
                    if (r.TryGetInt64(out l)) return l;
                    return r.GetDouble();
                case JsonTokenType.True: return true;
                case JsonTokenType.False: return false;
                case JsonTokenType.StartObject: return JsonObject.Read(ref r);
                case JsonTokenType.StartArray: return JSONArray.Read(ref r);
                case JsonTokenType.Null: return new JSONValue(null, JSONValueType.Null);
                default: throw new JsonException("Unexpected token " + r.TokenType);
            }
        }
    }

    // Shared reader/writer settings of the JSON stand-in.
    internal static class JsonText
    {
        internal static readonly JsonReaderOptions ReaderOptions = new JsonReaderOptions {
            CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true
        };

        internal static string Write(Action<Utf8JsonWriter> write) {
            using (var stream = new MemoryStream()) {
                using (var w = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })) {
                    write(w);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }
}
