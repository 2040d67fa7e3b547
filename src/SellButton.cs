/*
 * A Unity UI button that toggles a global sell mode for item slots and opens a sell popup for an
 * artifact. The artifact is either one bound through SetArtifact or the one currently being
 * dragged. UpdateSlotMode restyles the button, then shows the sell price or disables the button
 * when the player cannot sell that artifact. A click opens the popup or flips
 * StandartItemSlot.SlotMode between Sell and Menu, and dropping a dragged artifact onto the button
 * also opens the popup.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class SellButton : MonoBehaviour
{
	public UISprite backgroundSprite;
	public UISprite iconSprite;


	private Artifact currentArtifact;
	internal ArtifactMenuPopup parentPopup;
	public UILabel buttonName;
	public UILabel buttonPrice;

	void Start()
	{
		UpdateSlotMode();
	}

	/// <summary>
	/// The button is highlighted only when no artifact is bound and the global mode is Sell. The
	/// price line is updated only when buttonName is assigned, and it falls back to the dragged
	/// artifact.
	/// </summary>
	internal void UpdateSlotMode()
	{
		if (currentArtifact == null)
		{
			if (StandartItemSlot.SlotMode == StandartItemSlot.ItemSlotMode.Sell)
				SellModeOn();
			else
				SellModeOff();
		}
		else
		{
			SellModeOff();
		}

		if (buttonName != null)
		{
			var artifact = currentArtifact;
			if (artifact == null)
				artifact = ArtifactItemSlots.draggedArtifact;

			if (artifact != null)
			{
				if (artifact.CanSell(Session.sessionPlayer))
				{
					UIUtils.SetEnabled(transform, true);
					buttonPrice.text = artifact.GetSellPrice()+" [gold]";
				}
				else
				{
					UIUtils.SetEnabled(transform, false);
					buttonPrice.text = string.Empty;
				}
			}
			else
			{
				buttonPrice.text = string.Empty;
			}
		}
	}

	void StartButtonSmallAnimation()
	{
		// Name and price swap vertical positions, one moving to +27 and the other to -27, while
		// the price fades in over 0.01 seconds.
		var duration = 0.01f;

		var buyNow = TweenPosition.Begin(buttonName.gameObject, duration, new Vector2(0, 27));
		buyNow.from = new Vector2(0, -27);
		var bidPrice = TweenPosition.Begin(buttonPrice.gameObject, duration, new Vector2(0, -27));
		bidPrice.from = new Vector2(0, 27);

		var alpha = TweenAlpha.Begin(buttonPrice.gameObject, duration, 1);
		alpha.from = 0;
	}

	/// <summary>
	/// Passing null binds the currently dragged artifact, which may itself be null.
	/// </summary>
	internal void SetArtifact(Artifact item = null)
	{
		currentArtifact = item;
		if (item == null)
			currentArtifact = ArtifactItemSlots.draggedArtifact;
		UpdateSlotMode();
	}
	void ShowPopup(Artifact item = null)
	{
		if (item==null)
			item = ArtifactItemSlots.draggedArtifact;
		if (item!=null)
		GuiBase.OpenSellPopup(item,()=>
		{
			ArtifactItemSlot.UpdateCursor(true);
		});
	}
	void OnClick()
	{
		// Because && binds tighter than ||, a bound artifact always opens the popup, while a
		// dragged one opens it only outside Sell mode.
		if (currentArtifact != null || ArtifactItemSlots.draggedArtifact!=null && StandartItemSlot.SlotMode != StandartItemSlot.ItemSlotMode.Sell )
		{
			if (currentArtifact == null)
			{
				
				ShowPopup();
			}
			else
			{
				ShowPopup(currentArtifact);
				// parentPopup must be set whenever an artifact is bound.
				parentPopup.Close();
			}
		}
		else
		{
			if (StandartItemSlot.SlotMode == StandartItemSlot.ItemSlotMode.Sell)
			{
				StandartItemSlot.SlotMode = StandartItemSlot.ItemSlotMode.Menu;
				SellModeOff();
			}
			else
			{
				StandartItemSlot.SlotMode = StandartItemSlot.ItemSlotMode.Sell;
				// The stored action reads the dragged artifact when it runs, not when it is
				// registered.
				StandartItemSlot.modeAction = () =>
				{
					ShowPopup();
				};
				SellModeOn();
			}
		}
	}

	void SellModeOff()
	{
		backgroundSprite.spriteName = "flat-button-passive";
		iconSprite.spriteName = "gold-icon";
		iconSprite.MakePixelPerfect();
	}

	void SellModeOn()
	{
		backgroundSprite.spriteName = "flat-button-hover";
		iconSprite.spriteName = "gold-icon";
		iconSprite.MakePixelPerfect();
	}

	void OnDrop(GameObject go)
	{
		if (ArtifactItemSlots.draggedArtifact != null)
		{
			Debug.Log("ondrop"+ArtifactItemSlots.draggedArtifact.ArtifactKind);
			ShowPopup();
		}
	}
}
