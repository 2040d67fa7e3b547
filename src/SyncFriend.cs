/*
 * One friend's uid, names and photo, carried as a request that serializes itself to JSON for the
 * friend sync url.
 */
using Boomlagoon.JSON;

/// <summary>
/// One friend from the social network, sent to the server when the friend lists are synchronized.
/// </summary>
public class SyncFriend : AbstractRequest
{
	public string uid;
	public string name;
	public string photo;
	public string lastName;

	public SyncFriend() {}

	public SyncFriend(string uid, string name, string photo, string lastName)
	{
		this.uid = uid;
		this.name = name;
		this.photo = photo;
		this.lastName = lastName;
	}

	public static SyncFriend DeserializeJson(JsonObject source)
	{
		// A null source gives null rather than an empty friend.
		if (source == null) return null;
		return new SyncFriend(source.GetString("uid"), source.GetString("name"), source.GetString("photo"), source.GetString("lastName"));
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		// The type tag is always written first, and null fields are left out, so reading the
		// result back yields null for them.
		json.Add("_t", (JSONValue)"SyncFriend");
		if (uid != null) json.Add("uid", uid);
		if (name != null) json.Add("name", name);
		if (photo != null) json.Add("photo", photo);
		if (lastName != null) json.Add("lastName", lastName);
		return json;
	}

	public override string url { get { return "integration/syncFriends"; } }
}
