/// <summary>
/// Holds two strings, DateTime and Device, both null until assigned.
/// </summary>
public class SaveNiceDescription
{
	public string DateTime;
	public string Device;
}
