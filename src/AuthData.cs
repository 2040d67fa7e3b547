/// <summary>
/// Holds a login token and attaches it to requests as a loginToken header.
/// </summary>
public class AuthData
{
    internal string loginToken;

    public AuthData(string loginToken)
    {
        this.loginToken = loginToken;
    }

    internal void WrapRequest(Request request)
    {
        request.AddHeader("loginToken", loginToken);
    }
}
