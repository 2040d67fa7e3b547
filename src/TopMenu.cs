/*
 * Controls the top navigation bar. ActivateMenu records which panel is open, returns all buttons
 * to their normal look, highlights the matching button and slides a lamp marker under it. The bar
 * also swaps the back-to-world and settings buttons, and routes the Escape action to whichever of
 * the two fits the current panel. currentPanelType keeps the enum's default value until
 * ActivateMenu is first called.
 */
using UnityEngine;



public class TopMenu : MonoBehaviour
{
    public TopMenuButton NetworkButton;
    public TopMenuButton TroopsButton;
    public TopMenuButton WeaponsButton;
    public TopMenuButton BuildingsButton;
    public TopMenuButton InventoryButton;
    public TopMenuButton ShopButton;
    public TopMenuButton LevelsButton;
    public TopMenuButton SkillsButton;

    public GameObject TopMenuButonLamp;
    public UIButton BackToWorld;
    public UIButton SettingTop;
    public UIButton SettingsButton;
    public UILabel freeSkillPoints;

    private WindowPanelUnlock.PanelType currentPanelType;

    private void VisuallyDisableAllbuttons()
    {
        NetworkButton.NormalDesign();
        TroopsButton.NormalDesign();
        WeaponsButton.NormalDesign();
        BuildingsButton.NormalDesign();
        InventoryButton.NormalDesign();
        ShopButton.NormalDesign();
        LevelsButton.NormalDesign();
        SkillsButton.NormalDesign();
    }

    void Start()
    {
    }

    /// <summary>
    /// Highlights one button and tweens the lamp over 0.3 seconds to that button's x, keeping the
    /// lamp's own y and z; the argument can be any menu button.
    /// </summary>
    public void VisuallyActivateMenu(TopMenuButton networkButton)
    {
        networkButton.ActiveDesign();

        var targetPos = TopMenuButonLamp.transform.localPosition;
        targetPos.x = networkButton.transform.localPosition.x;
        TweenPosition.Begin(TopMenuButonLamp, 0.3f, targetPos).method = UITweener.Method.EaseOut;
    }

    /// <summary>
    /// MinimizePanel and MaximizePanel both tween the bar to the local origin in 0.3 seconds with
    /// ease-out.
    /// </summary>
    void MinimizePanel()
    {
        TweenPosition.Begin(gameObject, 0.3f, new Vector3(0, 0, 0)).method = UITweener.Method.EaseOut;
    }

    void MaximizePanel()
    {
        TweenPosition.Begin(gameObject, 0.3f, new Vector3(0, 0, 0)).method = UITweener.Method.EaseOut;
    }

    public void ActivateMenu(WindowPanelUnlock.PanelType newPanelType)
    {
        currentPanelType = newPanelType;
        // The reset comes first so that only the button chosen below keeps the active look.
        VisuallyDisableAllbuttons();

        if (newPanelType != 
            WindowPanelUnlock.PanelType.Levels)
        {
            MaximizePanel();
        }
        else
        {
            MinimizePanel();
        }

        // NetworkButton is never highlighted here. Any panel type missing from the switch leaves
        // every button normal and the lamp where it was.
        switch (newPanelType)
        {
            case WindowPanelUnlock.PanelType.Units:
                VisuallyActivateMenu(TroopsButton);
                break;

            case WindowPanelUnlock.PanelType.Spells:
                VisuallyActivateMenu(WeaponsButton);
                break;

            case WindowPanelUnlock.PanelType.Build:
                VisuallyActivateMenu(BuildingsButton);
                break;

			case  WindowPanelUnlock.PanelType.Hero:
				VisuallyActivateMenu(InventoryButton);
				break;
				
			case WindowPanelUnlock.PanelType.Levels:
				VisuallyActivateMenu(LevelsButton);
				break;

            case WindowPanelUnlock.PanelType.Shop:
                VisuallyActivateMenu(ShopButton);
                break;

            case WindowPanelUnlock.PanelType.Skills:
                VisuallyActivateMenu(SkillsButton);
                break;
        }
    }

    public void HideBackToWorld() //прячем кнопку назад нв сэтингах
    {
        NGUITools.SetActive(BackToWorld.gameObject, false);
        NGUITools.SetActive(SettingTop.gameObject, true);
    }

    /// <summary>
    /// After either HideBackToWorld or ShowBackToWorld, exactly one of the back button and the
    /// settings button is shown.
    /// </summary>
    public void ShowBackToWorld()
    {
        NGUITools.SetActive(BackToWorld.gameObject, true);
        NGUITools.SetActive(SettingTop.gameObject, false);
    }

    /// <summary>
    /// Escape reuses the buttons' own click handlers: outside the Levels panel it runs
    /// BackToWorld.onClick, and in Levels it runs SettingTop.onClick.
    /// </summary>
    public void onEscape()
    {
        if (currentPanelType != WindowPanelUnlock.PanelType.Levels)
        {
            EventDelegate.Execute(BackToWorld.onClick);
        }
        else
        {
            EventDelegate.Execute(SettingTop.onClick);
        }
    }
}
