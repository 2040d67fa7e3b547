/*
 * Holds two save hashes and converts them to and from a JSON object tagged with "_t" set to the
 * class name.
 */
using Boomlagoon.JSON;

/// <summary>
/// Hash of the local save and the last server save hash this client saw.
/// </summary>
public class SaveProgressState
{
	public string localSaveHash;
	public string remoteSaveHash;

	public SaveProgressState() {}

	public static SaveProgressState Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}

	public static SaveProgressState DeserializeJson(JsonObject source)
	{
		// A null object gives null, and Deserialize passes that null on to its caller.
		if (source == null) return null;
		return new SaveProgressState
		{
			localSaveHash = source.GetString("localSaveHash"),
			remoteSaveHash = source.GetString("remoteSaveHash")
		};
	}

	public string Serialize()
	{
		return SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"SaveProgressState");
		// A null hash is left out of the object instead of being written as a value.
		if (localSaveHash != null) json.Add("localSaveHash", localSaveHash);
		if (remoteSaveHash != null) json.Add("remoteSaveHash", remoteSaveHash);
		return json;
	}

	public override string ToString()
	{
		return string.Format("SaveProgressState: local {0}, remote {1}", localSaveHash, remoteSaveHash);
	}
}
