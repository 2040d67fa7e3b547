/// <summary>
/// Payment request sent to the payment path with a type, source and language; the one-argument
/// constructor fills lang from Localization.language but leaves type null, so type is set only by
/// assignment or DeserializeJson. SerializeJson writes the "_t" tag and each non-null field, and
/// DeserializeJson reads all three back.
/// </summary>
public class InitPayment : Request
{
	public InitPayment()
	{
	}

	public InitPayment(string source)
	{
		this.source = source;
		this.lang = Localization.language;
	}

	public static InitPayment Deserialize(string s)
	{
		return InitPayment.DeserializeJson(Boomlagoon.JSON.JsonObject.Parse(s));
	}

	public static InitPayment DeserializeJson(Boomlagoon.JSON.JsonObject source)
	{
		return (source != null) ? new InitPayment
		{
			type = source.GetString("type"),
			source = source.GetString("source"),
			lang = source.GetString("lang")
		} : null;
	}

	public override string Serialize()
	{
		return this.SerializeJson().ToString();
	}

	public Boomlagoon.JSON.JsonObject SerializeJson()
	{
		Boomlagoon.JSON.JsonObject jsonObject = new Boomlagoon.JSON.JsonObject();
		jsonObject.Add("_t", "InitPayment");
		if (this.type != null)
		{
			jsonObject.Add("type", this.type);
		}
		if (this.source != null)
		{
			jsonObject.Add("source", this.source);
		}
		if (this.lang != null)
		{
			jsonObject.Add("lang", this.lang);
		}
		return jsonObject;
	}

	public override string url
	{
		get
		{
			return "payment";
		}
	}

	public string type;

	public string source;

	public string lang;
}
