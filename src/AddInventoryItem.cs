/*
 * Packs a numeric item id for the wealth/addItem url and converts it to and from a JSON object
 * that carries the type name under "_t".
 */
using Boomlagoon.JSON;

public class AddInventoryItem: Request
{
	public int itemId;

	public AddInventoryItem() {}

	public static AddInventoryItem Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	public static AddInventoryItem DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new AddInventoryItem
		{
			itemId = (int)source.GetLong("itemId")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"AddInventoryItem");
		// Zero counts as unset, so an itemId of 0 is left out of the JSON.
		if(itemId != 0) json.Add("itemId", (long)itemId);
		return json;
	}

	public override string url { get { return "wealth/addItem"; } }
}
