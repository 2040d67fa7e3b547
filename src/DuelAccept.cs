/*
 * Sends a protocol number to integration/duel/accept, converting it to and from JSON tagged
 * "DuelAccept" under "_t".
 */
using Boomlagoon.JSON;

public class DuelAccept : Request
{
	public int protocol;

	public DuelAccept() {}

	public DuelAccept(int protocol)
	{
		this.protocol = protocol;
	}

	public static DuelAccept Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// The protocol value is read as a long and narrowed to int.
	/// </summary>
	public static DuelAccept DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new DuelAccept
		{ 
			protocol = (int)source.GetLong("protocol")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"DuelAccept");
		// A protocol of 0 is treated as unset and not written.
		if(protocol != 0) json.Add("protocol", (long)protocol);
		return json;
	}

	public override string url { get { return "integration/duel/accept"; } }

}
