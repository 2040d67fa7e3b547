using Boomlagoon.JSON;

/// <summary>
/// Reply to InitPayment: the external page where the player pays. (Payment.cs holds the payment
/// interfaces, hence this file name.)
/// </summary>
public class Payment
{
	public string externalLink;

	public static Payment DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new Payment { externalLink = source.GetString("externalLink") };
	}
}
