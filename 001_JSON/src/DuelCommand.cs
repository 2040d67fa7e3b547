using Boomlagoon.JSON;

/// <summary>
/// Ping command telling the client that a duel invitation waits: it fetches the invitation and
/// shows its notice.
/// </summary>
public class DuelCommand : PingCommand
{
	public static DuelCommand DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new DuelCommand();
	}

	public override void DoCommand()
	{
		if (!Session.IntegrationServiceExists()) return;
		Session.IntegrationService.GetDuelInvite(invite =>
		{
			if (invite != null && !string.IsNullOrEmpty(invite.uid))
			{
				GuiBase.SetDuelInvitationFriendUid(invite.uid);
			}
		});
	}
}
