/// <summary>
/// Log-in with the social network's user id and the user's data from it.
/// </summary>
public class FbAuthRequest : AuthRequestWithData
{
	public FbAuthRequest(string uid, string authType, string data) : base(uid, authType, data)
	{
	}
}
