using System;
using Boomlagoon.JSON;

/// <summary>
/// Error reply of the game server; WWWRequestEncoder throws it when a reply carries "_t":"Error".
/// The scripts compare <see cref="error"/> with fixed codes such as "NoSavesFound".
/// </summary>
public class Error : Exception
{
	public string error;
	public string description;

	public Error() {}

	public Error(string error, string description = null)
	{
		this.error = error;
		this.description = description;
	}

	public override string Message
	{
		get { return string.IsNullOrEmpty(description) ? error : error + ": " + description; }
	}

	public static Error Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}

	public static Error DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new Error(source.GetString("error"), source.GetString("description"));
	}

	public string Serialize()
	{
		return SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"Error");
		if (error != null) json.Add("error", error);
		if (description != null) json.Add("description", description);
		return json;
	}

	public override string ToString()
	{
		return "Error: " + Message;
	}
}
