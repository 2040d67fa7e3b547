/*
 * Sends the player's own profile (name, photo, gender, age and language) to
 * integration/syncMyInfo, converting it to and from JSON tagged "SyncMyInfoRequest".
 */
using System.Text;
using Boomlagoon.JSON;

public class SyncMyInfoRequest : Request
{
	public string name;
	public string photo;
	public string gender;
	public int age;
	public string lang;

	public SyncMyInfoRequest() {}

	public SyncMyInfoRequest(string name, string photo, string gender, int age, string lang)
	{
		this.name = name;
		this.photo = photo;
		this.gender = gender;
		this.age = age;
		this.lang = lang;
	}

	public static SyncMyInfoRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// Strings are read as they are; age is narrowed from long to int.
	/// </summary>
	public static SyncMyInfoRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new SyncMyInfoRequest
		{ 
			name = source.GetString("name"), 
			photo = source.GetString("photo"), 
			gender = source.GetString("gender"), 
			age = (int)source.GetLong("age"), 
			lang = source.GetString("lang")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"SyncMyInfoRequest");
		// Null strings and an age of 0 are treated as unset and omitted, so a profile with no age
		// sends no "age" key.
		if(name != null) json.Add("name", name);
		if(photo != null) json.Add("photo", photo);
		if(gender != null) json.Add("gender", gender);
		if(age != 0) json.Add("age", (long)age);
		if(lang != null) json.Add("lang", lang);
		return json;
	}

	public override string url { get { return "integration/syncMyInfo"; } }

}
