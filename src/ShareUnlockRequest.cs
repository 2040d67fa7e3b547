/// <summary>
/// Request sending a source and data string to the integration/unlock path; the two-argument
/// constructor sets both, SerializeJson writes the "_t" tag and each non-null field, and
/// DeserializeJson reads both back, returning null only when its source object is null.
/// </summary>
public class ShareUnlockRequest : Request
{
	public ShareUnlockRequest()
	{
	}

	public ShareUnlockRequest(string newsource, string newdata)
	{
		this.source = newsource;
		this.data = newdata;
	}

	public static ShareUnlockRequest Deserialize(string s)
	{
		return ShareUnlockRequest.DeserializeJson(Boomlagoon.JSON.JsonObject.Parse(s));
	}

	public static ShareUnlockRequest DeserializeJson(Boomlagoon.JSON.JsonObject source)
	{
		return (source != null) ? new ShareUnlockRequest
		{
			source = source.GetString("source"),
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
		jsonObject.Add("_t", "ShareUnlockRequest");
		if (this.source != null)
		{
			jsonObject.Add("source", this.source);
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
			return "integration/unlock";
		}
	}

	public string source;

	public string data;
}
