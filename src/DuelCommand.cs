using Boomlagoon.JSON;

/// <summary>
/// Ping command telling the client that a duel invitation waits: it fetches the invitation and
/// shows its notice. Once the invited friend has accepted, it starts the inviter's side of the duel.
/// </summary>
public class DuelCommand : PingCommand
{
	public bool accepted;

	public static DuelCommand DeserializeJson(JsonObject source)
	{
		if (source == null) return null;
		return new DuelCommand { accepted = source.GetBoolean("accepted") };
	}

	public override void DoCommand()
	{
		if (!Session.IntegrationServiceExists()) return;
		if (accepted)
		{
			Session.IntegrationService.StartDuel(GuiBase.duelFriendUid);
			GuiBase.SetDuelFriendUid(null);
			return;
		}
		Session.IntegrationService.GetDuelInvite(invite =>
		{
			if (invite != null && !string.IsNullOrEmpty(invite.uid))
			{
				GuiBase.SetDuelInvitationFriendUid(invite.uid);
			}
		});
	}
}
