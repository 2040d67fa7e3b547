using Boomlagoon.JSON;

/// <summary>
/// Log-in request carrying the sign-in service's data (base64 text) along with uid and auth type.
/// </summary>
public class AuthRequestWithData : AuthRequest
{
	public string data;

	public AuthRequestWithData() {}

	public AuthRequestWithData(string uid, string authType, string data) : base(uid, authType)
	{
		this.data = data;
	}

	public static new AuthRequestWithData DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		AuthRequestWithData request = new AuthRequestWithData();
		request.ReadFields(source);
		request.data = source.GetString("data");
		return request;
	}

	public override JsonObject SerializeJson()
	{
		JsonObject json = base.SerializeJson();
		if (!string.IsNullOrEmpty(data)) json.Add("data", data);
		return json;
	}
}
