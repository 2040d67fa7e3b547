/// <summary>
/// Clone creates a SessionPlayer, sets it up for the given campaign, then merges this object into
/// it, in that order.
/// </summary>
public class InitialProgress
{
	public Race Race;

	public MonsterKind HeroMonster;

	public SessionProgress SessionProgress = new SessionProgress();

	public SessionPlayer Clone(Campaign campaign)
	{
		SessionPlayer sessionPlayer = new SessionPlayer();
		sessionPlayer.SetupForCampaign(campaign);
		sessionPlayer.Merge(this);
		return sessionPlayer;
	}
}
