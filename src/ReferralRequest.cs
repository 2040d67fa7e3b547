/// <summary>
/// Request carrying a single uid to the integration/referral path; SerializeJson writes the "_t"
/// tag and the uid only when non-null, and DeserializeJson reads the uid back, returning null only
/// for a null source object.
/// </summary>
public class ReferralRequest : Request
{
	public ReferralRequest()
	{
	}

	public ReferralRequest(string uid)
	{
		this.uid = uid;
	}

	public static ReferralRequest Deserialize(string s)
	{
		return ReferralRequest.DeserializeJson(Boomlagoon.JSON.JsonObject.Parse(s));
	}

	public static ReferralRequest DeserializeJson(Boomlagoon.JSON.JsonObject source)
	{
		return (source != null) ? new ReferralRequest
		{
			uid = source.GetString("uid")
		} : null;
	}

	public override string Serialize()
	{
		return this.SerializeJson().ToString();
	}

	public Boomlagoon.JSON.JsonObject SerializeJson()
	{
		Boomlagoon.JSON.JsonObject jsonObject = new Boomlagoon.JSON.JsonObject();
		jsonObject.Add("_t", "ReferralRequest");
		if (this.uid != null)
		{
			jsonObject.Add("uid", this.uid);
		}
		return jsonObject;
	}

	public override string url
	{
		get
		{
			return "integration/referral";
		}
	}

	public string uid;
}
