/*
 * Sends a list of SyncFriend entries to the integration/syncFriends path, serializing each entry
 * through SyncFriend's own JSON methods inside a "friends" array under a "_t" tag.
 */
using System.Collections.Generic;

public class SyncFriendsRequest : Request
{
	public SyncFriendsRequest()
	{
	}

	public SyncFriendsRequest(List<SyncFriend> friends)
	{
		this.friends = friends;
	}

	public static SyncFriendsRequest Deserialize(string s)
	{
		return SyncFriendsRequest.DeserializeJson(Boomlagoon.JSON.JsonObject.Parse(s));
	}

	public static SyncFriendsRequest DeserializeJson(Boomlagoon.JSON.JsonObject source)
	{
		if (source == null)
		{
			return null;
		}
		SyncFriendsRequest syncFriendsRequest = new SyncFriendsRequest();
		Boomlagoon.JSON.JSONArray array = source.GetArray("friends");
		// Without a "friends" array the list stays null; an empty array gives an empty list, so
		// null and empty survive a round trip as distinct states.
		if (array != null)
		{
			syncFriendsRequest.friends = new List<SyncFriend>();
			foreach (Boomlagoon.JSON.JSONValue jsonvalue in array)
			{
				SyncFriend item = SyncFriend.DeserializeJson(jsonvalue.Obj);
				syncFriendsRequest.friends.Add(item);
			}
		}
		return syncFriendsRequest;
	}

	public override string Serialize()
	{
		return this.SerializeJson().ToString();
	}

	public Boomlagoon.JSON.JsonObject SerializeJson()
	{
		Boomlagoon.JSON.JsonObject jsonObject = new Boomlagoon.JSON.JsonObject();
		jsonObject.Add("_t", "SyncFriendsRequest");
		if (this.friends != null)
		{
			Boomlagoon.JSON.JSONArray jsonarray = new Boomlagoon.JSON.JSONArray();
			foreach (SyncFriend syncFriend in this.friends)
			{
				// Null entries become JSON nulls so the array keeps the list's length and order.
				if (syncFriend != null)
				{
					jsonarray.Add(syncFriend.SerializeJson());
				}
				else
				{
					jsonarray.Add(new Boomlagoon.JSON.JSONValue((Boomlagoon.JSON.JsonObject)null));
				}
			}
			jsonObject.Add("friends", jsonarray);
		}
		return jsonObject;
	}

	public override string url
	{
		get
		{
			return "integration/syncFriends";
		}
	}

	public List<SyncFriend> friends;
}
