/*
 * Unit info popup: SetMonsterKind picks the unit and its corner image, then UpdatePopupContents
 * rebuilds everything from the local player. GetButtonState first calls SetConfigs to load levels,
 * configs and upgradeCost into shared fields, then derives unlockButtonState. SetPopupDescription
 * turns the same fields into stats text, and the header, button colours and labels follow from the
 * state. BuyForGold and BuyForRubies recompute the state and try the upgrade, then save and
 * refresh, or open a payment window.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmallUnitPopup : DefaultSmallPopup
{ 
	public GameObject leftCornerObject;
	public UITexture leftCornerTexture;
	
	internal MonsterKind monsterKind;
	
	MonsterConfig monsterConfig;
	MonsterLevelConfig monsterLevelConfig;
    MonsterLevelConfig monsterCurrentLevelConfig;
	
	protected override void AfterStartAnimation()
	{
		if (monsterConfig != null) monsterConfig.Reqs.PopupLacking(localPlayer);
	}
	
	internal void SetMonsterKind(MonsterKind kind)
	{
		monsterKind = kind;
		VersusImages.SetSingleTexture (leftCornerTexture, monsterKind, leftCornerObject, VersusImageKind.Small); 
		UpdatePopupContents();
	}
	
	/// <summary>
	/// Below max level, failing requirements gives LockedReqs if some fit or LockedReqsAll if none
	/// do. Passing them gives Upgrade or Unlock, depending on whether the unit is unlocked, or
	/// their NoMoney forms when gold is short of upgradeCost.
	/// </summary>
	void GetButtonState()
	{
		SetConfigs();

		if (monsterConfig == null || localPlayer == null)
		{
			unlockButtonState = UnlockButtonState.None;
			Debug.LogError("MonsterConfig or LocalPlayer == null");
			return;
		}
		
		if (maxLevel > 0)
		{
			if (currentLevel < maxLevel)
			{
				if (monsterConfig.Reqs.Fits(localPlayer))
				{
					if (localPlayer.EnoughGold(upgradeCost))
					{
						if (localPlayer.IsUnlocked(monsterKind))
							unlockButtonState = UnlockButtonState.Upgrade;
						else
							unlockButtonState = UnlockButtonState.Unlock;
					}
					else
					{
						if (localPlayer.IsUnlocked(monsterKind))
							unlockButtonState = UnlockButtonState.UpgradeNoMoney;
						else
							unlockButtonState = UnlockButtonState.UnlockNoMoney;
					}
				}
				else
				{
	                if (monsterConfig.Reqs.FitsAtLeastOne(localPlayer))
	                    unlockButtonState = UnlockButtonState.LockedReqs;
	                else
	                    unlockButtonState = UnlockButtonState.LockedReqsAll;
				}
			}
			else
			{
				// At or above max the state is MaxLevel; a level strictly above max then throws,
				// after the state was set.
				unlockButtonState = UnlockButtonState.MaxLevel;

				if (maxLevel < currentLevel)
					throw new System.Exception(
						"Unit already [ff0000]GREATER than max level: " + currentLevel + "/" + maxLevel + "[-]\n");
			}
		}
		else
		{
			// A max level of zero or less throws, so every unit needs a configured max level.
			throw new System.Exception("Alarmo!!! maxlevel for " + monsterKind + "==0! Pipec!");
		}
    }
    
    void SetConfigs()
    {
        currentHeroLevel = localPlayer.CurrentHeroLevel;
        // A unit absent from MonsterLevel reads as level 0.
        currentLevel = localPlayer.MonsterLevel.ContainsKey(monsterKind) ? localPlayer.MonsterLevel[monsterKind].GetValue() : 0;
        nextLevel = localPlayer.GetNextUpgradeLevel(monsterKind);
        maxLevel = MonstersSetup.GetMaxLevel(monsterKind);

        // With endless unlocked the cap becomes int.MaxValue, so MaxLevel is in practice not
        // reached and upgrade headers use the endless text.
        if (localPlayer.IsEndlessUnlocked())
        {
            maxLevel = int.MaxValue;
        }

        monsterConfig = MonstersSetup.GetMonsterConfig(monsterKind, true);
        // Only assigned above level 0; SetPopupDescription uses a non-null value to show
        // current-versus-next comparisons.
        if(currentLevel > 0)
        {
            monsterCurrentLevelConfig = MonstersSetup.GetMonsterLevelConfig(monsterKind, currentLevel);
        }
        if (nextLevel <= maxLevel)
        {
            monsterLevelConfig = MonstersSetup.GetMonsterLevelConfig(monsterKind, nextLevel);
            upgradeCost = localPlayer.GetNextMonsterUpgradeCost(monsterKind, nextLevel);
        }
        else
        {	
            // Past the cap, the next-level config falls back to the max level's config so the
            // description still has stats, and upgradeCost becomes -1.
            monsterLevelConfig = MonstersSetup.GetMonsterLevelConfig(monsterKind, maxLevel);
            upgradeCost = -1;
        }
    }
	
	/// <summary>
	/// GetButtonState must run first, since it refreshes the levels and configs that
	/// SetPopupDescription reads, and popupDescr must exist before SetContents uses it.
	/// </summary>
	internal void UpdatePopupContents()
	{
		GetButtonState();
		SetPopupDescription();

        if (Session.IntegrationServiceExists() && Session.IntegrationService.CanShare())
        {
            UIUtils.SetEnabled(HeaderIconObject.transform, true);
            UIEventListener.Get(HeaderIconObject.gameObject).onClick = (a) => 
            {
                // A level above 1 is shared as an upgrade; level 1 or below is shared as an
                // unlock.
                if (currentLevel > 1)
                {
                    Session.IntegrationService.ShareUpgrade(monsterKind, currentLevel, false);
                }
                else
                {
                    Session.IntegrationService.ShareUnlock(monsterKind, false);
                }
            };
        }
        else
        {
            UIUtils.SetEnabled(HeaderIconObject.transform, false);
        }
		
		int upgradeRubyCost = IntegrationService.GetGoldCostInRubies(upgradeCost);
 
		string headerText = Localization.Get(monsterKind.ToString());
		string buttonUpgradeText = string.Format(Localization.Get("Upgrade"), upgradeCost);
		string buttonUpgradeRubyText = string.Format(Localization.Get("UpgradeForRuby"), upgradeRubyCost);     
 
        // Red is the default, so states not listed below, such as None, keep a red button.
        SmallPopupButton.ButtonType buttonUpgradeType = SmallPopupButton.ButtonType.Red;
 
        switch(unlockButtonState)
        {
            case UnlockButtonState.LockedReqsAll:     
 
                buttonUpgradeType = SmallPopupButton.ButtonType.Removed;
                break;          
 
            case UnlockButtonState.LockedReqs:
 
                buttonUpgradeType = SmallPopupButton.ButtonType.Red;
                // A locked unit keeps its red button only while it has a nonzero ruby price.
                if (upgradeRubyCost == 0)
                    buttonUpgradeType = SmallPopupButton.ButtonType.Removed;
                break;     
 
            case UnlockButtonState.Unlock:
            case UnlockButtonState.Upgrade:
                buttonUpgradeType = SmallPopupButton.ButtonType.Green;
                break; 
 
            case UnlockButtonState.MaxLevel:
                buttonUpgradeType = SmallPopupButton.ButtonType.Removed;
                headerText = string.Format(Localization.Get("UnitMaxLevel"), Localization.Get(monsterKind.ToString()), maxLevel);
                break;
        
            case UnlockButtonState.UpgradeNoMoney:
                buttonUpgradeType = SmallPopupButton.ButtonType.Green;
                break;
            
            case UnlockButtonState.UnlockNoMoney:
                buttonUpgradeType = SmallPopupButton.ButtonType.Green;
                break;
        }
        switch(unlockButtonState)
        {
            case UnlockButtonState.UpgradeNoMoney:
            case UnlockButtonState.Upgrade:
                // A finite cap shows current, next and max levels, such as 3, 4 and 10; with
                // endless the max is left out.
                if (maxLevel < int.MaxValue)
                {
                    headerText = string.Format(Localization.Get("UpgradeUnit"), Localization.Get(monsterKind.ToString()), currentLevel, nextLevel, maxLevel);
                }
                else
                {
                    headerText = string.Format(Localization.Get("UpgradeUnitEndless"), Localization.Get(monsterKind.ToString()), currentLevel, nextLevel);
                }
                    
                break;
        }
        // Unlock states override the header and both button texts set above.
        switch (unlockButtonState)
        {
            case UnlockButtonState.Unlock:
            case UnlockButtonState.UnlockNoMoney:
                buttonUpgradeText = string.Format(Localization.Get("Unlock"), upgradeCost);
                buttonUpgradeRubyText = string.Format(Localization.Get("UnlockForRuby"), upgradeRubyCost);
                    headerText = string.Format(Localization.Get("UnlockingUnit"), Localization.Get(monsterKind.ToString()));
                break;
        }

        UIEventListener.Get(buttonUpgradeRuby).onClick = BuyForRubies;
        UIEventListener.Get(buttonUpgrade).onClick = BuyForGold;

        UILabel buttonUpgradeRubyLabel = buttonUpgradeRuby.transform.FindChild("ButtonLabel").GetComponent<UILabel>();
        buttonUpgradeRubyLabel.text = string.Format(buttonUpgradeRubyText, upgradeRubyCost);
        // Both buttons get the same colour type, chosen by the state.
        SmallPopupButton.SetButtonColor(buttonUpgradeType, buttonUpgradeRubyLabel, buttonUpgradeRuby.GetComponent<UISprite>(), buttonUpgradeRuby.transform);

        UILabel buttonUpgradeLabel = buttonUpgrade.transform.FindChild("ButtonLabel").GetComponent<UILabel>();
		buttonUpgradeLabel.text = buttonUpgradeText;
        SmallPopupButton.SetButtonColor(buttonUpgradeType, buttonUpgradeLabel, buttonUpgrade.GetComponent<UISprite>(), buttonUpgrade.transform);
        
		SetContents(
            headerText,
			SdUtils.GetSpriteName(monsterKind, "icon90"),
			Localization.Get(monsterKind.ToString()),
			Localization.Get(monsterKind + "Descr"),
			new string[] { monsterConfig.ToPopup(localPlayer), popupDescr });
			
	}
			
	/// <summary>
	/// Re-reads the state on click because gold or level may have changed since the popup was
	/// drawn.
	/// </summary>
	void BuyForGold(GameObject go)
	{
		GetButtonState();

		bool cannotPaySilly = false;
		switch(unlockButtonState)
		{
			case UnlockButtonState.UpgradeNoMoney:
			case UnlockButtonState.UnlockNoMoney:
				cannotPaySilly = true;
				break;
		}
		
		if(cannotPaySilly)
		{
            // Short of gold: the gold payment window receives UpdatePopupContents and a retry of
            // this same purchase as callbacks.
            GuiBase.OpenGoldPaymentWindow(upgradeCost, "YouNeedMoreGoldDescr2", UpdatePopupContents, ()=>BuyForGold(go));
		}
		else if (localPlayer.UpgradeMonster(monsterKind, 0))
		{
			// Reached after UpgradeMonster succeeds with 0 where BuyForRubies passes the ruby
			// cost; locked states also try it, and a false result shows the cannot-upgrade popup.
			Session.SaveToServer(false, true, false);
			RunSuccessParticles(buttonUpgrade);
			UpdatePopupContents();
			
			// UpdatePopupContents above has already moved currentLevel to the new level, so 1 here
			// means the unit was just unlocked.
			if (currentLevel == 1)
			{
                GuiBase.ShowShareUnitPopup(monsterKind, currentLevel);
			}
			else
			{
				DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(monsterKind), currentLevel);	
			}
		}		
		else
		{
			SmallPopup.CallSmallPopup(this.transform, Localization.Get("CannotUpgrade"), SdUtils.GetSpriteName(monsterKind, "icon90"), string.Empty, string.Format(Localization.Get("CannotUpgradeUnit"), Localization.Get(monsterKind.ToString())), null, null, false);
		}
	}
		
	void BuyForRubies(GameObject go)
	{
		GetButtonState();
		// The ruby price is derived from the gold upgradeCost; a failed upgrade opens the payment
		// window with UpdatePopupContents as its callback.
		int rubyCost = IntegrationService.GetGoldCostInRubies(upgradeCost);
		if (localPlayer.UpgradeMonster(monsterKind, rubyCost))
		{
			Session.SaveToServer(false, true, false);
			RunSuccessParticles(buttonUpgradeRuby);
			UpdatePopupContents();
			
			if (currentLevel == 1)
			{
                GuiBase.ShowShareUnitPopup(monsterKind, currentLevel);
			}
			else
			{
				DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(monsterKind), currentLevel);	
			}
		}
		else
		{
			GuiBase.OpenPaymentWindow(UpdatePopupContents);
		}
	}
	
	/// <summary>
	/// Builds popupDescr as one line per unit stat, then a block per spell. Where current and next
	/// values differ, a line shows the current value, then the next in yellow and the change in
	/// green.
	/// </summary>
	void SetPopupDescription()
	{
		System.Text.StringBuilder popupBuilder = new System.Text.StringBuilder(1024);
		
        List<KeyValuePair<string, string>> unitLevelCurrentStats = null;
        if(monsterCurrentLevelConfig != null)
        {
            unitLevelCurrentStats = monsterCurrentLevelConfig.UnitLevelConfig.ToPopupList();
        }
        List<KeyValuePair<string, string>> unitLevelNextStats = monsterLevelConfig.UnitLevelConfig.ToPopupList();
        
        // Current and next stat lists are read by the same index, so they must list the same stats
        // in the same order; before unlock only next-level stats exist.
        int cnt = unitLevelCurrentStats != null ? unitLevelCurrentStats.Count : unitLevelNextStats.Count;
        
        for (int i = 0; i < cnt; i++)
        {
            if (unitLevelCurrentStats != null && unitLevelNextStats != null && unitLevelCurrentStats[i].Value != unitLevelNextStats[i].Value)
            {
                string compareSign;
                // Differing values must parse as floats. The sign comes from the comparison and
                // the amount from the absolute difference: current 10 and next 12 print 12 (+2),
                // while current 5 and next 4 print 4 (-1).
                if (float.Parse(unitLevelCurrentStats[i].Value) > float.Parse(unitLevelNextStats[i].Value))
                {
                    compareSign = " [right]  [ffff00]{0}[-] [008800](-{1})[-]";
                }
                else
                {
                    compareSign = " [right]  [ffff00]{0}[-] [008800](+{1})[-]";
                }
                
                // The stat key is itself a format string that takes the value.
                popupBuilder.AppendFormat(unitLevelCurrentStats[i].Key, unitLevelCurrentStats[i].Value);
                popupBuilder.AppendFormat(compareSign, unitLevelNextStats[i].Value,
                    System.Math.Abs(float.Parse(unitLevelNextStats[i].Value) - float.Parse(unitLevelCurrentStats[i].Value)));
            }
            else
            {
                // Equal values, or no current stats, show a single value, taken from the current
                // stats when present.
                List<KeyValuePair<string, string>> statsToShow = unitLevelCurrentStats != null ? unitLevelCurrentStats : unitLevelNextStats;
                popupBuilder.AppendFormat(statsToShow[i].Key, statsToShow[i].Value);
            }

            popupBuilder.AppendLine();
		}
		
		popupBuilder.AppendLine();

	    // Each spell lists its stats at the current level, only once the unit is unlocked, and at
	    // the next level, only while that level is within the cap.
	    foreach (var spellConfig in monsterConfig.SpellConfig)
		{
			var spellKind = spellConfig.SpellKind;
			
			var spellPrefabConfig = PrefabLibrary.GetSpellPrefabConfig(spellKind, true);
			if (spellPrefabConfig == null)
				continue;
			
			var spell = spellPrefabConfig.GetComponent<Spell>();
            SpellLevelConfig spellLevelCurrent = null;
			
            if (currentLevel > 0)
            {
                spellLevelCurrent = spellConfig.MakeLevel(currentLevel, currentHeroLevel);
            }

			SpellLevelConfig spellLevelUpgraded = null;
            if (nextLevel <= maxLevel)
            {
                spellLevelUpgraded = spellConfig.MakeLevel(nextLevel, currentHeroLevel);
            }
            
			List<KeyValuePair<string, string>> currentSpellStats = null;
			List<KeyValuePair<string, string>> upgradedSpellStats = null;
			if (spellLevelCurrent != null)
            {
	            currentSpellStats = spell.ToPopup(spellLevelCurrent, spellKind);
            }
			if (spellLevelUpgraded != null)
            {
				upgradedSpellStats = spell.ToPopup(spellLevelUpgraded, spellKind);
            }
			
            // Spells with no stat rows get no heading.
            int spellPopupStatsCount = currentSpellStats != null ? currentSpellStats.Count : upgradedSpellStats.Count;
			if (spellPopupStatsCount <= 0)
                continue;

            popupBuilder.Append("[ffff00]").Append(Localization.Get(spellKind.ToString())).Append("[-]\n");

            for (int i = 0; i < spellPopupStatsCount; i++)
			{
				// With only one side available, rows print without comparison.
				if (currentSpellStats == null)
				{
                    KeyValuePair<string, string> popupSpellLevelConfig = upgradedSpellStats[i];
					popupBuilder.AppendLine(string.Format(popupSpellLevelConfig.Key, popupSpellLevelConfig.Value));
					continue;
				}

				if (upgradedSpellStats == null)
				{
                    KeyValuePair<string, string> popupSpellLevelConfig = currentSpellStats[i];
					popupBuilder.Append(string.Format(popupSpellLevelConfig.Key, popupSpellLevelConfig.Value)).AppendLine();
					continue;
				}
				
                KeyValuePair<string, string> popupSpellLevelConfigForCurrentSpell = currentSpellStats[i];
                KeyValuePair<string, string> popupSpellLevelConfigForUpgradedSpell = upgradedSpellStats[i];

				string compareSign = string.Empty;
				
				float currentValue;
				float upgradedValue;
				
				if(float.TryParse(popupSpellLevelConfigForCurrentSpell.Value, out currentValue) &&
				   float.TryParse(popupSpellLevelConfigForUpgradedSpell.Value, out upgradedValue))
				{
					// The change is rounded to 3 decimals through decimal, so 1.5 to 1.75 gives
					// +0.25. A negative change already carries its minus sign, and zero adds no
					// suffix.
					float part = (float)System.Math.Round((decimal)(upgradedValue - currentValue), 3);
					
					if (part > 0)
                    {
						compareSign = " [right] [ffff00]" + popupSpellLevelConfigForUpgradedSpell.Value + "[-] [008800](+" + part + ")[-]";
                    }
					else if (part < 0)
                    {
						compareSign = " [right] [ffff00]" + popupSpellLevelConfigForUpgradedSpell.Value + "[-] [008800](" + part + ")[-]";
                    }
					
				}
				else if(popupSpellLevelConfigForCurrentSpell.Value != popupSpellLevelConfigForUpgradedSpell.Value)
				{
					// Non-numeric values that differ show the new value without a change amount.
					compareSign = " [right] [ffff00]" + popupSpellLevelConfigForUpgradedSpell.Value + "[-]";
				}

				// The key is formatted with the current value, then the comparison suffix is
				// appended if there is one.
				popupBuilder.Append(string.Format(popupSpellLevelConfigForCurrentSpell.Key, popupSpellLevelConfigForCurrentSpell.Value)).Append(compareSign).Append("\n");
			}
			popupBuilder.AppendLine();
		}

		// Stored for UpdatePopupContents to pass to SetContents.
		popupDescr = popupBuilder.ToString();
    }
}
