/*
 * Builds a friend list from the "friends" JSON array; a missing array gives an empty list, and
 * entries for which FriendInfo returns null are dropped.
 */
using System.Collections.Generic;
using Boomlagoon.JSON;

public class GetFriendsResponse
{
	public List<FriendInfo> friends = new List<FriendInfo>();

	public static GetFriendsResponse DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		GetFriendsResponse response = new GetFriendsResponse();
		JSONArray array = source.GetArray("friends");
		if (array != null)
		{
			foreach (JSONValue item in array)
			{
				FriendInfo friend = FriendInfo.DeserializeJson(item.Obj);
				if (friend != null) response.friends.Add(friend);
			}
		}
		return response;
	}
}
