/*
 * Holds a description, save hash, creation time and format number, converts them to and from
 * Boomlagoon JSON under a "_t" tag, omitting null strings and zero numbers, and formats them as
 * readable text.
 */
using Boomlagoon.JSON;

public class SaveLogInfo
{
	public SaveLogInfo()
	{
	}

	public static SaveLogInfo Deserialize(string s)
	{
		return SaveLogInfo.DeserializeJson(JsonObject.Parse(s));
	}

	public static SaveLogInfo DeserializeJson(JsonObject source)
	{
		return (source != null) ? new SaveLogInfo
		{
			description = source.GetString("description"),
			saveHash = source.GetString("saveHash"),
			createdAt = source.GetLong("createdAt"),
			format = (int)source.GetLong("format")
		} : null;
	}

	public string Serialize()
	{
		return this.SerializeJson().ToString();
	}

	public JsonObject SerializeJson()
	{
		JsonObject jsonObject = new JsonObject();
		jsonObject.Add("_t", "SaveLogInfo");
		if (this.description != null)
		{
			jsonObject.Add("description", this.description);
		}
		if (this.saveHash != null)
		{
			jsonObject.Add("saveHash", this.saveHash);
		}
		// createdAt is a long and is written without narrowing; format is widened to long here and
		// cast back to int in DeserializeJson, truncating values beyond int range.
		if (this.createdAt != 0L)
		{
			jsonObject.Add("createdAt", this.createdAt);
		}
		if (this.format != 0)
		{
			jsonObject.Add("format", (long)this.format);
		}
		return jsonObject;
	}

	public override string ToString()
	{
		// Null strings print as empty text in the formatted output.
		return string.Format("Description: {0}, SaveHash: {1}, CreatedAt: {2}, Format: {3}", new object[]
		{
			this.description,
			this.saveHash,
			this.createdAt,
			this.format
		});
	}

	public string description;

	public string saveHash;

	public long createdAt;

	public int format;
}
