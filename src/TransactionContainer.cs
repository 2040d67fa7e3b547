/*
 * Holds the queue of transactions that have not yet been reported, and turns the whole queue into
 * one JSON string and back. Deserialize parses the text and rebuilds each entry through
 * Transaction.DeserializeJson. Serialize writes every entry, in queue order, under
 * "transactionQueue".
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// Wealth transactions not yet accepted by the server, kept in prefs until they are.
/// </summary>
public class TransactionContainer
{
	public List<Transaction> transactionQueue = new List<Transaction>();

	public TransactionContainer() {}

	public int GetUnreportedTransactionsCount()
	{
		return transactionQueue.Count;
	}

	public static TransactionContainer Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}

	public static TransactionContainer DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		TransactionContainer container = new TransactionContainer();
		// If the "transactionQueue" array is missing, the result is an empty container rather than
		// null.
		JSONArray array = source.GetArray("transactionQueue");
		if (array != null)
		{
			foreach (JSONValue item in array)
			{
				// An item that is not an object has a null Obj, so DeserializeJson returns null
				// for it and that entry is skipped. A damaged entry is therefore lost rather than
				// stopping the load.
				Transaction transaction = Transaction.DeserializeJson(item.Obj);
				if (transaction != null) container.transactionQueue.Add(transaction);
			}
		}
		return container;
	}

	public string Serialize()
	{
		return SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"TransactionContainer");
		JSONArray array = new JSONArray();
		// Entries are written in list order, so a save followed by a load keeps the queue order.
		foreach (Transaction transaction in transactionQueue)
		{
			array.Add(transaction.SerializeJson());
		}
		json.Add("transactionQueue", array);
		return json;
	}
}
