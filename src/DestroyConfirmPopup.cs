/*
 * Shows a popup asking to confirm destroying one of the player's own buildings. SetBuilding fills
 * the icon, level and damage fill, then binds the destroy button to the given building.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class DestroyConfirmPopup : IngamePopup {
	public UILabel lvlLabel;
	public UILabel Header;
	public UILabel Descr;
	
	public UISprite ArtifactIcon;
	public UISprite Durability;
	
	public UIImageButton DestroyButton;

	internal Action onDestroySuccess;
	
	public void SetBuilding(Building building)
	{
		ArtifactIcon.spriteName = SdUtils.GetSpriteName(building.buildingKind, "icon90");
		ArtifactIcon.MakePixelPerfect();
		lvlLabel.text = building.level.ToString();
		Durability.fillAmount = 1f - building.attackable.HpPercent;

		// Assigning here replaces any earlier handler. A click destroys the building, closes the
		// popup, then notifies onDestroySuccess.
		UIEventListener.Get(DestroyButton.gameObject).onClick = delegate(GameObject go) {
			building.DestroyOwnBuilding();
			Close();
			if (onDestroySuccess != null) { 
				onDestroySuccess();
			}
		};
	}
}
