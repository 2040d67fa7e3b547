// Stand-in for the JSON.JsonDecode helper the Facebook/UC plug-in code calls (not that library): JSON text to
// Hashtable (objects), ArrayList (arrays), string, bool, numbers and null.
using System;
using System.Collections;
using System.Text;
using System.Text.Json;

public static class JSON
{
    // Null when the text is not JSON. Whole numbers come back as int (or long when too big for int), so callers
    // can unbox them as `(int)table["code"]`; other numbers as double.
    public static object JsonDecode(string text) {
        if (string.IsNullOrEmpty(text)) return null;
        try {
            var r = new Utf8JsonReader(Encoding.UTF8.GetBytes(text), new JsonReaderOptions { CommentHandling = JsonCommentHandling.Skip });
            if (!r.Read()) return null;
            return ReadValue(ref r);
        } catch (JsonException) {
            return null;
        }
    }

    private static object ReadValue(ref Utf8JsonReader r) {
        switch (r.TokenType) {
            case JsonTokenType.StartObject:
                var table = new Hashtable();
                while (r.Read() && r.TokenType != JsonTokenType.EndObject) {
                    string key = r.GetString();
                    r.Read();
                    table[key] = ReadValue(ref r);
                }
                return table;
            case JsonTokenType.StartArray:
                var list = new ArrayList();
                while (r.Read() && r.TokenType != JsonTokenType.EndArray) list.Add(ReadValue(ref r));
                return list;
            case JsonTokenType.String: return r.GetString();
            case JsonTokenType.Number:
                int i;
                long l;
                if (r.TryGetInt32(out i)) return i;
                if (r.TryGetInt64(out l)) return l;
                return r.GetDouble();
            case JsonTokenType.True: return true;
            case JsonTokenType.False: return false;
            default: return null;
        }
    }
}
