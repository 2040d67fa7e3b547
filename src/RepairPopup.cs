/*
 * Restores an artifact's durability for rubies or gold. SetArtifact caches the artifact, its slot
 * and kind, then fills labels, prices and bars through UpdateWindow. Both buttons, wired in
 * ManualStart, call Repair. Repair handles the fully repaired and not-enough-funds cases first,
 * then runs 0.3 s tweens. The progress tween's finish asks the session player to repair. Success
 * saves to the server and shows a done popup whose close runs onRepairSuccess and then Close.
 * Failure plays an explosion and shows a failed popup. In both cases the slot is synced
 * afterwards.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class RepairPopup : IngamePopup 
{
	public UILabel repairButtonGoldLabel;
	public UIImageButton repairButtonGold;
	public UILabel repairButtonRubyLabel;
	public UIImageButton repairButtonRuby;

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
	public UISprite durability;

	public AudioClip processSound;
	public AudioClip successSound;
	public AudioClip failedSound;

	/// <summary>
	/// Captured in SetArtifact and synced after each repair attempt, so the slot reflects the new
	/// durability.
	/// </summary>
	private ArtifactItemSlot CurrentSlot; 

	private Artifact artifact;
	private ArtifactKind artifactKind;

	/// <summary>
	/// Invoked only after a successful repair, when the done popup closes, just before this popup
	/// closes.
	/// </summary>
	internal Action onRepairSuccess;

	/// <summary>
	/// Duration in seconds of the durability, icon and progress tweens.
	/// </summary>
	private const float TimeToRepair = 0.3f;

	internal void SetArtifact(Artifact item)
	{
		if (item != null)
		{
			artifact = item;
			CurrentSlot = artifact.CurrentStandartItemSlot;
			artifactKind = item.ArtifactKind;
	
			// Starts the bar empty; UpdateWindow sets it to 1 when the artifact is already fully
			// repaired.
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
		newLvlLabel.text = artifact.Level.ToString();

		// Durability is a fraction shown as a percentage: 0.42 is passed to the format as 42.
		oldLvlDescr.text = string.Format(Localization.Get("DurabilityCurrent"), artifact.Durability*100); 
		newLvlDescr.text = Localization.Get("Durability100"); 
	
		// The fill shows the worn part: durability 0.42 gives 0.58.
		durability.fillAmount = 1 - artifact.Durability;

		// The 0.9999 threshold counts float values just under 1 as fully repaired. In that case
		// both buttons read unavailable and no prices are shown.
		if (artifact.Durability > 0.9999f) 
		{
			progress.value = 1;
			Utils.Localize(repairButtonRubyLabel, "RepairUnavailable");
			Utils.Localize(repairButtonGoldLabel, "RepairUnavailable");
			Utils.Localize(breakLabel, "RepairUnavailableDescr");
		} 
		else
		{
			repairButtonRubyLabel.text = string.Format(Localization.Get("RepairForRuby"), artifact.GetRepairPriceRubies());
			repairButtonGoldLabel.text = string.Format(Localization.Get("RepairForGold"), artifact.GetRepairPriceGold());
			Utils.Localize(breakLabel, "RepairForRubyDescr");
		}

	}

	private void Repair(bool repairForRubies = true)
	{
		// Already full: the popup hides and an informational popup opens with Close as its
		// callback. No payment check is made.
		if (artifact != null && artifact.Durability > 0.9999f)
		{
			SlowHide();
			ShowRepairedPopup(Close);
			return;
		}

		// Rubies are checked through the integration service and gold through the session player.
		// A shortfall opens a payment window and returns before the buttons are disabled.
		if (repairForRubies && !Session.IntegrationService.Fits(WealthType.RUBIES, artifact.GetRepairPriceRubies()))
		{
			GuiBase.OpenPaymentWindow();
			return;
		}

		if (!repairForRubies && !Session.sessionPlayer.EnoughGold(artifact.GetRepairPriceGold()))
		{
			GuiBase.OpenGoldBigPaymentWindow();
			return;
		}
		
		// Disabling buttons first stops a second click from starting another repair while the
		// tweens run.
		DisableButtons();
	
		
		SdUtils.PlaySound(processSound);	
		
		Artifact2.color = Color.white;
		// The worn fill shrinks to 0, the second icon fades in, and progress runs 0 to 1. Only the
		// progress tween's finish decides the outcome.
		TweenSliderValue.Begin(durability.gameObject, TimeToRepair, 0);
		TweenAlpha.Begin(Artifact2.gameObject, TimeToRepair, 1).from = 0;
		TweenSliderValue tween = TweenSliderValue.Begin(progress.gameObject, TimeToRepair, 1);
		tween.from = 0;
		EventDelegate.Set(tween.onFinished, delegate 
		{               
			Debug.Log("Befor upgrade!");

			// The outcome comes from RepairArtifact; a missing session player takes the failure
			// branch.
			if(Session.sessionPlayer != null && Session.sessionPlayer.RepairArtifact(artifact, repairForRubies))
			{
				Session.SaveToServer();		
				SdUtils.PlaySound(successSound);
				Debug.Log("Finished! Ne slomalsja! Novij level!");
				
				NGUITools.SetActive(successIcon, true);
				successIcon.GetComponent<TweenAlpha>().enabled = true;
				successIcon.GetComponent<TweenAlpha>().Reset();
				successIcon.GetComponent<TweenScale>().enabled = true;
				successIcon.GetComponent<TweenScale>().Reset();
				successParticles.gameObject.SetActive(true);
				successParticles.Play();
				successParticles.loop = false;
				
				// The done popup waits until the success icon's scale tween ends.
				EventDelegate.Set(successIcon.GetComponent<TweenScale>().onFinished, delegate
				{
					GuiBase.ShowArtifactPopup(
						artifact,
						() => 
						{
							Debug.Log("onRepairSuccess calling!");
							if (onRepairSuccess != null)
							{
								onRepairSuccess();
							}

							Close();
						},
						ArtifactPopup.PopupType.ArtifactRepairDone,
						Localization.Get("RepairDone"),
						Localization.Get("RepairDoneDescr"),
						"repair-orange");
				}, true);
			}
			else 
			{
				SdUtils.PlaySound(failedSound);
				Debug.Log("Finished! Slomalsja!");


				// Refills the window from the artifact's state after the failed attempt.
				SetArtifact(artifact);

				explosion.gameObject.SetActive(true);
				explosion.Play();
				explosion.loop = false;
				TweenColor tweencolor = TweenColor.Begin(Artifact2.gameObject, 0.5f, Color.black);
				// Once the icon has turned black, this popup closes and then shows the failure
				// popup with no callback.
				EventDelegate.Set(tweencolor.onFinished, delegate
				{    

					Close();
					GuiBase.ShowArtifactPopup(
						artifact,
						null,
						ArtifactPopup.PopupType.ArtifactRepairFailed,
						Localization.Get("RepairFailed"),
						Localization.Get("RepairFailedDescr"),
						"repair-blue"); 
				}, true);
				
				
			}
			
			// Runs right after the outcome is chosen, before either follow-up popup appears.
			if (CurrentSlot != null)
			{                   
				CurrentSlot.Sync();
			}
		}, true);
			

	}

	private void ShowRepairedPopup(Action action)
	{
		GuiBase.ShowArtifactPopup(
			artifact,
			action,
			ArtifactPopup.PopupType.ArtifactFullyRepaired,
			Localization.Get("RepairMax"),
			Localization.Get("RepairMaxDescr"),
			"repair-orange");
	}
	    
	protected override void ManualStart()
	{	        
		// The ruby button relies on the default argument true.
		UIEventListener.Get(repairButtonRuby.gameObject).onClick = a => Repair();
		UIEventListener.Get(repairButtonGold.gameObject).onClick = a => Repair(false);
	}   
}
