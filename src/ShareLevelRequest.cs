/// <summary>
/// Request that shares a level number with a source and data string to the integration/shareLevel
/// path; SerializeJson writes the "_t" tag, the level widened to long unless it is 0, and each
/// non-null string, while DeserializeJson casts the level back to int, truncating values outside
/// int range.
/// </summary>
public class ShareLevelRequest : Request
{
	public ShareLevelRequest()
	{
	}

	public ShareLevelRequest(int level, string source, string data)
	{
		this.level = level;
		this.source = source;
		this.data = data;
	}

	public static ShareLevelRequest Deserialize(string s)
	{
		return ShareLevelRequest.DeserializeJson(Boomlagoon.JSON.JsonObject.Parse(s));
	}

	public static ShareLevelRequest DeserializeJson(Boomlagoon.JSON.JsonObject source)
	{
		return (source != null) ? new ShareLevelRequest
		{
			level = (int)source.GetLong("level"),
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
		jsonObject.Add("_t", "ShareLevelRequest");
		if (this.level != 0)
		{
			jsonObject.Add("level", (long)this.level);
		}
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
			return "integration/shareLevel";
		}
	}

	public int level;

	public string source;

	public string data;
}
