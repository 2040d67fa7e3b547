/*
 * Upgrades an artifact by one level for gold or rubies, with a success probability. SetArtifact
 * works out nextLevel, capped by the config maximum, and fills the window. The buttons call
 * Sharpen, which stops early at the maximum and checks funds. It then runs a tween, 1.5 s for gold
 * or 0.5 s for rubies, whose finish calls TryToUpgradeArtifact. Both outcomes save to the server.
 * Success shows a done popup, then hides at the maximum or re-enables buttons. Failure plays an
 * explosion and shows a popup that can reopen sharpening. After every attempt, the action stored
 * through SetAction runs and the slot is synced.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SharpenPopup : IngamePopup 
{
	public UILabel sharpenButtonGoldLabel;
	public UIImageButton sharpenButtonGold;
	public UILabel sharpenButtonRubyLabel;
	public UIImageButton sharpenButtonRuby;

	public UILabel oldLvlLabel;
	public UILabel oldLvlDescr;
	public UILabel newLvlLabel;
	public UILabel newLvlDescr;
	public UILabel breakLabel;

	public UILabel artifactName;
	public UISprite Artifact1;
	public UISprite Artifact2;
	public UISlider progress;
	public ParticleSystem explosion;
	public ParticleSystem successParticles;
	public GameObject successIcon;

	public AudioClip processSound;
	public AudioClip successSound;
	public AudioClip failedSound;

	private ArtifactItemSlot currentSlot;

	private Artifact artifact;
	private ArtifactKind artifactKind;
	private ArtifactsConfig artifactsConfig;

	private const float TimeToSharpen = 1.5f;

	/// <summary>
	/// The level an upgrade would reach. When no upgrade is possible it equals the current level,
	/// and the class checks for that case to detect the maximum.
	/// </summary>
	private int nextLevel;
	/// <summary>
	/// Set through SetAction and invoked after every finished attempt, whether it succeeded or
	/// failed.
	/// </summary>
	private Action onProcessDoneAction;

	internal void SetArtifact(Artifact item)
	{
		if (item != null)
		{
			artifact = item;
			currentSlot = artifact.CurrentStandartItemSlot;
			artifactKind = item.ArtifactKind;
			artifactsConfig = item.Config;

			nextLevel = artifact.Level + 1;
			// With max 10: level 9 gives 10. Level 10 gives 11, which is capped to max(10,10)=10,
			// the same as the current level, so no upgrade. Level 12 stays at max(12,10)=12.
			if (nextLevel > artifactsConfig.MaxArtifactLevel)
			{
				nextLevel = Math.Max(artifact.Level, artifactsConfig.MaxArtifactLevel);
			}
		
			progress.value = 0;

			UpdateWindow();
		}
		else
		{
			Debug.Log("Set Artifact = null :(");
		}
	}

	private void UpdateWindow()
	{
		Artifact1.spriteName = artifactKind.ToString();
		Artifact2.spriteName = artifactKind.ToString();
		artifactName.text = Localization.Get(artifactKind.ToString());
		oldLvlLabel.text = artifact.Level.ToString();
		newLvlLabel.text = nextLevel.ToString();

		// Describes stats for the current level (0 is passed) and for nextLevel.
		oldLvlDescr.text = artifact.GetStatsDescription(Session.sessionPlayer, 0);
		newLvlDescr.text = artifact.GetStatsDescription(Session.sessionPlayer, nextLevel);

		if (nextLevel > artifact.Level)
		{
			sharpenButtonGoldLabel.text = string.Format(Localization.Get("SharpenForGold"), artifact.GetUpgradeCost());

			NGUITools.SetActive(sharpenButtonRuby.gameObject, true);
			// The ruby price is converted from the gold upgrade cost, the same way Sharpen checks
			// it, so the shown and checked prices match.
			int rubyCost = IntegrationService.GetGoldCostInRubies(artifact.GetUpgradeCost());
			sharpenButtonRubyLabel.text = string.Format(Localization.Get("SharpenForRuby"), rubyCost);

			// The probability fraction is shown as a percentage, 0.35 as 35.
			breakLabel.text = string.Format(Localization.Get("SharpenSuccessProbability"), (Session.sessionPlayer.GetArtifactUpgradeProbability(artifact)*100));
		}
		else 
		{
			// At the maximum the ruby button is hidden. The gold button stays clickable, and
			// Sharpen then shows the max popup.
			progress.value = 1;
			sharpenButtonGoldLabel.text = Localization.Get("SharpenUnavailable");
			NGUITools.SetActive(sharpenButtonRuby.gameObject, false);
			breakLabel.text = Localization.Get("SharpenUnavailableDescr");
		}
	}

	private void Sharpen(bool forRubies = false)
	{
		// At the maximum this popup hides and a max-level popup opens with Close as its callback.
		if (artifact != null && nextLevel <= artifact.Level)
		{
			SlowHide();
			ShowMaxPopup(Close);
			return;
		}

		if (forRubies)
		{
			int goldCost = artifact.GetUpgradeCost();
			int rubyCost = IntegrationService.GetGoldCostInRubies(goldCost);
		
			if (!Session.IntegrationService.Fits(WealthType.RUBIES, rubyCost))
			{
				GuiBase.OpenPaymentWindow();
				return;
			}
		}

		if (!forRubies)
		{
			int goldCost = artifact.GetUpgradeCost();

			if (!Session.sessionPlayer.EnoughGold(goldCost))
			{
				// A gold shortfall opens a payment window for the exact cost and returns before
				// the buttons are disabled.
				GuiBase.OpenGoldPaymentWindow(goldCost, "YouNeedMoreGoldDescr2", () => StartAnimation());
				return;
			}
		}
		
		DisableButtons();	

		SdUtils.PlaySound(processSound);

		Artifact2.color = Color.white;
		// Ruby attempts animate faster: 0.5 s instead of 1.5 s.
		float timeToSharpen = TimeToSharpen;
		if (forRubies)
		{
			timeToSharpen = 0.5f;
		}

		TweenAlpha.Begin(Artifact2.gameObject, timeToSharpen, 1).from = 0;
		TweenSliderValue tween = TweenSliderValue.Begin(progress.gameObject, timeToSharpen, 1);
		tween.from = 0;
		EventDelegate.Set(tween.onFinished, delegate 
		{            
			if(Session.sessionPlayer.TryToUpgradeArtifact(artifact, forRubies))
			{
				// The server save happens after both success and failure.
				Session.SaveToServer();
				SdUtils.PlaySound(successSound);

				NGUITools.SetActive(successIcon, true);
				successIcon.GetComponent<TweenAlpha>().enabled = true;
				successIcon.GetComponent<TweenAlpha>().Reset();
				successIcon.GetComponent<TweenScale>().enabled = true;
				successIcon.GetComponent<TweenScale>().Reset();
				successParticles.gameObject.SetActive(true);
				successParticles.Play();
				successParticles.loop = false;
				
				// The done popup's close refills the window for the new level and adds the max
				// popup once the maximum is reached.
				EventDelegate.Set(successIcon.GetComponent<TweenScale>().onFinished, delegate
				{
						GuiBase.ShowArtifactPopup(
							artifact,
							() => 
							{
								SetArtifact(artifact);
								if (artifact.Level >= artifactsConfig.MaxArtifactLevel)
								{
									ShowMaxPopup(Close);
								}
							},
							ArtifactPopup.PopupType.ArtifactSharpenDone,
							Localization.Get("SharpenDone"),
							Localization.Get("SharpenDoneDescr"),
							"sharpen-orange");
							// Runs as soon as the done popup opens, not when it closes. At the
							// maximum this popup hides; otherwise buttons re-enable for another
							// attempt.
							if (artifact.Level >= artifactsConfig.MaxArtifactLevel)
							{
								SlowHide();
							}
							else 
							{
								EnableButtons();
							}
					
				}, true);
			}
			else 
			{
				Session.SaveToServer();
				SdUtils.PlaySound(failedSound);


				// Refills the window from the artifact after the failed attempt.
				SetArtifact(artifact);

				explosion.gameObject.SetActive(true);
				explosion.Play();
				explosion.loop = false;
				TweenColor tweencolor = TweenColor.Begin(Artifact2.gameObject, 0.5f, Color.black);
				EventDelegate.Set(tweencolor.onFinished, delegate
				{    

					// The failure popup closes this one through Close. Its extra action reopens
					// the sharpen popup for the same artifact, passing the current onClose.
					GuiBase.ShowArtifactPopup(
						artifact,
						Close,
						ArtifactPopup.PopupType.ArtifactSharpenFailed,
						Localization.Get("SharpenFailed"),
						Localization.Get("SharpenFailedDescr"),
						"sharpen-blue",
						true,
						false,
						() => GuiBase.ShowSharpenPopup(artifact, onClose));

					EnableButtons();
				}, true);
				
				
			}
			
			// Runs before the follow-up popups, which wait on their own tweens.
			if (onProcessDoneAction != null)
			{
				onProcessDoneAction();
			}

			if (currentSlot != null)
			{                   
				currentSlot.Sync();
			}
		}, true);
			

	}

	private void ShowMaxPopup(Action action)
	{
		GuiBase.ShowArtifactPopup(
			artifact,
			action,
			ArtifactPopup.PopupType.ArtifactSellFailed,
			Localization.Get("SharpenMax"),
			Localization.Get("SharpenMaxDescr"),
			"sharpen-orange");
	}
	    
	protected override void ManualStart()
	{	        
		UIEventListener.Get(sharpenButtonGold.gameObject).onClick = a => Sharpen();
		UIEventListener.Get(sharpenButtonRuby.gameObject).onClick = a => Sharpen(true);
	}   

	/// <summary>
	/// Each call replaces the stored callback; passing null turns it off.
	/// </summary>
	public void SetAction(Action newOnProcessDone)
	{
		onProcessDoneAction = newOnProcessDone;
	}
}
