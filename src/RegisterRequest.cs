/*
 * Holds an email and password for account/register and converts them to and from JSON tagged
 * "RegisterRequest".
 */
using System.Text;
using Boomlagoon.JSON;

public class RegisterRequest : Request
{
	public string email;
	public string password;

	public RegisterRequest() {}

	/// <summary>
	/// The username argument is stored in email, which is also the JSON key it is sent under.
	/// </summary>
	public RegisterRequest(string username, string pass)
	{
		email = username;
		password = pass;
	}

	public static RegisterRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// Both fields are read as strings from their keys.
	/// </summary>
	public static RegisterRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new RegisterRequest
		{ 
			email = source.GetString("email"), 
			password = source.GetString("password")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"RegisterRequest");
		// A null email or password is left out of the JSON.
		if(email != null) json.Add("email", email);
		if(password != null) json.Add("password", password);
		return json;
	}

	public override string url { get { return "account/register"; } }

}
