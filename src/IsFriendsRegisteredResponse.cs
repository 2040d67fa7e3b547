using System.Collections.Generic;
using Boomlagoon.JSON;

/// <summary>
/// The uids (of those asked about) that are registered, or online for the online query.
/// </summary>
public class IsFriendsRegisteredResponse
{
	public List<string> uids = new List<string>();

	public static IsFriendsRegisteredResponse DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		IsFriendsRegisteredResponse response = new IsFriendsRegisteredResponse();
		JSONArray array = source.GetArray("uids");
		if (array != null)
		{
			foreach (JSONValue item in array)
			{
				response.uids.Add(item.Str);
			}
		}
		return response;
	}
}
