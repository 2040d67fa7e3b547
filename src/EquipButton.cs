/*
 * A button for equipping or unequipping artifacts. It acts on the artifact bound through
 * SetArtifact or, if none is bound, on ArtifactItemSlots.draggedArtifact. Clicking with neither
 * one toggles the global StandartItemSlot.SlotMode between Equip and Menu; entering Equip mode
 * stores a modeAction that equips whatever is being dragged. UpdateSlotMode picks the look through
 * EquipModeOn or EquipModeOff and enables the button only when the artifact can be equipped or is
 * already equipped. Equip chooses between equipping and unequipping, saves on success, and opens a
 * popup when there is no room.
 */
using UnityEngine;

public class EquipButton : MonoBehaviour
{
	public UISprite backgroundSprite;
	public UISprite iconSprite;
	public UILabel equipLabel;
	/// <summary>
	/// Slot the dragged artifact came from, captured in Equip so that slot can be synced after a
	/// successful equip; it keeps its old value when Equip is given an explicit artifact.
	/// </summary>
	private ArtifactItemSlot CurrentSlot;
	private Artifact currentArtifact;
	internal ArtifactMenuPopup parentPopup;
	public UILabel buttonName;
	public UILabel buttonPrice;
	
	
	private void Start()
	{
		UpdateSlotMode();
	}
	
	internal void UpdateSlotMode()
	{
		// A bound artifact always gets the passive equip/unequip look; only an unbound button
		// follows the global slot mode.
		if (currentArtifact == null)
		{
			if (StandartItemSlot.SlotMode == StandartItemSlot.ItemSlotMode.Equip)
			{
				EquipModeOn();
			}
			else
			{
				EquipModeOff();
			}
		}
		else
		{
			EquipModeOff();
		}
		if (buttonName != null)
		{
			// The bound artifact takes precedence over the dragged one.
			Artifact artifact = currentArtifact ?? ArtifactItemSlots.draggedArtifact;
			if (artifact != null)
			{
				// An equipped artifact keeps the button enabled even if it can no longer be
				// equipped, so unequipping stays possible; the price label is cleared on every
				// path.
				if (artifact.CanBeEquipped(Session.sessionPlayer) || Session.sessionPlayer.IsEquipped(artifact))
				{
					UIUtils.SetEnabled(this.transform, true);
					buttonPrice.text = string.Empty;
					return;
				}
				UIUtils.SetEnabled(this.transform, false);
				buttonPrice.text = string.Empty;
				return;
			}
			else
			{
				buttonPrice.text = string.Empty;
			}
		}
	}
	
	private void StartButtonSmallAnimation()
	{
		// At 0.01 seconds the tweens finish almost at once: the name slides from -27 to 27, and
		// the price slides from 27 to -27 while fading in.
		float duration = 0.01f;
		TweenPosition.Begin(this.buttonName.gameObject, duration, new Vector2(0f, 27f)).from = new Vector2(0f, -27f);
		TweenPosition.Begin(this.buttonPrice.gameObject, duration, new Vector2(0f, -27f)).from = new Vector2(0f, 27f);
		TweenAlpha.Begin(this.buttonPrice.gameObject, duration, 1f).from = 0f;
	}
	
	private void OnClick()
	{
		// With an artifact available the click acts on it; otherwise it toggles the global slot
		// mode.
		if (currentArtifact != null || ArtifactItemSlots.draggedArtifact != null)
		{
			if (currentArtifact == null)
			{
				Equip(null);
			}
			else
			{
				Equip(currentArtifact);
				if (parentPopup != null)
				{
					parentPopup.RefreshData();
				}
			}
			if (StandartItemSlot.SlotMode == StandartItemSlot.ItemSlotMode.Equip)
			{
				Debug.Log("Setting artifact to nullll!");
				// Rebinds to the current dragged artifact, or to none, and refreshes the look.
				this.SetArtifact(null);
				return;
			}
		}
		else
		{
			if (StandartItemSlot.SlotMode == StandartItemSlot.ItemSlotMode.Equip)
			{
				StandartItemSlot.SlotMode = StandartItemSlot.ItemSlotMode.Menu;
				EquipModeOff();
				return;
			}
			StandartItemSlot.SlotMode = StandartItemSlot.ItemSlotMode.Equip;
			// The delegate reads draggedArtifact only when it is invoked, not when it is stored.
			StandartItemSlot.modeAction = delegate()
			{
				Equip(null);
			};
			EquipModeOn();
		}
	}
	
	private void EquipModeOff()
	{
		Artifact artifact = currentArtifact ?? ArtifactItemSlots.draggedArtifact;
		this.backgroundSprite.spriteName = "flat-button-passive";
		// Shows Unequip when the artifact is equipped or sits in any non-backpack slot; this is
		// the same test Equip uses, so the label matches the action taken.
		if (artifact != null && (Session.sessionPlayer.IsEquipped(artifact) || (artifact.CurrentStandartItemSlot != null && artifact.CurrentStandartItemSlot.artifactSlot != ArtifactItemSlot.ArtifactKind.ArtifactSlot_Backpack)))
		{
			this.equipLabel.text = Localization.Get("UnequipArtifact");
			this.iconSprite.spriteName = "unequip-blue";
		}
		else
		{
			this.equipLabel.text = Localization.Get("EquipArtifact");
			this.iconSprite.spriteName = "equip-blue";
		}
		this.iconSprite.MakePixelPerfect();
	}
	
	private void EquipModeOn()
	{
		this.equipLabel.text = Localization.Get("EquipArtifact");
		this.backgroundSprite.spriteName = "flat-button-hover";
		this.iconSprite.spriteName = "equip-blue";
		this.iconSprite.MakePixelPerfect();
	}
	
	internal void SetArtifact(Artifact item = null)
	{
		this.currentArtifact = item;
		// Calling SetArtifact() with no argument binds the button to the drag in progress.
		if (item == null)
		{
			this.currentArtifact = ArtifactItemSlots.draggedArtifact;
		}
		this.UpdateSlotMode();
	}
	
	private void Equip(Artifact item = null)
	{
		if (item == null)
		{
			item = ArtifactItemSlots.draggedArtifact;
			if (item != null)
			{
				this.CurrentSlot = item.CurrentStandartItemSlot;
			}
		}
		Artifact artifact = item;
		if (artifact == null)
		{
			Debug.Log("currentArtifact is null");
			return;
		}
		SessionPlayer sessionPlayer = Session.sessionPlayer;
		// True selects the unequip path.
		bool flag = sessionPlayer.IsEquipped(artifact) || (artifact.CurrentStandartItemSlot != null && artifact.CurrentStandartItemSlot.artifactSlot != ArtifactItemSlot.ArtifactKind.ArtifactSlot_Backpack);
		if (flag)
		{
			Debug.Log("!Unequipping: " + artifact);
			if (sessionPlayer.UnequipArtifact(artifact, false))
			{
				Session.SoftSave();
			}
			else
			{
				Debug.Log("No place for UNequip!");
				// Unequip failed, so a buy-slot popup opens; its callback retries Equip on the
				// same artifact, because item was already resolved from the drag.
				GuiBase.OpenBuySlotPopup(artifact, delegate
				{
					this.Equip(item);
				});
				if (this.parentPopup != null)
				{
					this.parentPopup.RefreshData();
				}
			}
		}
		else
		{
			Debug.Log("!Equipping: " + artifact);
			if (sessionPlayer.EquipArtifact(artifact, 0))
			{
				Session.SoftSave();
				if (this.CurrentSlot != null)
				{
					this.CurrentSlot.Sync();
				}
			}
			else
			{
				Debug.Log("No place for equip!");
				GuiBase.ShowArtifactPopup(artifact, null, ArtifactPopup.PopupType.ArtifactEquipFailed, Localization.Get("EquipFailed"), Localization.Get("EquipFailedDescr"), "equip-blue", false, false, null);
				if (this.parentPopup != null)
				{
					this.parentPopup.RefreshData();
				}
			}
		}
	}
	
	private void OnDrop(GameObject go)
	{
		// Dropping a dragged artifact on the button equips or unequips it, just like a click.
		if (ArtifactItemSlots.draggedArtifact != null)
		{
			Debug.Log("ondrop" + ArtifactItemSlots.draggedArtifact.ArtifactKind);
			this.Equip(null);
		}
	}
}
