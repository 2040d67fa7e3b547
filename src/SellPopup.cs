/*
 * Sells an artifact for gold. SetArtifact caches the artifact, its slot and kind, then shows its
 * level and sell price. The gold button wired in ManualStart calls Sell. Sell disables the
 * buttons, runs 0.5 s tweens, then asks the session player to sell. Success soft-saves and shows
 * the sold popup after the success icon animation. Failure shows a failed popup after the icon
 * turns black. The slot is synced in both cases.
 */
using System;
using UnityEngine;
using Random = UnityEngine.Random;

public class SellPopup : IngamePopup 
{
	public UILabel sharpenButtonGoldLabel;
	public UIImageButton sharpenButtonGold;

	public UILabel oldLvlLabel;
	public UILabel newLvlLabel;
	public UILabel breakLabel;

	public UILabel artifactName;
	public UISprite Artifact1;
	public UISprite Artifact2;
	public UISlider progress;
	public ParticleSystem successParticles;
	public GameObject successIcon;
	public UISprite durability;

	public AudioClip processSound;
	public AudioClip successSound;
	public AudioClip failedSound;

	/// <summary>
	/// Captured in SetArtifact and synced after the sale attempt.
	/// </summary>
	private ArtifactItemSlot currentSlot;

	private Artifact artifact;
	private ArtifactKind artifactKind;

	private const float TimeToSell = 0.5f;

	internal void SetArtifact(Artifact item)
	{
		if (item != null)
		{
			artifact = item;
			currentSlot = artifact.CurrentStandartItemSlot;
			artifactKind = item.ArtifactKind;
	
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
		artifactName.text = Localization.Get(artifactKind.ToString());
		oldLvlLabel.text = artifact.Level.ToString();
		// The new-level label is used here to show the sell price, not a level.
		newLvlLabel.text = artifact.GetSellPrice().ToString();

		sharpenButtonGoldLabel.text = string.Format(Localization.Get("SellArtifactForGold"), artifact.GetSellPrice());
	}

	private void Sell()
	{
		// No funds check is needed, so the buttons are disabled at once and the tween cannot be
		// started twice.
		DisableButtons();

		SdUtils.PlaySound(processSound);
		
		Artifact2.color = Color.white;
		TweenAlpha.Begin(durability.gameObject, TimeToSell, 1).from = 0;
		
		TweenAlpha.Begin(Artifact2.gameObject, TimeToSell, 1).from = 0;
		TweenSliderValue tween = TweenSliderValue.Begin(progress.gameObject, TimeToSell, 1);
		tween.from = 0;
		EventDelegate.Set(tween.onFinished, delegate 
		{
			// A missing session player takes the failure branch.
			if(Session.sessionPlayer != null && Session.sessionPlayer.SellArtifact(artifact))
			{
				// Uses Session.SoftSave rather than SaveToServer after a sale.
				Session.SoftSave();		
				SdUtils.PlaySound(successSound);
				Debug.Log("Finished! Prodano!");
				
				NGUITools.SetActive(successIcon, true);
				successIcon.GetComponent<TweenAlpha>().enabled = true;
				successIcon.GetComponent<TweenAlpha>().Reset();
				successIcon.GetComponent<TweenScale>().enabled = true;
				successIcon.GetComponent<TweenScale>().Reset();
				successParticles.gameObject.SetActive(true);
				successParticles.Play();
				successParticles.loop = false;
				
				// The sold popup waits until the success icon's scale tween ends.
				EventDelegate.Set(successIcon.GetComponent<TweenScale>().onFinished, delegate
				{
						ShowSoldPopup(Close);
					
				}, true);
			}
			else 
			{
				SdUtils.PlaySound(failedSound);
				Debug.Log("Finished! Ne vishlo prodatj!");
							
				// Refills the labels from the artifact after the failed sale.
				SetArtifact(artifact);
				
				TweenColor tweencolor = TweenColor.Begin(Artifact2.gameObject, 0.5f, Color.black);
				EventDelegate.Set(tweencolor.onFinished, delegate
				{    
					Close();
					GuiBase.ShowArtifactPopup(
						artifact,
						null,
						ArtifactPopup.PopupType.ArtifactSellFailed,
						Localization.Get("SellFailed"),
						Localization.Get("SellFailedDescr"),
						"gold-icon");
				}, true);
				
			}
			
			Debug.Log("Current slot:");
			Debug.Log(currentSlot);
			// Runs right after the outcome is chosen, before either follow-up popup appears.
			if (currentSlot != null)
			{                   
				currentSlot.Sync();
			}
		}, true);
		
	}

	private void ShowSoldPopup(Action newOnClose)
	{
		// The price is read again from the artifact after the sale. If it is 0 or less, no popup
		// opens and the callback, Close, runs directly.
		int soldPrice = artifact.GetSellPrice();
		if (soldPrice > 0)
		{
			GuiBase.ShowArtifactPopup(
				artifact,
				newOnClose,
				ArtifactPopup.PopupType.ArtifactSellDone,
				Localization.Get("SellDone"),
				string.Format(Localization.Get("SellDoneDescr"), soldPrice),
				"gold-icon");
		}
		else
		{
			if (newOnClose != null)
			{
				newOnClose();
			}
		}
	}
	    
	protected override void ManualStart()
	{	        
		UIEventListener.Get(sharpenButtonGold.gameObject).onClick = a => Sell();
	}   
}
