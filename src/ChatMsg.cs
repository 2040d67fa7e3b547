using System;
using Boomlagoon.JSON;

/// <summary>
/// One chat line: its position in the room (id), text, time in unix milliseconds and kind.
/// </summary>
public class ChatMsg
{
	public int id;
	public string text;
	public long time;
	public MsgType type;

	public static ChatMsg DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		ChatMsg msg = new ChatMsg
		{
			id = (int)source.GetLong("id"),
			text = source.GetString("text"),
			time = source.GetLong("time"),
			type = MsgType.Msg
		};
		string type = source.GetString("type");
		if (!string.IsNullOrEmpty(type))
		{
			try
			{
				msg.type = (MsgType)Enum.Parse(typeof(MsgType), type, true);
			}
			catch (ArgumentException)
			{
				msg.type = MsgType.Msg;
			}
		}
		return msg;
	}
}
