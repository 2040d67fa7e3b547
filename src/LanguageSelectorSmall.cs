/*
 * Manages a small panel of icon buttons. Awake registers the panel with GuiBase and wires click
 * handlers for music, sound, fullscreen, screenshot, bug report, profile, keyboard options and a
 * scene-loading button. It also hides buttons by global setup and makes the options panel fully
 * transparent. Other code then calls SetMainMenu, DisableLanguages and the duel setters to show or
 * hide buttons; each change ends with RealignButtons, which restacks the active buttons of two
 * lists. SyncSound and SyncFullScreen swap icon sprite names to match the current state; they run
 * on enable, and SyncSound also runs after each sound or music toggle.
 */
using System;

public class LanguageSelectorSmall : UnityEngine.MonoBehaviour
{
	public CustomLanguageButton smallLanguageButton;
	public System.Collections.Generic.List<UnityEngine.Transform> firstButtonList;
	public System.Collections.Generic.List<UnityEngine.Transform> secondButtonList;
	public UIButton optionsButton;
	public UnityEngine.GameObject optionsPanel;
	public UIButton duelWaitingButton;
	public UIButton duelInvitationWaitingButton;
	public UIButton musicToggleButton;
	public UIButton soundToggleButton;
	public UIButton keyboardButton;
	public UIButton castButton;
	public UIButton syncProfileButton;
	public UIButton screenshotButton;
	public UIButton fullscreenButton;
	public UIButton helpButton;
	public UIButton bugButton;
	private MainMenu mainMenu;
	/// <summary>
	/// Tells ToggleOptions which way to fade next; it starts false to match the zero alpha set in
	/// Awake.
	/// </summary>
	private bool optionPanelShown = false;

	public LanguageSelectorSmall() : base()
	{
	}

	/// <summary>
	/// Hands the given delegate to the language button's action field, replacing any earlier one.
	/// </summary>
	internal void SetLanguageAction(System.Action translateStrings)
	{
		this.smallLanguageButton.action = translateStrings;
	}

	/// <summary>
	/// The two lists are packed independently, so hiding a button closes the gap in its own list
	/// only.
	/// </summary>
	private void RealignButtons()
	{
		this.AlignFirstButtons();
		this.AlignSecondButtons();
	}

	private void AlignFirstButtons()
	{
		// Only active buttons take a slot. With the first and third active, they land at y = 0 and
		// y = -58, spaced 58 units downward.
		int num = 0;
		foreach (UnityEngine.Transform buttonTransform in this.firstButtonList)
		{
			if (buttonTransform.gameObject.activeSelf)
			{
				buttonTransform.localPosition = new UnityEngine.Vector3(0f, -58 * num, 0f);
				num++;
			}
		}
	}

	private void AlignSecondButtons()
	{
		int num = 0;
		foreach (UnityEngine.Transform buttonTransform in this.secondButtonList)
		{
			if (buttonTransform.gameObject.activeSelf)
			{
				buttonTransform.localPosition = new UnityEngine.Vector3(0f, -58 * num, 0f);
				num++;
			}
		}
	}

	private void Awake()
	{
		GuiBase.SetDuelIconsPanel(this);
		// Each toggle re-syncs the icons at once, so the sprite follows the new muted state.
		global::UIEventListener.Get(this.musicToggleButton.gameObject).onClick = delegate(UnityEngine.GameObject go)
		{
			global::UIUtils.ToggleMusic();
			this.SyncSound();
		};
		global::UIEventListener.Get(this.soundToggleButton.gameObject).onClick = delegate(UnityEngine.GameObject go)
		{
			global::UIUtils.ToggleSound();
			this.SyncSound();
		};
		global::UIEventListener.Get(this.fullscreenButton.gameObject).onClick = delegate(UnityEngine.GameObject go)
		{
			global::Utils.ToggleFullscreen();
		};
		global::UIEventListener.Get(this.screenshotButton.gameObject).onClick = delegate(UnityEngine.GameObject go)
		{
			global::GuiBase.TakeScreenshot();
		};
		global::UIEventListener.Get(this.bugButton.gameObject).onClick = delegate(UnityEngine.GameObject go)
		{
			global::GuiBase.OpenReportPopup();
		};
		global::UIEventListener.Get(this.syncProfileButton.gameObject).onClick = delegate(UnityEngine.GameObject go)
		{
			global::MainMenu.GetInstance().SetState(global::MainMenu.MainMenuState.Profile);
		};
		global::UIEventListener.Get(this.keyboardButton.gameObject).onClick = delegate(UnityEngine.GameObject go)
		{
			global::MainMenu.GetInstance().SetState(global::MainMenu.MainMenuState.Options);
		};
		global::UIEventListener.Get(this.castButton.gameObject).onClick = delegate(UnityEngine.GameObject go)
		{
			global::Session.LoadScene("StarringComixScene", false, null);
		};
		global::UIEventListener.Get(this.optionsButton.gameObject).onClick = new global::UIEventListener.VoidDelegate(this.ToggleOptions);
		// These are defaults. SetMainMenu later turns the keyboard button back on, and the profile
		// button too when the current partner config enables profiles.
		global::NGUITools.SetActive(this.fullscreenButton.gameObject, global::GlobalSetup.allowFullScreen);
		global::NGUITools.SetActive(this.screenshotButton.gameObject, global::GlobalSetup.allowScreenShots);
		global::NGUITools.SetActive(this.syncProfileButton.gameObject, false);
		global::NGUITools.SetActive(this.castButton.gameObject, false);
		global::NGUITools.SetActive(this.helpButton.gameObject, false);
		global::NGUITools.SetActive(this.keyboardButton.gameObject, false);
		// Alpha 0 hides the panel visually while it stays active, so ToggleOptions can fade it in.
		this.optionsPanel.GetComponent<global::UIPanel>().alpha = 0f;
		// Realigning after the activations above closes the gaps left by the hidden buttons.
		this.RealignButtons();
	}

	public void SetMainMenu()
	{
		global::NGUITools.SetActive(this.keyboardButton.gameObject, true);
		global::NGUITools.SetActive(this.syncProfileButton.gameObject, PartnerSetup.CurrentPartnerConfig.ProfilesEnabled);
		this.RealignButtons();
	}

	private void ToggleOptions(UnityEngine.GameObject go)
	{
		if (!this.optionPanelShown)
		{
			// Fades to opaque over 0.3 seconds. The flag flips at once, so a second click during
			// the fade reverses toward 0.
			global::TweenAlpha.Begin(this.optionsPanel, 0.3f, 1f);
			this.optionPanelShown = true;
		}
		else
		{
			global::TweenAlpha.Begin(this.optionsPanel, 0.3f, 0f);
			this.optionPanelShown = false;
		}
	}

	private void OnEnable()
	{
		this.SyncSound();
		this.SyncFullScreen();
	}

	public void SyncSound()
	{
		// Each button is null-checked on its own. The sprite name is set on the button's
		// tweenTarget rather than on the button itself.
		if (this.soundToggleButton != null)
		{
			if (!global::UIUtils.IsSoundMuted())
			{
				global::SdUtils.SetSpriteName(this.soundToggleButton.tweenTarget, "sound-on");
			}
			else
			{
				global::SdUtils.SetSpriteName(this.soundToggleButton.tweenTarget, "sound-off");
			}
		}
		if (this.musicToggleButton != null)
		{
			if (!global::UIUtils.IsMusicMuted())
			{
				global::SdUtils.SetSpriteName(this.musicToggleButton.tweenTarget, "music-on");
			}
			else
			{
				global::SdUtils.SetSpriteName(this.musicToggleButton.tweenTarget, "music-off");
			}
		}
	}

	public void SyncFullScreen()
	{
		if (this.fullscreenButton != null)
		{
			if (!global::Utils.IsFullscreen())
			{
				global::SdUtils.SetSpriteName(this.fullscreenButton.tweenTarget, "maximize");
			}
			else
			{
				global::SdUtils.SetSpriteName(this.fullscreenButton.tweenTarget, "minimize");
			}
		}
	}

	public void DisableLanguages()
	{
		// Hides the language button and restacks the remaining buttons.
		global::NGUITools.SetActive(this.smallLanguageButton.gameObject, false);
		this.RealignButtons();
	}

	public void SetPosition(UnityEngine.GameObject panel, UnityEngine.Vector2 vector2)
	{
		// Moves this panel by pointing its anchor at the given panel with the given pixel offset.
		global::UIAnchor component = base.GetComponent<global::UIAnchor>();
		component.container = panel;
		component.pixelOffset = vector2;
	}

	public void SetDuelFriendUid(string duelFriendUid)
	{
		global::UIEventListener.Get(this.duelWaitingButton.gameObject).onClick = delegate(UnityEngine.GameObject go)
		{
			global::GuiBase.WaitingDuelPopup(global::GuiBase.duelFriendUid, null);
		};
		if (this.duelWaitingButton != null)
		{
			// A non-empty uid shows the waiting button and hides the invitation button; a null or
			// empty uid hides only the waiting button. Whichever of the two duel setters last
			// received a uid decides which button shows.
			if (!global::System.String.IsNullOrEmpty(duelFriendUid))
			{
				global::NGUITools.SetActive(this.duelWaitingButton.gameObject, true);
				if (this.duelInvitationWaitingButton != null)
				{
					global::NGUITools.SetActive(this.duelInvitationWaitingButton.gameObject, false);
				}
			}
			else
			{
				global::NGUITools.SetActive(this.duelWaitingButton.gameObject, false);
			}
			this.RealignButtons();
		}
	}

	public void SetDuelInvitationFriendUid(string duelInvitationFriendUid)
	{
		global::UIEventListener.Get(this.duelInvitationWaitingButton.gameObject).onClick = delegate(UnityEngine.GameObject go)
		{
			global::GuiBase.DuelRequestPopup(global::GuiBase.duelInvitationFriendUid);
		};
		if (this.duelInvitationWaitingButton != null)
		{
			// Mirror of SetDuelFriendUid: a non-empty uid shows the invitation button and hides
			// the waiting button.
			if (!global::System.String.IsNullOrEmpty(duelInvitationFriendUid))
			{
				global::NGUITools.SetActive(this.duelInvitationWaitingButton.gameObject, true);
				if (this.duelWaitingButton != null)
				{
					global::NGUITools.SetActive(this.duelWaitingButton.gameObject, false);
				}
			}
			else
			{
				global::NGUITools.SetActive(this.duelInvitationWaitingButton.gameObject, false);
			}
			this.RealignButtons();
		}
	}
}
