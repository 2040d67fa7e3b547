/*
 * Reports the end of a level to game/lvlDone, with the level number, its Campaign and whether it
 * was won, converting that report to and from JSON tagged "LevelDoneRequest".
 */
using System;
using System.Text;
using Boomlagoon.JSON;

public class LevelDoneRequest : Request
{
	public int level;
	public Campaign campaign;
	public bool win;

	public LevelDoneRequest() {}

	public LevelDoneRequest(int level, Campaign campaign, bool win)
	{
		this.level = level;
		this.campaign = campaign;
		this.win = win;
	}

	public static LevelDoneRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	public static LevelDoneRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		var levelDone = new LevelDoneRequest();
		levelDone.level = (int)source.GetLong("level");
		// Campaign.None is the fallback, kept when the decoded text is empty or does not parse.
		levelDone.campaign = Campaign.None;
		try
		{
			// Decoding and Enum.Parse share one try, so an exception from either is logged rather
			// than thrown, and the rest of the fields are still read.
			string val = Utils.DecodeEncodedNonAsciiCharacters(source.GetString("campaign"));
			if (val != string.Empty)
			levelDone.campaign = (Campaign)Enum.Parse(typeof(Campaign), val);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Enum parse error " + e);
		}
		levelDone.win = source.GetBoolean("win");
		return levelDone;
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"LevelDoneRequest");
		if(level != 0) json.Add("level", (long)level);
		// The campaign is always written by enum name, None included, after passing through
		// Utils.EncodeNonAsciiCharacters.
		json.Add("campaign", Utils.EncodeNonAsciiCharacters(campaign.ToString()));
		// Only a win is written; a loss leaves the "win" key out.
		if(win != false) json.Add("win", win);
		return json;
	}

	public override string url { get { return "game/lvlDone"; } }

}
