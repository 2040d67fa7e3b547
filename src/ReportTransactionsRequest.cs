using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// Reports wealth transactions to the server; they travel as the items of the array POST.
/// </summary>
public class ReportTransactionsRequest : Request
{
	public List<Transaction> transactions = new List<Transaction>();

	public ReportTransactionsRequest() {}

	public ReportTransactionsRequest(List<AbstractRequest> transactions)
	{
		foreach (AbstractRequest transaction in transactions)
		{
			Transaction item = transaction as Transaction;
			if (item != null) this.transactions.Add(item);
		}
	}

	public static ReportTransactionsRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		ReportTransactionsRequest request = new ReportTransactionsRequest();
		JSONArray array = source.GetArray("items");
		if (array != null)
		{
			foreach (JSONValue item in array)
			{
				Transaction transaction = Transaction.DeserializeJson(item.Obj);
				if (transaction != null) request.transactions.Add(transaction);
			}
		}
		return request;
	}

	/// <summary>
	/// The transactions themselves are added by WWWRequestEncoder.EncodeRequestWWWPostArray.
	/// </summary>
	public override string Serialize()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"ReportTransactionsRequest");
		return json.ToString();
	}

	public override string url { get { return "wealth/report"; } }
}
