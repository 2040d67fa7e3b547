/*
 * Lists the hero's skills for the current campaign as buttons and offers to share the hero's
 * level. SetSessionPlayer has to run before ManualStart, since both the level label and the skill
 * loop read the session player. Only skills that SkillsSetup marks for display get a button.
 */
using UnityEngine;
using System.Collections.Generic;


public class SkillInfoPopup : IngamePopup
{
	public SkillSmallButton skillSmallButtonPrefab;
	public GameObject shareButton;
	public UILabel levelLabel;
	private SessionPlayer sessionPlayer;

    protected override void ManualStart()
	{
		int i = 0;

		foreach (KeyValuePair<SkillKind, SkillConfig> pair in SkillsSetup.GetSkillsForCampaign(sessionPlayer.CurrentCampaign))
		{
			if (SkillsSetup.ShowInUI(sessionPlayer, pair.Key))
			{
				SkillKind kind = pair.Key;
				var newSkill = NGUITools.AddChild(this.gameObject, skillSmallButtonPrefab.gameObject).GetComponent<SkillSmallButton>();
				newSkill.SetSessionPlayer(sessionPlayer);
				// i counts only shown skills, so positions stay contiguous. If the second of three
				// skills is hidden, the other two get 0 and 1.
				newSkill.SetPositionIndex(i);
				newSkill.SetSkillKind(kind);
				i++;
			}

		}

		if (shareButton != null)
		{
			// The share handler is wired only when sharing is possible; otherwise the button is
			// disabled.
			if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare())
			{
				UIEventListener.Get(shareButton.gameObject).onClick = delegate(GameObject go)
				{

					ShareAction();
				};
			}
			else
			{
				UIUtils.SetEnabled(shareButton.transform, false);
			}
		}
	}

	void ShareAction()
	{
		// Shares the level of the player's current hero monster.
		Session.IntegrationService.ShareLevelUp(sessionPlayer.HeroLevel[sessionPlayer.HeroMonster].GetValue(), false);
	}

    public void SetSessionPlayer(SessionPlayer player)
    {
        sessionPlayer = player;
        levelLabel.text = sessionPlayer.HeroLevel[sessionPlayer.HeroMonster].GetValue().ToString();
    }
}
