/*
 * Toggles a global sharpen mode for item slots and opens the sharpen popup for a chosen artifact.
 * A click with no artifact at hand switches StandartItemSlot.SlotMode between Menu and Sharpen,
 * and on entering Sharpen it leaves a modeAction that opens the popup. A click with a set or
 * dragged artifact, or a drop of a dragged one, opens the popup directly. Its callback turns the
 * cursor back on and refreshes the parent popup. UpdateSlotMode keeps the sprites and the price
 * label in step.
 */
using System;
using UnityEngine;

public class SharpenButton : MonoBehaviour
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
		if (this.currentArtifact == null)
		{
			// The orange highlight shows only when no artifact is set and the global mode is
			// Sharpen.
			if (StandartItemSlot.SlotMode == StandartItemSlot.ItemSlotMode.Sharpen)
			{
				this.SharpenModeOn();
			}
			else
			{
				this.SharpenModeOff();
			}
		}
		else
		{
			this.SharpenModeOff();
		}
		if (this.buttonName!=null)
		{
			Artifact artifact = this.currentArtifact ?? ArtifactItemSlots.draggedArtifact;
			if (artifact!=null)
			{
				// Whether the artifact can be upgraded for the session player decides if the
				// button is enabled and shows a price.
				if (artifact.CanUpgrade(Session.sessionPlayer))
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
			// Falls back to whatever is being dragged at this moment; later drags do not change
			// the stored artifact.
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
		// With neither a given nor a dragged artifact, no popup opens, so running modeAction with
		// nothing dragged does nothing.
		if (item != null)
		{
			GuiBase.ShowSharpenPopup(item, new Action(this.UpdatePopupAndCursor));
		}
	}
	private void UpdatePopupAndCursor()
	{
		Debug.Log("Enabling cursor");
		// The slot cursor is turned back on before the parent popup is refreshed.
		ArtifactItemSlot.UpdateCursor(true);
		if (this.parentPopup!=null)
		{
			this.parentPopup.RefreshData();
		}
	}
	private void OnClick()
	{
		// Dragging an artifact while already in Sharpen mode skips this branch and switches the
		// mode back to Menu.
		if (this.currentArtifact != null || (ArtifactItemSlots.draggedArtifact != null && StandartItemSlot.SlotMode != StandartItemSlot.ItemSlotMode.Sharpen))
		{
			if (this.currentArtifact == null)
			{
				Debug.Log("Sharpen artifact: " + ArtifactItemSlots.draggedArtifact.ArtifactKind);
				this.ShowPopup(null);
			}
			else
			{
				Debug.Log("Sharpen artifact: " + this.currentArtifact.ArtifactKind);
				this.ShowPopup(this.currentArtifact);
			}
		}
		else if (StandartItemSlot.SlotMode == StandartItemSlot.ItemSlotMode.Sharpen)
		{
			StandartItemSlot.SlotMode = StandartItemSlot.ItemSlotMode.Menu;
			this.SharpenModeOff();
		}
		else
		{
			Debug.Log("Sharpen mode ON");
			StandartItemSlot.SlotMode = StandartItemSlot.ItemSlotMode.Sharpen;
			StandartItemSlot.modeAction = delegate
			{
				this.ShowPopup(null);
			};
			this.SharpenModeOn();
		}
	}
	private void SharpenModeOff()
	{
		this.backgroundSprite.spriteName = "flat-button-passive";
		this.iconSprite.spriteName = "sharpen-blue";
		this.iconSprite.MakePixelPerfect();
	}
	private void SharpenModeOn()
	{
		this.backgroundSprite.spriteName = "flat-button-hover";
		this.iconSprite.spriteName = "sharpen-orange";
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
