using System;
using Boomlagoon.JSON;

/// <summary>
/// Which partner account this device last logged in with (kept in prefs as "auth_info").
/// </summary>
public class AuthorizationInfo
{
	public string uid;
	public string auth;

	public AuthorizationInfo() {}

	public AuthorizationInfo(string uid, string auth)
	{
		this.uid = uid;
		this.auth = auth;
	}

	/// <summary>
	/// The partner named by auth, case-insensitive ("FACEBOOK" is Facebook). An unknown name gives
	/// the current partner, so it never causes a switch.
	/// </summary>
	public PartnerKind GetPartnerKind()
	{
		if (!string.IsNullOrEmpty(auth))
		{
			foreach (PartnerKind kind in Enum.GetValues(typeof(PartnerKind)))
			{
				if (string.Equals(kind.ToString(), auth, StringComparison.OrdinalIgnoreCase)) return kind;
			}
		}
		return PartnerSetup.Partner;
	}

	public static AuthorizationInfo Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}

	public static AuthorizationInfo DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new AuthorizationInfo(source.GetString("uid"), source.GetString("auth"));
	}

	public string Serialize()
	{
		return SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"AuthorizationInfo");
		if (uid != null) json.Add("uid", uid);
		if (auth != null) json.Add("auth", auth);
		return json;
	}
}
