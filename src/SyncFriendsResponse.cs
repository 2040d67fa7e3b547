/// <summary>
/// Carries a friend's uid, name and photo from a friend sync.
/// </summary>
public class SyncFriendsResponse
{
    public string uid;
    public string name;
    public string photo;
}
