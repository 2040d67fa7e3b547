using Boomlagoon.JSON;

/// <summary>
/// One upload of a save to the server: the hash it had, the server hash it followed and why it was
/// made.
/// </summary>
public class SaveTransaction
{
	public string LocalSaveHash;
	public string RemoteSaveHash;
	public string LocalDescription;

	public static SaveTransaction DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new SaveTransaction
		{
			LocalSaveHash = source.GetString("LocalSaveHash"),
			RemoteSaveHash = source.GetString("RemoteSaveHash"),
			LocalDescription = source.GetString("LocalDescription")
		};
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"SaveTransaction");
		if (LocalSaveHash != null) json.Add("LocalSaveHash", LocalSaveHash);
		if (RemoteSaveHash != null) json.Add("RemoteSaveHash", RemoteSaveHash);
		if (LocalDescription != null) json.Add("LocalDescription", LocalDescription);
		return json;
	}

	public override string ToString()
	{
		return string.Format("SaveTransaction: {0} after {1} ({2})", LocalSaveHash, RemoteSaveHash, LocalDescription);
	}
}
