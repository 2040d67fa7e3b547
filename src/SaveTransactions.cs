/*
 * Keeps a list of save transactions in PlayerPrefs as JSON. Create loads it once, StartTransaction
 * appends, trims and writes it back, and HasHash checks a hash against the stored local hashes.
 */
using System;
using System.Collections.Generic;
using Boomlagoon.JSON;
using UnityEngine;

/// <summary>
/// The saves this client uploaded (the newest MaxCount), kept in prefs across runs, so a save hash
/// found on the server can be recognized as one of ours.
/// </summary>
public class SaveTransactions
{
	private const string PrefsKey = "saveTransactions";
	private const int MaxCount = 50;

	public List<SaveTransaction> transactions = new List<SaveTransaction>();

	public static SaveTransactions Create()
	{
		SaveTransactions result = null;
		// Missing prefs, empty text or a parse that throws all end in an empty list; a thrown
		// parse also logs a warning.
		string text = PlayerPrefs.GetString(PrefsKey, string.Empty);
		if (!string.IsNullOrEmpty(text))
		{
			try
			{
				result = DeserializeJson(JsonObject.Parse(text));
			}
			catch (Exception e)
			{
				Debug.LogWarning("Cannot read save transactions: " + e);
			}
		}
		return result ?? new SaveTransactions();
	}

	public void StartTransaction(SaveTransaction transaction)
	{
		transactions.Add(transaction);
		// The oldest entries sit at index 0: with 50 stored, adding one makes 51, and the first
		// entry is dropped to leave 50.
		while (transactions.Count > MaxCount)
		{
			transactions.RemoveAt(0);
		}
		// The list is written and saved on every call, so it persists even if the app closes right
		// after this call.
		PlayerPrefs.SetString(PrefsKey, SerializeJson().ToString());
		PlayerPrefs.Save();
	}

	public bool HasHash(string hash)
	{
		// A null or empty hash never matches, even against a transaction whose hash is empty.
		if (string.IsNullOrEmpty(hash)) return false;
		foreach (SaveTransaction transaction in transactions)
		{
			if (transaction.LocalSaveHash == hash) return true;
		}
		return false;
	}

	public void LogTransactions()
	{
		Debug.Log("SAVE: " + transactions.Count + " save transactions");
		foreach (SaveTransaction transaction in transactions)
		{
			Debug.Log("SAVE: " + transaction);
		}
	}

	public static SaveTransactions DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		SaveTransactions result = new SaveTransactions();
		JSONArray array = source.GetArray("transactions");
		// Items that SaveTransaction.DeserializeJson turns into null are skipped, and the MaxCount
		// cap is only applied on the next StartTransaction.
		if (array != null)
		{
			foreach (JSONValue item in array)
			{
				SaveTransaction transaction = SaveTransaction.DeserializeJson(item.Obj);
				if (transaction != null) result.transactions.Add(transaction);
			}
		}
		return result;
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"SaveTransactions");
		JSONArray array = new JSONArray();
		foreach (SaveTransaction transaction in transactions)
		{
			array.Add(transaction.SerializeJson());
		}
		json.Add("transactions", array);
		return json;
	}
}
