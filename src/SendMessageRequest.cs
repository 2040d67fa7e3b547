/*
 * Posts a chat message to chat/send with its position, text, room and MsgType, converting the
 * request to and from JSON tagged "SendMessageRequest", with the type kept as its enum member
 * name.
 */
using System;
using System.Text;
using Boomlagoon.JSON;

public class SendMessageRequest : Request
{
	public int pos;
	public string msg;
	public string rmNm;
	public MsgType type;

	public SendMessageRequest() {}

	public SendMessageRequest(int pos, string msg, string rmNm, MsgType type)
	{
		this.pos = pos;
		this.msg = msg;
		this.rmNm = rmNm;
		this.type = type;
	}

	public static SendMessageRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	public static SendMessageRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		var sendMessageRequest = new SendMessageRequest();
		// pos is narrowed from long to int; msg and rmNm are read as strings.
		sendMessageRequest.pos = (int)source.GetLong("pos");
		sendMessageRequest.msg = source.GetString("msg");
		sendMessageRequest.rmNm = source.GetString("rmNm");
		// MsgType.Text is the fallback, kept when the decoded text is empty or does not parse.
		sendMessageRequest.type = MsgType.Text;
		try
		{
			// Decoding and Enum.Parse share one try, so an unknown or wrongly cased type name is
			// logged and the Text default kept instead of failing the whole read.
			string val = Utils.DecodeEncodedNonAsciiCharacters(source.GetString("type"));
			if (val != string.Empty)
			sendMessageRequest.type = (MsgType)Enum.Parse(typeof(MsgType), val);
		}
		catch (Exception e)
		{
			UnityEngine.Debug.LogError("Enum parse error " + e);
		}
		return sendMessageRequest;
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"SendMessageRequest");
		if(pos != 0) json.Add("pos", (long)pos);
		if(msg != null) json.Add("msg", msg);
		if(rmNm != null) json.Add("rmNm", rmNm);
		// The type is always written, Text included, by enum name after
		// Utils.EncodeNonAsciiCharacters.
		json.Add("type", Utils.EncodeNonAsciiCharacters(type.ToString()));
		return json;
	}

	public override string url { get { return "chat/send"; } }

}
