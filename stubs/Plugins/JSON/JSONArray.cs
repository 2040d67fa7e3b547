// Stand-in for the Boomlagoon JSON plug-in's JSONArray (not the plug-in): a list of JSON values.
using System.Collections;
using System.Collections.Generic;
using System.Text.Json;

namespace Boomlagoon.JSON
{
    public class JSONArray : IEnumerable<JSONValue>
    {
        private readonly List<JSONValue> values = new List<JSONValue>();

        public void Add(JSONValue value) {
            values.Add(value);
        }

        public IEnumerator<JSONValue> GetEnumerator() {
            return values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return GetEnumerator();
        }

        public override string ToString() {
            return JsonText.Write(w => WriteTo(w));
        }

        internal void WriteTo(Utf8JsonWriter w) {
            w.WriteStartArray();
            foreach (JSONValue value in values) {
                if (value == null) w.WriteNullValue();
                else value.WriteTo(w);
            }
            w.WriteEndArray();
        }

        internal static JSONArray Read(ref Utf8JsonReader r) {
            var array = new JSONArray();
            while (r.Read() && r.TokenType != JsonTokenType.EndArray) {
                array.Add(JSONValue.Read(ref r));
            }
            return array;
        }
    }
}
