/// <summary>
/// Field-less request for the wealth/info path; its JSON holds only the "_t" tag, and
/// DeserializeJson returns a fresh instance for any non-null object, ignoring its content, or null
/// for a null one.
/// </summary>
public class GetWealthRequest : Request
{
	public GetWealthRequest()
	{
	}

	public static GetWealthRequest Deserialize(string s)
	{
		return GetWealthRequest.DeserializeJson(Boomlagoon.JSON.JsonObject.Parse(s));
	}

	public static GetWealthRequest DeserializeJson(Boomlagoon.JSON.JsonObject source)
	{
		return (source != null) ? new GetWealthRequest
		{
		} : null;
	}

	public override string Serialize()
	{
		return this.SerializeJson().ToString();
	}

	public Boomlagoon.JSON.JsonObject SerializeJson()
	{
		Boomlagoon.JSON.JsonObject jsonObject = new Boomlagoon.JSON.JsonObject();
		jsonObject.Add("_t", "GetWealthRequest");
		return jsonObject;
	}

	public override string url
	{
		get
		{
			return "wealth/info";
		}
	}
}
