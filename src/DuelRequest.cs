/*
 * Describes a duel request to integration/duel: whom to duel, the protocol version and this
 * machine's IP, converted to and from JSON tagged "DuelRequest".
 */
using System;
using System.Text;
using Boomlagoon.JSON;
using UnityEngine;

public class DuelRequest : Request
{
	public string uid;
	public int protocolVersion;
	public string ip;

	public DuelRequest() {}

	public DuelRequest(string uid, int protocolVersion)
	{
		this.uid = uid;
		this.protocolVersion = protocolVersion;
		// The IP is not a parameter; it is taken from Unity's Network.player at construction, so
		// the parameterless constructor leaves it null.
		this.ip = Network.player.ipAddress;
	}

	public static DuelRequest Deserialize(string s)
	{
		return DeserializeJson(JsonObject.Parse(s));
	}
	/// <summary>
	/// protocolVersion is narrowed from long to int; uid and ip are read as strings.
	/// </summary>
	public static DuelRequest DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new DuelRequest
		{ 
			uid = source.GetString("uid"), 
			protocolVersion = (int)source.GetLong("protocolVersion"), 
			ip = source.GetString("ip")
		};
	}

	public override string Serialize()
	{
		return SerializeJson().ToString();
	}
	public JsonObject SerializeJson()
	{
		JsonObject json = new JsonObject();
		json.Add("_t", (JSONValue)"DuelRequest");
		if(uid != null) json.Add("uid", uid);
		// Null strings and a zero protocolVersion are omitted from the JSON.
		if(protocolVersion != 0) json.Add("protocolVersion", (long)protocolVersion);
		if(ip != null) json.Add("ip", ip);
		return json;
	}

	public override string url { get { return "integration/duel"; } }

	/// <summary>
	/// Used for readable logs; fields that are null print as empty text.
	/// </summary>
	public override string ToString()
	{
		return String.Format("Uid: {0}, Protocol: {1}, IP: {2}", uid, protocolVersion, ip); 
	}

}
