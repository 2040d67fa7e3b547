using System;
using UnityEngine;

/// <summary>
/// The main menu's button column: makes the menu buttons MainMenu lays out, the loading note
/// shown until the first button, the social log-in button, the profile button and the Game Circle
/// button. Every part is made in code under this object.
/// </summary>
public class MainMenuButtonPanel : MonoBehaviour {
    internal MainMenu mainMenu;

    public LoginWithFacebookPopup loginPopupPrefab;

    const int ButtonWidth = 240;
    const int ButtonHeight = 40;
    const int BigButtonWidth = 300;
    const int BigButtonHeight = 56;

    GameObject loading;
    GameObject loginButton;
    GameObject profileButton;
    GameObject gameCircleButton;
    Action gameCircleAction;
    int buttonCount;

    void Awake() {
        loading = NGUITools.AddChild(gameObject);
        loading.name = "Loading";
        loading.transform.localPosition = new Vector3(0f, 100f, 0f);
        UILabel label = loading.AddComponent<UILabel>();
        Utils.Localize(label, "Loading");

        loginButton = MakeButton("LoginButton", ButtonWidth, ButtonHeight).gameObject;
        loginButton.transform.localPosition = new Vector3(0f, -60f, -2f);
        UIUtils.Localize(loginButton.transform, "LoginWithFacebook");
        UIEventListener.Get(loginButton).onClick = go => ShowLoginPopup();
        NGUITools.SetActive(loginButton, false);

        profileButton = MakeButton("ProfileButton", ButtonWidth, ButtonHeight).gameObject;
        profileButton.transform.localPosition = new Vector3(0f, -104f, -2f);
        UIUtils.Localize(profileButton.transform, "MyProfile");
        UIEventListener.Get(profileButton).onClick = go => GuiBase.ShowProfilePanel();
        NGUITools.SetActive(profileButton, false);
    }

    /// <summary>
    /// A menu button: background sprite (its tween target), collider, and a label.
    /// </summary>
    public Transform AddButton() {
        return MakeButton("Button" + buttonCount++, ButtonWidth, ButtonHeight);
    }

    public Transform AddBigButton() {
        return MakeButton("BigButton" + buttonCount++, BigButtonWidth, BigButtonHeight);
    }

    Transform MakeButton(string name, int width, int height) {
        GameObject go = NGUITools.AddChild(gameObject);
        go.name = name;
        UISprite background = go.AddComponent<UISprite>();
        background.spriteName = "button";
        background.width = width;
        background.height = height;
        BoxCollider box = go.AddComponent<BoxCollider>();
        box.size = new Vector3(width, height, 0f);
        UIButton button = go.AddComponent<UIButton>();
        button.tweenTarget = go;
        GameObject labelObject = NGUITools.AddChild(go);
        labelObject.name = "Label";
        labelObject.AddComponent<UILabel>();
        labelObject.AddComponent<UILocalize>();
        return go.transform;
    }

    public void HideLoading() {
        if (loading != null) NGUITools.SetActive(loading, false);
    }

    /// <summary>
    /// The log-in button shows while the service is authorized but the player is not logged in;
    /// the profile button once the main menu shows.
    /// </summary>
    public void SyncLoginButtons() {
        bool show = Session.IntegrationServiceExists() && Session.IntegrationService.IsAuthorized()
            && !Session.IntegrationService.IsLoggedIn();
        NGUITools.SetActive(loginButton, show);
        NGUITools.SetActive(profileButton, true);
    }

    void ShowLoginPopup() {
        if (loginPopupPrefab == null) return;
        LoginWithFacebookPopup popup = NGUITools.AddChild(GuiBase.PopupPanel, loginPopupPrefab.gameObject).GetComponent<LoginWithFacebookPopup>();
        popup.StartAnimation();
    }

    /// <summary>
    /// Shows the Game Circle button; a click runs clickAction.
    /// </summary>
    public void EnableGameCircleButtonRaw(Action clickAction) {
        gameCircleAction = clickAction;
        if (gameCircleButton == null) {
            gameCircleButton = MakeButton("GameCircleButton", ButtonHeight, ButtonHeight).gameObject;
            gameCircleButton.transform.localPosition = new Vector3(ButtonWidth / 2f + ButtonHeight, 20f, -2f);
            SdUtils.SetSpriteName(gameCircleButton.transform, "gamecircle");
            UIEventListener.Get(gameCircleButton).onClick = go => {
                if (gameCircleAction != null) gameCircleAction();
            };
        }
        NGUITools.SetActive(gameCircleButton, true);
    }
}
