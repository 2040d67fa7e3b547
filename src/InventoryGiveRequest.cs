/*
 * Holds a string item id for the wealth/addItem url and converts it to and from JSON tagged
 * "InventoryGiveRequest".
 */
using System;
using System.Text;
using Boomlagoon.JSON;

public class InventoryGiveRequest: Request
{
	public string itemId;

	public InventoryGiveRequest() {}
	public InventoryGiveRequest(string itemId, DateTime? expireDate)
	{
		this.itemId = itemId;
	}

	public static InventoryGiveRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// itemId is read as a string.
	/// </summary>
	public static InventoryGiveRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new InventoryGiveRequest
		{
			itemId = source.GetString("itemId")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"InventoryGiveRequest");
		// A null itemId is omitted.
		if (itemId != null) json.Add("itemId", itemId);
		return json;
	}
	
	/// <summary>
	/// The url matches AddInventoryItem's, but this class sends itemId as a string and under a
	/// different "_t" tag.
	/// </summary>
	public override string url { get { return "wealth/addItem"; } }
}
