/*
 * Manages a small equipment popup. The equipment slots are reloaded on each opening, and an
 * artifact passed to ShowEquipment is revealed in a panel with collect and trash buttons. Opening
 * stores the artifact and starts the popup animation. The overridden hooks reload the slots and
 * play the reveal, and collecting, trashing or closing hides or resets the panel.
 * equipmentScreenShown is raised on show and dropped in AfterClose, so ToggleEquipment knows which
 * way to switch. Slot and backpack-page work is delegated to equipmentScreenBase.
 */
using System;
using UnityEngine;

public class EquipmentScreenSmallUnity : IngamePopup
{
	public UITexture heroTexture;

	public UIButton collectArtifactButton;
	public UIButton trashArtifactButton;
	public ArtifactCustomItemSlot foundArtifactSlot;
	public UITexture salesWoman;
	public UIPanel foundArtifactPanel;
	/// <summary>
	/// Stays null after the parameterless ShowEquipment, which makes the found-artifact reveal a
	/// no-op.
	/// </summary>
	private Artifact foundArtifact;
	internal bool equipmentScreenShown;
	public EquipmentBase equipmentScreenBase;
	public override float ShowHidePositionClose
	{
		get
		{
			return -100f;
		}
	}
	protected override void BeforeClose()
	{
	}
	public void CollectArtifact()
	{
		// The hide plays at once when the backpack takes the artifact. Otherwise it is passed to
		// the buy-slot popup as a callback.
		if (this.currentPlayer.CollectArtifactRaw(this.foundArtifact, false))
		{
			GuiBase.ShowCollectArtifactPopup(this.foundArtifact, ArtifactCollectType.CollectedFromEquipScreen);
			this.FoundArtifactAnimationEnd();
		}
		else
		{
			UnityEngine.Debug.Log("Cannot collect artifact " + this.foundArtifact + " - no space in Backpack");
			GuiBase.OpenBuySlotPopup(this.foundArtifact, new Action(this.FoundArtifactAnimationEnd));
		}
	}
	public void TrashArtifact()
	{
		// Both the destroy and the hide sit in the confirmation callback, so this method itself
		// changes nothing.
		GuiBase.ConfirmPopup(Localization.Get("AreYouSureTrashArtifact"), Localization.Get("SureTrashArtifact"), delegate
		{
			this.currentPlayer.DestroyArtifact(this.foundArtifact);
			this.FoundArtifactAnimationEnd();
		});
	}
	private void AfterClose()
	{
		// Puts the panel back in the inactive, transparent state from ManualAwake, so the next
		// reveal starts from alpha 0.
		NGUITools.SetActive(this.foundArtifactPanel.gameObject, false);
		this.foundArtifactPanel.alpha = 0f;
		this.salesWoman.alpha = 0f;
		this.equipmentScreenShown = false;
		GameUIPanel.HideRepairButton();
	}
	protected override void ManualAwake()
	{
		NGUITools.SetActive(this.foundArtifactPanel.gameObject, false);
		this.foundArtifactPanel.alpha = 0f;
		this.salesWoman.alpha = 0f;
		this.onClose = new Action(this.AfterClose);
		this.equipmentScreenBase.currentPlayer = this.currentPlayer;
		// Because the resize event is static, this subscription lives on until ManualOnDestroy
		// removes it.
		ArtifactItemSlots.onBackpackResize += new ArtifactItemSlots.OnBackpackResize(this.equipmentScreenBase.SyncBackpackSlots);
	}
	public void FoundArtifactAnimation(Artifact foundArtifact)
	{
		if (foundArtifact != null)
		{
			this.foundArtifactSlot.SetArtifact(foundArtifact);
			UIUtils.SetEnabled(this.collectArtifactButton.transform, true);
			UIUtils.SetEnabled(this.trashArtifactButton.transform, true);
			// Example: the sales woman fades from 0 to 1 over 0.4 s while easing 62 units left
			// into place. The panel fades over 0.3 s while rising 140 units to its origin.
			float num = 0.4f;
			TweenAlpha.Begin(this.salesWoman.gameObject, num, 1f).from = 0f;
			TweenPosition tweenPosition = TweenPosition.Begin(this.salesWoman.gameObject, num, Vector3.zero);
			tweenPosition.method = UITweener.Method.EaseOut;
			tweenPosition.from = new Vector3(62f, 0f, 0f);
			float num2 = 0.3f;
			TweenAlpha.Begin(this.foundArtifactPanel.gameObject, num2, 1f).from = 0f;
			TweenPosition tweenPosition2 = TweenPosition.Begin(this.foundArtifactPanel.gameObject, num2, Vector3.zero);
			tweenPosition2.method = UITweener.Method.EaseOut;
			tweenPosition2.from = new Vector3(0f, -140f, 0f);
			NGUITools.SetActive(this.foundArtifactPanel.gameObject, true);
		}
	}
	public void FoundArtifactAnimationEnd()
	{
		UIUtils.SetEnabled(this.collectArtifactButton.transform, false);
		UIUtils.SetEnabled(this.trashArtifactButton.transform, false);
		float duration = 0.3f;
		TweenAlpha.Begin(this.salesWoman.gameObject, duration, 0f);
		float num = 0.3f;
		TweenAlpha.Begin(this.foundArtifactPanel.gameObject, num, 0f);
		// The panel eases 140 units upward as it fades, yet stays active until AfterClose turns it
		// off.
		TweenPosition tweenPosition = TweenPosition.Begin(this.foundArtifactPanel.gameObject, num, new Vector3(0f, 140f, 0f));
		tweenPosition.method = UITweener.Method.EaseIn;
		NGUITools.SetActive(this.foundArtifactPanel.gameObject, true);
	}
	protected override void BeforeStartAnimation()
	{
		this.equipmentScreenBase.ReloadSlots();
	}
	protected override void AfterStartAnimation()
	{
		this.FoundArtifactAnimation(this.foundArtifact);
	}
	protected override void ManualStart()
	{
		// Skipped when no hero texture is assigned; the base slots still start.
		if ((heroTexture)!=null)
		{
			VersusImages.SetSingleTexture(heroTexture, this.currentPlayer.HeroMonster, this.heroTexture.gameObject, VersusImageKind.Small);
		}
		this.equipmentScreenBase.ManualStart();
	}
	protected override void ManualOnDestroy()
	{
		ArtifactItemSlots.onBackpackResize -= new ArtifactItemSlots.OnBackpackResize(this.equipmentScreenBase.SyncBackpackSlots);
	}
	public void ShowEquipment()
	{
		this.foundArtifact = null;
		this.PrepareDepth(false);
		this.StartDefaultAnimation();
		this.equipmentScreenShown = true;
	}

	public void ShowEquipment(Artifact newArt)
	{
		this.foundArtifact = newArt;
		this.PrepareDepth(false);
		this.StartDefaultAnimation();
		this.equipmentScreenShown = true;
	}

	public void HideEquipment()
	{
		this.Close();
	}
	public void ToggleEquipment()
	{
		// During a cinematic this always closes the screen and never opens it.
		if (this.equipmentScreenShown || GameUIPanel.CinematicEnabled())
		{
			this.HideEquipment();
		}
		else
		{
			this.ShowEquipment();
		}
	}
	public void PrevBackpackPage()
	{
		this.equipmentScreenBase.PrevBackpackPage();
	}
	public void NextBackpackPage()
	{
		this.equipmentScreenBase.NextBackpackPage();
	}
}
