/// <summary>
/// One entry of Session's on-screen error log.
/// </summary>
public class ErrorWithKind
{
	public string Message;
	public ErrorKind ErrorKind;
}
