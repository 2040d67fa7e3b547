/*
 * Uploads a save to the save url: a data string, a description, the current and last save hashes
 * and a format number, converted to and from JSON tagged "SaveProgressRequest".
 */
using System.Text;
using Boomlagoon.JSON;

public class SaveProgressRequest : Request
{
	public string data;
	public string desc;
	public string currentSaveHash;
	public string lastSaveHash;
	public int format;

	public SaveProgressRequest() {}

	public static SaveProgressRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// Returns null for a null object; string fields are read as they are, and format is narrowed
	/// from long to int.
	/// </summary>
	public static SaveProgressRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new SaveProgressRequest
		{ 
			data = source.GetString("data"), 
			desc = source.GetString("desc"), 
			currentSaveHash = source.GetString("currentSaveHash"), 
			lastSaveHash = source.GetString("lastSaveHash"), 
			format = (int)source.GetLong("format")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"SaveProgressRequest");
		// Each null string is left out, so only the fields that were set reach the JSON.
		if(data != null) json.Add("data", data);
		if(desc != null) json.Add("desc", desc);
		if(currentSaveHash != null) json.Add("currentSaveHash", currentSaveHash);
		if(lastSaveHash != null) json.Add("lastSaveHash", lastSaveHash);
		// A format of 0 is treated as unset and not written.
		if(format != 0) json.Add("format", (long)format);
		return json;
	}

	public override string url { get { return "save"; } }

}
