/*
 * Serializable holder for a list of string ids from a friends response.
 */
using System.Collections.Generic;

[System.Serializable]
public class OkFriendsResponse
{
	public List<string> uids;
}
