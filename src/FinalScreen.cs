/*
 * Shows the campaign win screen and animates its parts in two stages. First the logo shrinks from
 * 12x to normal size over 0.5 s while its text fades in. When that scale tween finishes, three 1 s
 * tweens start: the main menu button slides in from the left, the logo rises, and the stats window
 * rises from below. The stats label names the completed campaign, and the menu button returns to
 * the MainMenu scene.
 */
using UnityEngine;

public class FinalScreen : Script
{
    public GameObject winScreenPrefab;

    internal Transform winScreen;

    private void Start()
    {
        GuiBase.CheckOrAddUIRoot();
        // An already assigned screen is reused; otherwise the prefab is instantiated under the
        // center panel.
        if (this.winScreen == null)
        {
            this.winScreen = NGUITools.AddChild(GuiBase.PanelCenter, this.winScreenPrefab).transform;
        }
        this.winScreen.localPosition = new Vector3(0f, 0f, 0f);
        this.winScreen.localRotation = Quaternion.Euler(0f, 0f, 0f);
        // The button starts one screen width to the left and the stats window one screen height
        // below, so the later tweens bring both into view.
        this.winScreen.FindChild("MainMenu").localPosition = new Vector3(-GuiBase.screenWidth, -290f, 30f);
        this.winScreen.FindChild("StatsWindow").localPosition = new Vector3(0f, -GuiBase.screenHeight, 0f);
        this.winScreen.FindChild("Logo").localPosition = new Vector3(0f, 0f, 0f);
        this.winScreen.FindChild("Logo").localScale = new Vector3(12f, 12f, 12f);
        float logoDuration = 0.5f;
        float logo2nd = 1f;
        TweenAlpha.Begin(this.winScreen.FindChild("Logo").FindChild("Text").gameObject, logoDuration, 1f).from = 0f;
        TweenScale tweenScale = TweenScale.Begin(this.winScreen.FindChild("Logo").gameObject, logoDuration, new Vector3(1f, 1f, 1f));
        tweenScale.method = UITweener.Method.EaseIn;
        EventDelegate.Set(tweenScale.onFinished, delegate
        {
            TweenPosition tweenPosition = TweenPosition.Begin(this.winScreen.FindChild("MainMenu").gameObject, logo2nd, new Vector3(0f, -290f, 30f));
            tweenPosition.method = UITweener.Method.EaseInOut;
            // UITweener.current is the logo scale tween that just finished, so this moves the logo
            // up to y 212.
            TweenPosition.Begin(UITweener.current.gameObject, logo2nd, new Vector3(0f, 212f, 0f)).method = UITweener.Method.EaseInOut;
            TweenPosition.Begin(this.winScreen.FindChild("StatsWindow").gameObject, logo2nd, new Vector3(0f, -25f, 0f)).method = UITweener.Method.EaseInOut;
        }, true);
        UILabel component = this.winScreen.FindChild("StatsWindow").FindChild("Label").GetComponent<UILabel>();
        if (Session.CurrentCampaignConfig != null)
        {
            // The localization key is the campaign name plus "Completed", so a campaign "Forest"
            // looks up "ForestCompleted". With no campaign config the label keeps its prefab text.
            component.text = Utils.LocalizeFormat(Session.CurrentCampaignConfig.Campaign + "Completed", new object[0]);
        }
        if (Session.CurrentCampaignConfig != null && Session.CurrentCampaignConfig.IsEndlessEnabled())
        {
            // [FFFF00] starts yellow NGUI color markup and [-] ends it.
            component.text = component.text + "\n[FFFF00]" + Localization.Get("EndlessModeUnlocked") + "[-]";
        }
        UIEventListener.Get(this.winScreen.FindChild("MainMenu").gameObject).onClick = delegate(GameObject go)
        {
            Session.LoadScene("MainMenu", false, null);
        };
    }
}
