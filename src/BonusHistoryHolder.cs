/*
 * Keeps named BonusHistory entries in a dictionary and converts them to and from a JSON object
 * whose "histories" member maps each name to a serialized history. Deserialization builds each
 * value with BonusHistory.DeserializeJson, and serialization calls each value's SerializeJson.
 * AddHistory and GetHistory read and write the same dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using Boomlagoon.JSON;


public class BonusHistoryHolder
{
    public Dictionary<string, BonusHistory> histories;

    /// <summary>
    /// The dictionary is created up front so AddHistory and GetHistory work on a fresh holder.
    /// </summary>
    public BonusHistoryHolder ()
	{
        histories = new Dictionary<string, BonusHistory>();
    }

    public static BonusHistoryHolder Deserialize(string s) {
        return DeserializeJson(JsonObject.Parse(s));
    }

    public static BonusHistoryHolder DeserializeJson(JsonObject source) {
        if (source == null) {
            return null;
        }
        BonusHistoryHolder obj = new BonusHistoryHolder();

        JsonObject jsonHistories = source.GetObject("histories");
        // histories stays empty when the key is missing.
        if (jsonHistories != null) {
            obj.histories = new Dictionary<string,BonusHistory>();
            foreach (KeyValuePair<string, JSONValue> keyValuehistories in jsonHistories) {
                string histories_key = keyValuehistories.Key;
                BonusHistory histories_value = BonusHistory.DeserializeJson(keyValuehistories.Value.Obj);
                obj.histories.Add(histories_key, histories_value);
            }
        }
        return obj;
    }
    

    public string Serialize () {
        return SerializeJson ().ToString ();
    }

    public JsonObject SerializeJson () {
        JsonObject jsonBonusHistoryHolder = new JsonObject();

        jsonBonusHistoryHolder.Add("_t", "BonusHistoryHolder");
        if (histories != null) {
            JsonObject jsonHistories = new JsonObject();
            foreach (KeyValuePair<string, BonusHistory> pair in histories) {
                // Null entries are skipped, so a name stored with a null history is gone after a
                // round trip.
                if (pair.Value != null) {
                    jsonHistories.Add(pair.Key.ToString(), pair.Value.SerializeJson());
                }
            }
            jsonBonusHistoryHolder.Add("histories", jsonHistories);
        }
        return jsonBonusHistoryHolder;
    }
    
	
    public void AddHistory(string name, BonusHistory history)
    {
        // The indexer overwrites an existing name instead of throwing, unlike Dictionary.Add.
        histories[name] = history;
    }


    public BonusHistory GetHistory(string name)
    {
        BonusHistory history;
        // A missing name leaves history at its default, so the method returns null rather than
        // throwing.
        histories.TryGetValue(name, out history);
        return history;
    }
}
