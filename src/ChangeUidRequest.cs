/// <summary>
/// Request carrying a uid and a data string to the fixed path account/changeUid; SerializeJson
/// writes the "_t" tag plus each field that is non-null, and DeserializeJson copies both fields
/// back, returning null only when given a null object, so a round trip keeps null fields null.
/// </summary>
public class ChangeUidRequest : Request
{
	public ChangeUidRequest()
	{
	}

	public ChangeUidRequest(string uid, string data)
	{
		this.uid = uid;
		this.data = data;
	}

	public static ChangeUidRequest Deserialize(string s)
	{
		return ChangeUidRequest.DeserializeJson(Boomlagoon.JSON.JsonObject.Parse(s));
	}

	public static ChangeUidRequest DeserializeJson(Boomlagoon.JSON.JsonObject source)
	{
		return (source != null) ? new ChangeUidRequest
		{
			uid = source.GetString("uid"),
			data = source.GetString("data")
		} : null;
	}

	public override string Serialize()
	{
		return this.SerializeJson().ToString();
	}

	public Boomlagoon.JSON.JsonObject SerializeJson()
	{
		Boomlagoon.JSON.JsonObject jsonObject = new Boomlagoon.JSON.JsonObject();
		jsonObject.Add("_t", "ChangeUidRequest");
		if (this.uid != null)
		{
			jsonObject.Add("uid", this.uid);
		}
		if (this.data != null)
		{
			jsonObject.Add("data", this.data);
		}
		return jsonObject;
	}

	public override string url
	{
		get
		{
			return "account/changeUid";
		}
	}

	public string uid;

	public string data;
}
