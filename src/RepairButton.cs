/*
 * Toggles a global repair mode for item slots and opens the repair popup for a chosen artifact. A
 * click with no artifact at hand switches StandartItemSlot.SlotMode between Menu and Repair, and
 * on entering Repair it leaves a modeAction that opens the popup. A click with a set or dragged
 * artifact, or a drop of a dragged one, opens the popup directly. UpdateSlotMode keeps the sprites
 * and the price label in step with that state.
 */
using System;
using UnityEngine;

public class RepairButton : MonoBehaviour
{
	public UISprite backgroundSprite;
	public UISprite iconSprite;
	private Artifact currentArtifact;

	internal ArtifactMenuPopup parentPopup;
	public UILabel buttonName;
	public UILabel buttonPrice;
	private void Start()
	{
		this.UpdateSlotMode();
	}
	internal void UpdateSlotMode()
	{
		// The highlighted look appears only when no artifact is set and the global mode is Repair.
		if (this.currentArtifact == null)
		{
			if (StandartItemSlot.SlotMode == StandartItemSlot.ItemSlotMode.Repair)
			{
				this.RepairModeOn();
			}
			else
			{
				this.RepairModeOff();
			}
		}
		else
		{
			this.RepairModeOff();
		}
		if (this.buttonName!=null)
		{
			// Only buttons with a name label show a price, and the set artifact takes precedence
			// over the dragged one.
			Artifact artifact = this.currentArtifact ?? ArtifactItemSlots.draggedArtifact;
			if (artifact!=null)
			{
				if (artifact.CanRepair(Session.sessionPlayer))
				{
					UIUtils.SetEnabled(this.transform, true);
					this.buttonPrice.text = "[ruby] / [gold]";
				}
				else
				{
					UIUtils.SetEnabled(this.transform, false);
					this.buttonPrice.text = string.Empty;
				}
			}
			else
			{
				this.buttonPrice.text = string.Empty;
			}
		}
	}
	private void StartButtonSmallAnimation()
	{
		float duration = 0.01f;
		TweenPosition.Begin(this.buttonName.gameObject, duration, new Vector2(0f, 27f)).from = new Vector2(0f, -27f);
		TweenPosition.Begin(this.buttonPrice.gameObject, duration, new Vector2(0f, -27f)).from = new Vector2(0f, 27f);
		TweenAlpha.Begin(this.buttonPrice.gameObject, duration, 1f).from = 0f;
	}
	internal void SetArtifact(Artifact item = null)
	{
		this.currentArtifact = item;
		if (item == null)
		{
			// The dragged artifact is read once here, so later drags do not change what this
			// button holds.
			this.currentArtifact = ArtifactItemSlots.draggedArtifact;
		}
		this.UpdateSlotMode();
	}
	private void ShowPopup(Artifact item = null)
	{
		if (item == null)
		{
			item = ArtifactItemSlots.draggedArtifact;
		}
		// UpdatePopupAndCursor is handed to the popup as a callback; it refreshes the parent popup
		// when one is set.
		GuiBase.OpenRepairPopup(item, new Action(this.UpdatePopupAndCursor), null);
	}
	private void UpdatePopupAndCursor()
	{
		if (this.parentPopup!=null)
		{
			this.parentPopup.RefreshData();
		}
	}
	private void OnClick()
	{
		// A dragged artifact while already in Repair mode skips this branch and turns the mode off
		// instead.
		if (this.currentArtifact != null || (ArtifactItemSlots.draggedArtifact != null && StandartItemSlot.SlotMode != StandartItemSlot.ItemSlotMode.Repair))
		{
			if (this.currentArtifact == null)
			{
				Debug.Log("Repair artifact: " + ArtifactItemSlots.draggedArtifact.ArtifactKind);
				this.ShowPopup(null);
			}
			else
			{
				Debug.Log("Repair artifact: " + this.currentArtifact.ArtifactKind);
				this.ShowPopup(this.currentArtifact);
			}
		}
		else if (StandartItemSlot.SlotMode == StandartItemSlot.ItemSlotMode.Repair)
		{
			StandartItemSlot.SlotMode = StandartItemSlot.ItemSlotMode.Menu;
			this.RepairModeOff();
		}
		else
		{
			StandartItemSlot.SlotMode = StandartItemSlot.ItemSlotMode.Repair;
			StandartItemSlot.modeAction = delegate
			{
				this.ShowPopup(null);
			};
			this.RepairModeOn();
		}
	}
	private void RepairModeOff()
	{
		this.backgroundSprite.spriteName = "flat-button-passive";
		this.iconSprite.spriteName = "repair-blue";
		this.iconSprite.MakePixelPerfect();
	}
	private void RepairModeOn()
	{
		this.backgroundSprite.spriteName = "flat-button-hover";
		this.iconSprite.spriteName = "repair-orange";
		this.iconSprite.MakePixelPerfect();
	}
	private void OnDrop(GameObject go)
	{
		if (ArtifactItemSlots.draggedArtifact != null)
		{
			Debug.Log("ondrop" + ArtifactItemSlots.draggedArtifact.ArtifactKind);
			this.ShowPopup(null);
		}
	}
}
