/*
 * Drives one unit card in an unlock/upgrade menu. SetMonsterKind binds a monster kind and calls
 * GetNewState, which reads the player's level, gold and requirements through SetConfigs, picks an
 * UnlockButtonState and hands it to SetState to restyle the card. Clicking opens a small unit
 * popup whose hide callback reruns GetNewState, so the card reflects any purchase made there. The
 * static helpers find every loaded button and popup for a kind so that all of them can be
 * refreshed together.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnitUnlockButton : DefaultUnlockButton
{
	internal  MonsterKind monsterKind;
	internal  MonsterConfig monsterConfig;
	
	private  MonsterLevelConfig monsterLevelConfig;
	private  MonsterLevelConfig monsterCurrentLevelConfig;

	private Transform otherPrice;
	private UILabel labelHealth;
	private UILabel labelTime;

	private void Awake()
	{
		// ManualAwake runs before the child lookups; the card expects an "OtherIcons" child
		// holding "LabelHealth" and "LabelTime", or the GetComponent calls fail.
		ManualAwake();
		otherPrice = transform.FindChild("OtherIcons");
		labelHealth = otherPrice.FindChild("LabelHealth").GetComponent<UILabel>();
		labelTime = otherPrice.FindChild("LabelTime").GetComponent<UILabel>();
	}
	
	
	public void SetMonsterKind(MonsterKind monsterKind){
		this.initialized = true;
		// monsterKind must be assigned before GetNewState, because SetConfigs reads it for every
		// lookup.
		this.monsterKind = monsterKind;
		buttonName.text = Localization.Get(monsterKind.ToString());
		transform.name = monsterKind.ToString();
		
		GetNewState();
	}
	
	public void SetPositionIndex(int i)
	{
		// On phones cards stack in one column 320 apart (index 0 at y 55, index 1 at y -265).
		// Otherwise two columns 148 apart: index 0 sits at (-235, 155), index 1 at (246, 155),
		// index 2 at (-235, 7). From index 6 on, the integer division i / 6 drops the -235 offset,
		// so index 6 lands at (0, -289).
		if (UI.IsPhone) {
			transform.localPosition = new Vector3(0, -320*i + 55, 0);
			transform.localScale = new Vector3(2, 2, 1);				
		} else {
			transform.localPosition = new Vector3((int)(481 * (i % 2) - (235) * (1 - i / 6)), (int)(-148 * (i / 2) + 155), -30);			
		}
	}
	 
	private void SetConfigs()
	{
		currentHeroLevel = Session.sessionPlayer.CurrentHeroLevel;
		// A kind missing from MonsterLevel counts as level 0, meaning not yet owned.
		currentLevel = Session.sessionPlayer.MonsterLevel.ContainsKey(monsterKind) ? Session.sessionPlayer.MonsterLevel[monsterKind].GetValue() : 0;
	    nextLevel = Session.sessionPlayer.GetNextUpgradeLevel(monsterKind);
	    maxLevel = MonstersSetup.GetMaxLevel(monsterKind);
		// With endless mode unlocked there is no cap, so the MaxLevel state can only be reached
		// when that mode is locked.
		if (Session.sessionPlayer.IsEndlessUnlocked()) {
			maxLevel = Int32.MaxValue;
		}
		this.monsterConfig = MonstersSetup.GetMonsterConfig(monsterKind, true);
		
		// Only assigned when the unit is owned; SetState prefers it over the next-level config for
		// the stat labels.
		if (currentLevel > 0) {
			this.monsterCurrentLevelConfig = MonstersSetup.GetMonsterLevelConfig(monsterKind, currentLevel);
		}
		
		if (nextLevel <= maxLevel) {
			monsterLevelConfig = MonstersSetup.GetMonsterLevelConfig(monsterKind, nextLevel);
			upgradeCost = Session.sessionPlayer.GetNextMonsterUpgradeCost(monsterKind, nextLevel);
		} else {
			monsterLevelConfig = MonstersSetup.GetMonsterLevelConfig(monsterKind, maxLevel);
			upgradeCost = -1;
		}
	}
	
	protected internal override void GetNewState()
	{
		UnlockButtonState newState;
		SetConfigs();
		if (maxLevel > 0) {
			if (currentLevel < maxLevel) {
				if (this.monsterConfig.Reqs.Fits(Session.sessionPlayer)) {
			        if (Session.sessionPlayer.EnoughGold(upgradeCost)) {
			            if (Session.sessionPlayer.IsUnlocked(monsterKind))							
							newState = UnlockButtonState.Upgrade;	
						else 
							newState = UnlockButtonState.Unlock;	
			        } else {
						if (Session.sessionPlayer.IsUnlocked(monsterKind))							
							newState = UnlockButtonState.UpgradeNoMoney;
						else 
							newState = UnlockButtonState.UnlockNoMoney;											
					}
			   } else if (monsterConfig.Reqs.FitsAtLeastOne(Session.sessionPlayer)) {
					newState = UnlockButtonState.LockedReqs;
				} else 
					newState = UnlockButtonState.LockedReqsAll;
		    } else {
				newState = UnlockButtonState.MaxLevel;
				// The state is assigned before this check, but the throw stops SetState from
				// running.
				if (maxLevel < currentLevel) {
					throw new Exception("Unit already " + 
						"[ff0000]GREATER than max level: " + currentLevel + "/" + maxLevel + "[-]\n");
				}
			}	
		} else {
			// Any max level of zero or below is treated as a setup error.
			throw new Exception("Alarmo!!! maxlevel for " + monsterKind + "==0! Pipec!");
		} 
		
		SetState(newState);
	}
	
	
	
	private void SetState(UnlockButtonState newUnlockButtonState)
	{
		unlockButtonState = newUnlockButtonState;
		bool setArrowTrue = false;
		bool setLevelTrue = false;
		
		icon.spriteName = SdUtils.GetSpriteName(monsterKind, "icon90");
		HeaderBg.color = NGUIText.ParseColor("00E4FF");
		ButtonBackground.spriteName = "unlock-small-panel";
		
		// In endless mode the level reads as a bare number such as "3"; otherwise as "3/10".
		if (maxLevel == Int32.MaxValue) {
			level.text = currentLevel.ToString();
		} else {
			level.text = currentLevel + "/" + maxLevel;
		}
		// If neither config is set, the health and time labels keep whatever text they already
		// had.
		if (this.monsterCurrentLevelConfig != null)
		{
			this.labelTime.text = string.Format("{0:0}", this.monsterCurrentLevelConfig.BuildCooldown);
			this.labelHealth.text = string.Format("{0:0}", this.monsterCurrentLevelConfig.UnitLevelConfig.MaxHP);
		}
		else if (this.monsterLevelConfig!= null)
		{
			this.labelTime.text = string.Format("{0:0}", this.monsterLevelConfig.BuildCooldown);
			this.labelHealth.text = string.Format("{0:0}", this.monsterLevelConfig.UnitLevelConfig.MaxHP);
		}

		labelGold.text = "[gold] " + upgradeCost;
		goldBuyLabel.text = "[gold] " + upgradeCost;
		reqsDescr.text = string.Empty;	
		UIButtonScale scale = transform.GetComponent<UIButtonScale>();
		scale.enabled = false;
		
		price.localPosition = (Vector2)new Vector2(15, 0);
		price.localScale = (Vector2)new Vector2(1, 1);
		
		NGUITools.SetActive(price.gameObject, true);
		NGUITools.SetActive(otherPrice.gameObject, true);
		NGUITools.SetActive(PriceBuy.gameObject, false);
		NGUITools.SetActive(frame.gameObject, true);
		NGUITools.SetActive(frameBg.gameObject, true);
		NGUITools.SetActive(HeaderBg.gameObject, true);
		NGUITools.SetActive(buttonName.gameObject, true);
		NGUITools.SetActive(icon.gameObject, true);
		
	    // Re-enables a card that an earlier LockedReqsAll state turned off.
	    if (unlockButtonState != UnlockButtonState.LockedReqsAll) {
			transform.SetEnabled(true);
		}
		
		switch (unlockButtonState)
		{
			// Fully locked cards show only the locked background and stay clickable only when
			// GlobalSetup.Cheats is on.
			case UnlockButtonState.LockedReqsAll:
				ButtonBackground.spriteName = "unlock-small-panel-locked";
				if (!GlobalSetup.Cheats) {
					transform.SetEnabled(false);
				}
				
				NGUITools.SetActive(price.gameObject, false);
				NGUITools.SetActive(otherPrice.gameObject, false);
				NGUITools.SetActive(frame.gameObject, false);
				NGUITools.SetActive(frameBg.gameObject, false);
				NGUITools.SetActive(HeaderBg.gameObject, false);
				NGUITools.SetActive(buttonName.gameObject, false);
				NGUITools.SetActive(icon.gameObject, false);		
			break;
			// The unit is hidden behind an unknown icon, and the price is shrunk and moved aside
			// so the requirements text has room.
			case UnlockButtonState.LockedReqs:
				HeaderBg.color = new Color(1.0f, 0.0f, 0.0f, 0.6f);
				icon.spriteName = "unknown-unit";
				reqsDescr.text = string.Format(Localization.Get("Requirements"), monsterConfig.Reqs.ToString(Session.sessionPlayer));
				
				price.localPosition = (Vector2)new Vector2(-150, -43);
				price.localScale = (Vector2)new Vector2(0.5f, 0.5f);
				
				NGUITools.SetActive(otherPrice.gameObject, false);
			break;
			// Unlock and UnlockNoMoney look the same here; the two states still differ in
			// unlockButtonState.
			case UnlockButtonState.UnlockNoMoney:
				scale.enabled = true;
				upgradeArrow.spriteName = "unlock-green";
				setArrowTrue = true;
				
				NGUITools.SetActive(price.gameObject, false);
				NGUITools.SetActive(otherPrice.gameObject, false);
				NGUITools.SetActive(PriceBuy.gameObject, true);		// enable BG
			break;
			case UnlockButtonState.Unlock:
				scale.enabled = true;
				upgradeArrow.spriteName = "unlock-green";
				setArrowTrue = true;
				
				NGUITools.SetActive(price.gameObject, false);
				NGUITools.SetActive(otherPrice.gameObject, false);
				NGUITools.SetActive(PriceBuy.gameObject, true);		// enable BG
			break;
			case UnlockButtonState.UpgradeNoMoney:
				setLevelTrue = true;
				scale.enabled = true;
				upgradeArrow.spriteName = "upgrade-green";
				setArrowTrue = true;				
			break;			
			case UnlockButtonState.Upgrade:
				setLevelTrue = true;
				setArrowTrue = true;
				upgradeArrow.spriteName = "upgrade-green";
				scale.enabled = true;
			break;
			case UnlockButtonState.MaxLevel:
				HeaderBg.color = NGUIText.ParseColor("FFBD44");
				reqsDescr.text = string.Format(Localization.Get("UnitAlreadyMaxLevel"), maxLevel);
				level.color = new Color(1.0f, 1.0f, 0.0f);	// Yellow
				setLevelTrue = true;
				NGUITools.SetActive(price.gameObject, false);	
			break;
		}
		
		NGUITools.SetActive(upgradeArrow.gameObject, setArrowTrue);
		NGUITools.SetActive(levelObject, setLevelTrue);		
	}
	
	override protected void Activate(GameObject go)
	{
		// Passing GetNewState as the callback refreshes this card after the popup closes.
		GuiBase.ShowSmallUnitPopup(monsterKind, Session.sessionPlayer, GetNewState);	// GetNewState is the OnHideCallback method
	}	
	
	static public List<UnitUnlockButton> FindButton(MonsterKind monsterKind)
	{
		List<UnitUnlockButton> buttons = new List<UnitUnlockButton>();
		// FindObjectsOfType scans the loaded scene objects on every call, so these helpers cost
		// more as the scene grows.
		foreach (UnitUnlockButton button in FindObjectsOfType(typeof(UnitUnlockButton)))
		{
			if (button.monsterKind == monsterKind)
			{
				buttons.Add(button);
			}
		}
		return buttons;
	}

	static public List<SmallUnitPopup> FindPopup(MonsterKind monsterKind)
	{
		List<SmallUnitPopup> popups = new List<SmallUnitPopup>();
		foreach (SmallUnitPopup popup in FindObjectsOfType(typeof(SmallUnitPopup)))
		{
			if (popup.monsterKind == monsterKind)
			{
				popups.Add(popup);
			}
		}
		return popups;
	}		
	
	static public void UpdateButtonsAndPopups(MonsterKind monsterKind)
	{
		// Buttons and popups for the same kind are refreshed together so that all of them show the
		// same level and cost.
		foreach (UnitUnlockButton unitButton in FindButton(monsterKind))
		{
			unitButton.GetNewState();
		}
		foreach (SmallUnitPopup popup in FindPopup(monsterKind))
		{
			popup.UpdatePopupContents();
		}
	}	
}
