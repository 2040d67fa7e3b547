using Boomlagoon.JSON;

/// <summary>
/// Log-in request: uid and auth type name the account (a device id, a social id ...); email and
/// password, when set, are the stored e-mail log-in. The subclasses only add their data and tag.
/// </summary>
public class AuthRequest : Request
{
	public string uid;
	public string authType;
	public string email;
	public string password;

	public AuthRequest() {}

	public AuthRequest(string uid, string authType)
	{
		this.uid = uid;
		this.authType = authType;
	}

	public static AuthRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}

	public static AuthRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		AuthRequest request = new AuthRequest();
		request.ReadFields(source);
		return request;
	}

	protected void ReadFields(JsonObject source)
	{
		uid = source.GetString("uid");
		authType = source.GetString("authType");
		email = source.GetString("email");
		password = source.GetString("password");
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}

	/// <summary>
	/// "_t" is the runtime class name, so each subclass is tagged as itself.
	/// </summary>
	public virtual JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)GetType().Name);
		if (uid != null) json.Add("uid", uid);
		if (authType != null) json.Add("authType", authType);
		if (!string.IsNullOrEmpty(email)) json.Add("email", email);
		if (!string.IsNullOrEmpty(password)) json.Add("password", password);
		return json;
	}

	public override string url { get { return "auth/login"; } }

	public override string ToString()
	{
		return string.Format("{0}: uid {1}, auth {2}, email {3}", GetType().Name, uid, authType, email);
	}
}
