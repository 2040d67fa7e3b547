/*
 * A single wealth change that is sent to the server at "wealth/report" through the AbstractRequest
 * base, and that can also be turned into JSON and back for storage. The constructor records the
 * wealth kind and the transaction kind as enum names, along with the delta, the resulting balance
 * and a UTC timestamp. SerializeJson writes a "_t" tag and leaves out null strings, and
 * DeserializeJson reads those fields back.
 */
using System;
using System.Globalization;
using Boomlagoon.JSON;

/// <summary>
/// One change of the player's wealth, reported to the server (in a ReportTransactionsRequest) and
/// queued in prefs while it cannot be.
/// </summary>
public class Transaction : AbstractRequest
{
	public string type;
	public int delta;
	public int balance;
	public string txType;
	public string time;

	public Transaction() {}

	public Transaction(WealthType type, int delta, int balance, TransactionType txType)
	{
		this.type = type.ToString();
		this.delta = delta;
		this.balance = balance;
		this.txType = txType.ToString();
		// The "o" format with the invariant culture gives ISO 8601 round-trip text, with
		// fractional seconds and a trailing Z for UTC, regardless of the device's locale.
		time = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
	}

	public static Transaction DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		// Numbers are read as long and cast to int, so a stored value outside the int range wraps
		// instead of failing.
		return new Transaction
		{
			type = source.GetString("type"),
			delta = (int)source.GetLong("delta"),
			balance = (int)source.GetLong("balance"),
			txType = source.GetString("txType"),
			time = source.GetString("time")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		// The "_t" entry names the type, so the same tag is written with every transaction.
		json.Add("_t", (JSONValue)"Transaction");
		if (type != null) json.Add("type", type);
		json.Add("delta", (long)delta);
		json.Add("balance", (long)balance);
		if (txType != null) json.Add("txType", txType);
		if (time != null) json.Add("time", time);
		return json;
	}

	public override string url { get { return "wealth/report"; } }

	public override string ToString()
	{
		// The section format {1:+#;-#;0} shows a sign on every nonzero delta: 5 prints "+5", -3
		// prints "-3" and 0 prints "0".
		return string.Format("Transaction: {0} {1:+#;-#;0} = {2} ({3}) at {4}", type, delta, balance, txType, time);
	}
}
