/*
 * Wraps one bonus id for the bonus/report url and converts it to and from JSON tagged
 * "BonusRequest" under "_t".
 */
using System.Text;
using Boomlagoon.JSON;

public class BonusRequest : Request
{
	public string bonusId;

	public BonusRequest() {}

	public BonusRequest(string bonusId)
	{
		this.bonusId = bonusId;
	}

	public static BonusRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// Returns null for a null object; otherwise bonusId is read from the key of the same name.
	/// </summary>
	public static BonusRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new BonusRequest
		{ 
			bonusId = source.GetString("bonusId")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"BonusRequest");
		// A null bonusId is omitted, leaving only the "_t" tag in the output.
		if(bonusId != null) json.Add("bonusId", bonusId);
		return json;
	}

	public override string url { get { return "bonus/report"; } }

}
