/*
 * Asks chat/get for the messages of one room, starting at a position, and converts that request to
 * and from JSON tagged "GetChatRequest".
 */
using System.Text;
using Boomlagoon.JSON;

public class GetChatRequest : Request
{
	public int pos;
	public string rmNm;

	public GetChatRequest() {}

	/// <summary>
	/// lastPos is stored in pos and room in rmNm, the short names used as JSON keys.
	/// </summary>
	public GetChatRequest(int lastPos, string room)
	{
		pos = lastPos;
		rmNm = room;
	}

	public static GetChatRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	public static GetChatRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new GetChatRequest
		{ 
			pos = (int)source.GetLong("pos"), 
			rmNm = source.GetString("rmNm")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"GetChatRequest");
		// A position of 0 is treated as unset and left out, so a request from the start carries no
		// "pos" key.
		if(pos != 0) json.Add("pos", (long)pos);
		if(rmNm != null) json.Add("rmNm", rmNm);
		return json;
	}

	public override string url { get { return "chat/get"; } }

}
