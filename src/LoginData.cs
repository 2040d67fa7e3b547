using System.Collections.Generic;

/// <summary>
/// What the last log-in brought: pending bonuses, the server's message and when gifts may be sent
/// again. Built from the LoginToken reply; with no reply (not logged in) it is empty and no gifts can
/// be sent.
/// </summary>
public class LoginData
{
	public List<BonusResponse> bonuses = new List<BonusResponse>();
	public string message;
	public Timer giftTimer;
	private readonly bool loggedIn;

	public LoginData(LoginToken loginToken)
	{
		if (loginToken == null) return;
		loggedIn = true;
		if (loginToken.bonuses != null)
		{
			foreach (BonusResponse bonus in loginToken.bonuses)
			{
				if (bonus != null) bonuses.Add(bonus);
			}
		}
		message = loginToken.message;
		if (loginToken.giftAfter > 0)
		{
			giftTimer = new Timer(loginToken.giftAfter);
		}
	}

	public bool CanGiftsBeSentNow
	{
		get { return loggedIn && (giftTimer == null || giftTimer.IsEnded()); }
	}
}
