/// <summary>
/// A request to the game server in flight: the HTTP request that carries it and the address it goes
/// to (kept for logs).
/// </summary>
public class WWWRequest
{
	public HTTP.Request www;
	public string url;

	public WWWRequest(HTTP.Request www, string url)
	{
		this.www = www;
		this.url = url;
	}

	public override string ToString()
	{
		return "WWWRequest " + url;
	}
}
