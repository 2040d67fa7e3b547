/*
 * Sets up an icon button for one monster or building kind. SetKind picks the icon90 sprite and the
 * info popup shown on click, SetPosition places buttons in rows of four and hides overflow, and
 * SetText shows an optional label.
 */
using UnityEngine;

[ExecuteInEditMode]
public class KindButton : MonoBehaviour
{

	public UISprite Sprite;
	public UIButton uiButton;

	internal const int MaxUnitsButtons = 8;
	internal const int MaxBuildingsButtons = 4;

	public UILabel Label;
	public GameObject LabelPanel;
	public UISprite LabelBack;

	public MonsterKind monsterKind;
	public BuildingKind buildingKind;
	public string text;

	void UpdateLabel(string newText){
		text = newText;
		if (string.IsNullOrEmpty (text)) {
			NGUITools.SetActive (LabelPanel, false);
		} else {
			NGUITools.SetActive(LabelPanel, true);
			Label.text = text;
		}
	}

	internal void SetKind(MonsterKind kind, SessionPlayer player = null, int monsterLevel = 0) {
		this.monsterKind = kind;
		// Resetting the other kind to None keeps only one kind set at a time.
		this.buildingKind = BuildingKind.None;
		var spriteName = SdUtils.GetSpriteName(monsterKind, "icon90");

		// A missing sprite only logs a warning, and the name is still assigned.
		if(!Sprite.atlas.GetListOfSprites().Contains(spriteName)){
			Debug.LogWarning("Atlas image not found: " + spriteName);
		}

		Sprite.spriteName = spriteName;
		uiButton.normalSprite = spriteName;
		uiButton.hoverSprite = spriteName;

		// Assigning onClick replaces any earlier handler, so a later SetKind call switches the
		// popup.
		UIEventListener.Get(this.gameObject).onClick = delegate(GameObject a) {
			GuiBase.ShowSmallUnitInfoPopup(monsterKind, player, monsterLevel);
		};

	}

	internal void SetKind(BuildingKind kind, SessionPlayer player = null, int buildingLevel = 0){
		this.monsterKind = MonsterKind.None;
		this.buildingKind = kind;
		var spriteName = SdUtils.GetSpriteName (buildingKind, "icon90");

		if(!Sprite.atlas.GetListOfSprites().Contains(spriteName)){
			Debug.LogWarning("Atlas image not found: " + spriteName);
		}

		Sprite.spriteName = spriteName; 
		uiButton.normalSprite = spriteName;
		uiButton.hoverSprite = spriteName;

		UIEventListener.Get(this.gameObject).onClick = delegate(GameObject a) {
			GuiBase.ShowSmallBuildingInfoPopup(buildingKind, player, buildingLevel);
		};
	}

	/// <summary>
	/// Buttons sit 92 apart in rows of four, centred on the first row, and each later row moves 30
	/// right and 90 down. For example, currentNumb 5 and total 6 give x = 92 + 30 - 276/2 = -16 and
	/// y = -90.
	/// </summary>
	public static Vector3 GetButtonPosition(int currentNumb, int total){
		var row = Mathf.Min(total, 4);
		var r = currentNumb / 4; 
		var c = currentNumb % 4; 

		return new Vector3(c * 92 + r * 30 - (row - 1 )* 92  / 2, - r * 90);
	}

	public void SetPosition(int currentNumb, int total, int maxButtons){
		this.transform.localPosition = KindButton.GetButtonPosition (currentNumb, total);

		// When total exceeds maxButtons, indices from maxButtons-1 onward are hidden. For example,
		// maxButtons 8 and total 10 hide indices 7 to 9.
		if(currentNumb > maxButtons || (total > maxButtons && currentNumb >= maxButtons - 1)){
			NGUITools.SetActive(this.gameObject, false);
		}
	}

	public void SetText(string newText){
		UpdateLabel (newText);
	}

	public void SetText(int escapedUnits, int total){
		// A count of 100 or more selects the Short keys, and both counts are passed as format
		// arguments.
		if (escapedUnits >= 100 || total >= 100) {
			if (escapedUnits == 0) {
				UpdateLabel(string.Format(Localization.Get("UnitKindButtonNoLossesShort"), escapedUnits, total));
			}else if(escapedUnits < total){
				UpdateLabel(string.Format(Localization.Get("UnitKindButtonSomeLossesShort"), escapedUnits, total));
			}else{
				UpdateLabel(string.Format(Localization.Get("UnitKindButtonAllLostShort"), escapedUnits, total));
			}

		} else {
			if (escapedUnits == 0) {
				UpdateLabel(string.Format(Localization.Get("UnitKindButtonNoLosses"), escapedUnits, total));
			}else if(escapedUnits < total){
				UpdateLabel(string.Format(Localization.Get("UnitKindButtonSomeLosses"), escapedUnits, total));
			}else{
				UpdateLabel(string.Format(Localization.Get("UnitKindButtonAllLost"), escapedUnits, total));
			}

		}
	}

}
