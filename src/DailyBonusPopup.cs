/*
 * Shows the daily login reward. SetBonus stores the bonus, shares it automatically when the
 * integration service asks for that, and shows either share or close buttons. It writes the reward
 * text, activates the matching icon and marks the calendar days. Earlier days get the normal style
 * and the current day the active style. Share sends the stored bonus as a manual share and closes.
 */
using System.Collections.Generic;

public class DailyBonusPopup : IngamePopup
{
    public List<TextureStates> Days;
    public UILabel HeaderLabel;
    public UILabel RewardLabel;
    public UnityEngine.GameObject GoldIcon;
    public UnityEngine.GameObject RubyIcon;
    public UnityEngine.GameObject ArtIcon;
    public UnityEngine.GameObject ShareButtons;
    public UnityEngine.GameObject CloseButtons;

    private BonusResponse bonus;

    public void Share()
    {
        ShareAction(false);
        Close();
    }

    /// <summary>
    /// The flag tells the integration service whether the share was automatic or requested by the
    /// player.
    /// </summary>
    private void ShareAction(bool automatic)
    {
        Session.IntegrationService.ShareBonus(bonus, automatic);
    }

    internal void SetBonus(BonusResponse newbonus)
    {
        this.bonus = newbonus;
        if (Session.IntegrationService.AutoShare())
        {
            ShareAction(true);
        }
        if (Session.IntegrationService.CanShare())
        {
            NGUITools.SetActive(ShareButtons, true);
            NGUITools.SetActive(CloseButtons, false);
        }
        else
        {
            NGUITools.SetActive(ShareButtons, false);
            NGUITools.SetActive(CloseButtons, true);
        }
        // Reward types other than rubies, gold and item leave the label text unchanged and show no
        // icon.
        switch (bonus.rewardType)
        {
            case RewardType.RUBIES:
                RewardLabel.text = bonus.amount + " [ruby]";
                NGUITools.SetActive(RubyIcon, true);
                break;
            case RewardType.GOLD:
                RewardLabel.text = bonus.amount + " [gold]";
                NGUITools.SetActive(GoldIcon, true);
                break;
            case RewardType.ITEM:
                RewardLabel.text = Localization.Get(bonus.name);
                NGUITools.SetActive(ArtIcon, true);
                break;
        }
        // Wraps the day index into the calendar and writes it back into the bonus: with 7 days,
        // day 9 becomes 2, the header shows day 3, days 0 and 1 are normal and day 2 is active. An
        // empty Days list throws DivideByZeroException here.
        bonus.day = bonus.day % Days.Count;
        HeaderLabel.text = string.Format(Localization.Get("DailyCongratsDescrLong"), bonus.day + 1);
        for (int i = 0; i < bonus.day; i++)
        {
            if (Days.Count > i)
            {
                SetNormalDay(Days[i]);
            }
        }
        if (Days.Count > bonus.day)
        {
            SetActiveDay(Days[bonus.day]);
        }
    }

    /// <summary>
    /// Active style: active texture state plus a pale yellow label with an orange, partly
    /// transparent outline.
    /// </summary>
    private void SetActiveDay(TextureStates day)
    {
        UnityEngine.Transform transform = day.transform;
        day.SetState(WidgetState.Active, true);
        if (transform.FindChild("Label") != null)
        {
            UILabel label = transform.FindChild("Label").GetComponent<UILabel>();
            label.color = NGUIText.ParseColor("FFFDC3", 0);
            label.effectColor = new UnityEngine.Color(1f, 0.64f, 0f, 0.28f);
        }
    }

    /// <summary>
    /// Normal style: normal texture state plus a pale cyan label with a blue, partly transparent
    /// outline.
    /// </summary>
    private void SetNormalDay(TextureStates day)
    {
        UnityEngine.Transform transform = day.transform;
        day.SetState(WidgetState.Normal, true);
        if (transform.FindChild("Label") != null)
        {
            UILabel label = transform.FindChild("Label").GetComponent<UILabel>();
            label.color = NGUIText.ParseColor("C3FFFC", 0);
            label.effectColor = new UnityEngine.Color(0.0f, 0.79f, 1f, 0.28f);
        }
    }
}
