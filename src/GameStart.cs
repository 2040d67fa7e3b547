public class GameStart : GameStat
{
	/// <summary>
	/// Unique device-id
	/// </summary>
	public string deviceId;

	/// <summary>
	/// Fills deviceId from GlobalSetup at the moment the stat is constructed, so it reflects the id
	/// set before loading is recorded.
	/// </summary>
	public GameStart() : base("game_loading")
	{
		deviceId = GlobalSetup.DeviceID;
	}
}
