/// <summary>
/// Log-in by device id (the uid).
/// </summary>
public class DeviceAuthRequest : AuthRequestWithData
{
	public DeviceAuthRequest(string deviceId, string authType, string data) : base(deviceId, authType, data)
	{
	}
}
