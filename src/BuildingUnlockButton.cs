/*
 * Drives one building's unlock/upgrade tile in an upgrade screen. SetBuildingRole picks the
 * building kind from the player's race and a role, then calls GetNewState. GetNewState reloads
 * level, cost and config data through SetConfigs, chooses an UnlockButtonState from max level,
 * requirements, gold and unlock status, and hands it to SetState. SetState resets every widget to
 * a default look and then applies the per-state differences. Clicking opens a small building popup
 * that calls GetNewState again when done. The static helpers find every live button and popup for
 * a kind so they can all be refreshed together after a change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class BuildingUnlockButton : DefaultUnlockButton
{
    /// <summary>
    /// Set only by SetBuildingRole; every other method reads it, so SetBuildingRole must run before
    /// GetNewState.
    /// </summary>
    internal BuildingKind buildingKind;
    BuildingRole buildingRole;
    internal BuildingConfig buildingConfig;

    UILabel labelWood;
    UILabel labelCrystal;
    UILabel labelHealth;
    UILabel labelTime;

    UILabel descrBottom;
    Transform otherPrice;

    /// <summary>
    /// Config of the next level (nextLevel); used for cost and as fallback display data when
    /// nothing is unlocked yet.
    /// </summary>
    BuildingLevelConfig buildingLevelConfig = null;
    /// <summary>
    /// Config of the level the player already has; assigned only when currentLevel is above zero,
    /// and preferred over buildingLevelConfig when filling labels.
    /// </summary>
    BuildingLevelConfig buildingCurrentLevelConfig = null;

    public BuildingUnlockButton()
        : base()
    {
    }

    /// <summary>
    /// Marks the button as initialized, resolves buildingKind for the player's race, sets the
    /// localized title and computes the first visual state.
    /// </summary>
    public void SetBuildingRole(BuildingRole role)
    {
        initialized = true;
        buildingRole = role;
        buildingKind = BuildingsSetup.GetBuildingKind(Session.sessionPlayer.Race, buildingRole);
        buttonName.text = Localization.Get(buildingKind.ToString());
        GetNewState();


    }
    /// <summary>
    /// Refreshes the inherited level fields and cost from the session player and BuildingsSetup;
    /// GetNewState calls it first on every refresh, so the state always reflects current player
    /// data.
    /// </summary>
    void SetConfigs()
    {
        if (this == null)
        {
            Debug.LogWarning("Set conigs for build unlock button = null");
            return;
        }

        transform.name = buildingKind.ToString();
        maxLevel = BuildingsSetup.GetMaxLevel(buildingKind);
        currentLevel = Session.sessionPlayer.GetBuildingUnlockedLevel(buildingKind);
        currentHeroLevel = Session.sessionPlayer.CurrentHeroLevel;
        nextLevel = Session.sessionPlayer.GetNextUpgradeLevel(buildingKind);
        // The next-level config and its research cost are read only when a next level exists
        // within maxLevel.
        if (nextLevel <= maxLevel)
        {
            buildingLevelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, nextLevel);
            upgradeCost = (int)buildingLevelConfig.ResearchUnlockCost;
        }
        if (currentLevel > 0)
        {
            buildingCurrentLevelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, currentLevel);
        }

        buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);

    }

    /// <summary>
    /// Places the tile by its index i. On phones tiles stack in one column at double scale: i = 0
    /// gives y = 55, i = 1 gives y = -445. Elsewhere tiles fill two columns: i = 3 gives x = 493 *
    /// 1 - 255 = 238 and y = -238 * 1 + 150 = -88.
    /// </summary>
    public void SetPositionIndex(int i)
    {
        if (UI.IsPhone)
        {
            transform.localPosition = new Vector3(0, -500 * i + 555 - 500, 0);
            transform.localScale = new Vector3(2, 2, 1);
        }
        else
        {
            transform.localPosition = new Vector3(493 * (i % 2) - 255, -238 * (i / 2) + 380 - 230, -30);
        }

    }

	/// <summary>
	/// ManualAwake runs before the child lookups. The prefab must contain OtherIcons with
	/// LabelWood, LabelCrystal, LabelHealth and LabelTime, plus a DescrBottom label, or
	/// GetComponent is reached through a null.
	/// </summary>
	void Awake()
	{
		ManualAwake();
        otherPrice = transform.FindChild("OtherIcons");

        labelWood = otherPrice.FindChild("LabelWood").GetComponent<UILabel>();
        labelCrystal = otherPrice.FindChild("LabelCrystal").GetComponent<UILabel>();
        labelHealth = otherPrice.FindChild("LabelHealth").GetComponent<UILabel>();
        labelTime = otherPrice.FindChild("LabelTime").GetComponent<UILabel>();
        descrBottom = transform.FindChild("DescrBottom").GetComponent<UILabel>();
    }

	/// <summary>
	/// State rules, checked in order: no next level gives MaxLevel; unmet requirements give
	/// LockedReqs if at least one fits, else LockedReqsAll; otherwise gold and unlock status choose
	/// Unlock, Upgrade or their NoMoney variants.
	/// </summary>
	internal protected override void GetNewState()
	{
		SetConfigs();

        UnlockButtonState newUnlockButtonState;
        // A max level of zero or less is treated as broken config and throws instead of drawing a
        // state.
        if (maxLevel > 0)
        {
            if (currentLevel < maxLevel)
            {
                // Requirements are checked before gold, so a player lacking both sees a locked
                // state and never a NoMoney one.
                if (buildingConfig.Reqs.Fits(Session.sessionPlayer))
                {
                    if (Session.sessionPlayer.EnoughGold(upgradeCost))
                    {
                        if (Session.sessionPlayer.IsUnlocked(buildingKind))
                        {
                            newUnlockButtonState = UnlockButtonState.Upgrade;
                        }
                        else
                        {
                            newUnlockButtonState = UnlockButtonState.Unlock;
                        }
                    }
                    else
                    {
                        if (Session.sessionPlayer.IsUnlocked(buildingKind))
                            newUnlockButtonState = UnlockButtonState.UpgradeNoMoney;
                        else
                            newUnlockButtonState = UnlockButtonState.UnlockNoMoney;
                    }

                }
                else
                {
                    newUnlockButtonState = buildingConfig.Reqs.FitsAtLeastOne(Session.sessionPlayer) ? UnlockButtonState.LockedReqs : UnlockButtonState.LockedReqsAll;
                }
            }
            else
            {
                // MaxLevel is chosen first, but a current level above the maximum still throws
                // before SetState is reached.
                newUnlockButtonState = UnlockButtonState.MaxLevel;
                if (maxLevel < currentLevel)
                {
                    throw new Exception("Building already [ff0000]GREATER than max level" + ": " + currentLevel + "/" + maxLevel + "[-]" + "\n");
                }
            }
        }
        else
        {
            throw new Exception("Alarmo!!! maxlevel for " + buildingKind + "==0! Pipec!");
        }
        SetState(newUnlockButtonState);
	}

	/// <summary>
	/// Every widget is first reset to the default visible look and only then changed by the switch,
	/// so moving from any earlier state (for example LockedReqsAll, which hides most parts) back to
	/// another state shows the right parts again.
	/// </summary>
	private void SetState(UnlockButtonState newUnlockButtonState)
	{
        unlockButtonState = newUnlockButtonState;
		icon.spriteName = SdUtils.GetSpriteName( buildingKind,"icon90");

        bool arrowActive = false;
        bool levelActive = false;
        labelGold.color = NGUIText.ParseColor("F7C41A", 0);
        HeaderBg.color = NGUIText.ParseColor("00E4FF", 0);
        ButtonBackground.spriteName = "unlock-big-panel";
		
		
		// Levels with int.MaxValue as maximum show only the current number; otherwise the text
		// reads like "3/5".
		if (maxLevel == int.MaxValue)	// do not multiplicate unlimited number
			level.text = currentLevel.ToString();
		else
			level.text = currentLevel + "/" + maxLevel;
        // Resource cost, health and time come from the owned level when there is one, else from
        // the next level; when both are null the labels keep their previous text.
        if (buildingCurrentLevelConfig != null)
        {
            labelWood.text = buildingCurrentLevelConfig.UpgradeIngameCost[ResourceType.Wood].ToString();
            labelCrystal.text = buildingCurrentLevelConfig.UpgradeIngameCost[ResourceType.Crystal].ToString();
            labelHealth.text = buildingCurrentLevelConfig.UnitLevelConfig.MaxHP.ToString();
            labelTime.text = buildingCurrentLevelConfig.UpgradeTime.ToString();
        }
        else if (buildingLevelConfig != null)
        {
            labelWood.text = buildingLevelConfig.UpgradeIngameCost[ResourceType.Wood].ToString();
            labelCrystal.text = buildingLevelConfig.UpgradeIngameCost[ResourceType.Crystal].ToString();
            labelHealth.text = buildingLevelConfig.UnitLevelConfig.MaxHP.ToString();
            labelTime.text = buildingLevelConfig.UpgradeTime.ToString();
        }
        labelGold.text = "[gold] " + upgradeCost;
        goldBuyLabel.text = "[gold] " + upgradeCost;
		reqsDescr.text = string.Empty;
        // The press-scale effect is off by default and turned back on only in the four clickable
        // unlock and upgrade states.
        UIButtonScale buScale = transform.GetComponent<UIButtonScale>();
        buScale.enabled = false;
        

        NGUITools.SetActive(descrBottom.gameObject, true);
        price.localPosition = new Vector2(15, 0);
        price.localScale = new Vector2(1, 1);
        NGUITools.SetActive(price.gameObject, true);
        NGUITools.SetActive(otherPrice.gameObject, true);
        NGUITools.SetActive(PriceBuy.gameObject, false);
        NGUITools.SetActive(frame.gameObject, true);
        NGUITools.SetActive(frameBg.gameObject, true);
        NGUITools.SetActive(HeaderBg.gameObject, true);
        NGUITools.SetActive(buttonName.gameObject, true);
        NGUITools.SetActive(icon.gameObject, true);
        transform.GetComponent<Collider>().enabled = true;
        // LockedReqsAll is left out here so that it stays disabled; its case below disables the
        // tile unless cheats are on.
        if (unlockButtonState != UnlockButtonState.LockedReqsAll)
            UIUtils.SetEnabled(transform, true);
        switch (unlockButtonState)
        {
            // All requirements unmet: only the locked background stays; price, icon, name, header
            // and frames are hidden.
            case UnlockButtonState.LockedReqsAll:
                ButtonBackground.spriteName = "unlock-small-panel-locked";
                if (!GlobalSetup.Cheats)
                    UIUtils.SetEnabled(transform, false);
                NGUITools.SetActive(price.gameObject, false);
                NGUITools.SetActive(otherPrice.gameObject, false);
                NGUITools.SetActive(descrBottom.gameObject, false);
                NGUITools.SetActive(frame.gameObject, false);
                NGUITools.SetActive(frameBg.gameObject, false);
                NGUITools.SetActive(HeaderBg.gameObject, false);
                NGUITools.SetActive(buttonName.gameObject, false);
                NGUITools.SetActive(icon.gameObject, false);
                break;
            // Some requirements met: red header, placeholder icon, the requirement list as text,
            // and a half-size price moved to the lower left.
            case UnlockButtonState.LockedReqs:
                HeaderBg.color = new Color(1, 0, 0, .6f);
                icon.spriteName = "unknown-unit";
                reqsDescr.text = string.Format(Localization.Get("Requirements"), buildingConfig.Reqs.ToString(Session.sessionPlayer));

                price.localPosition = new Vector2(-150, -43);
                price.localScale = new Vector2(.5f, .5f);
                NGUITools.SetActive(otherPrice.gameObject, false);
                NGUITools.SetActive(descrBottom.gameObject, false);
                break;
            // UnlockNoMoney and Unlock look the same: the plain price and resource icons are
            // hidden and the gold buy price is shown.
            case UnlockButtonState.UnlockNoMoney:
                buScale.enabled = true;
                upgradeArrow.spriteName = "unlock-green";
                arrowActive = true;
                NGUITools.SetActive(price.gameObject, false);
                NGUITools.SetActive(otherPrice.gameObject, false);
                NGUITools.SetActive(PriceBuy.gameObject, true);
                break;
            case UnlockButtonState.Unlock:
                buScale.enabled = true;
                upgradeArrow.spriteName = "unlock-green";
                arrowActive = true;
                NGUITools.SetActive(price.gameObject, false);
                NGUITools.SetActive(otherPrice.gameObject, false);
                NGUITools.SetActive(PriceBuy.gameObject, true);
                break;
            // Both upgrade states show the level indicator and upgrade arrow; no NoMoney-specific
            // visuals are set here.
            case UnlockButtonState.UpgradeNoMoney:
                levelActive = true;
                buScale.enabled = true;
                upgradeArrow.spriteName = "upgrade-green";
                arrowActive = true;
                break;
            case UnlockButtonState.Upgrade:
                levelActive = true;
                arrowActive = true;
                upgradeArrow.spriteName = "upgrade-green";
                buScale.enabled = true;
                break;
            // Max level: gold header, yellow level text and a localized note with maxLevel; the
            // price is hidden.
            case UnlockButtonState.MaxLevel:
                
                HeaderBg.color = NGUIText.ParseColor("FFBD44", 0);
                reqsDescr.text = string.Format(Localization.Get("BuildingAlreadyMaxLevel"), (object)maxLevel);
                level.color = new Color(1.0f, 1.0f, 0.0f);
                levelActive = true;
                NGUITools.SetActive(price.gameObject, false);
                break;
            default:
                break;
        }

        string descrText = string.Empty;
        // Description starts with the localized short text, then one line per wood or crystal
        // production rate taken from the owned level, or else from the next level.
        descrText = Localization.Get(buildingKind + "DescriptionSmall") +"\n";
        if (buildingCurrentLevelConfig != null)
        {
            if (buildingCurrentLevelConfig.ResourceGenerationSpeed != null)
            {
                if (buildingCurrentLevelConfig.ResourceGenerationSpeed.ContainsKey(ResourceType.Wood))
                {
                    descrText +="[wood]  [fe8b11]+" + buildingCurrentLevelConfig.ResourceGenerationSpeed[ResourceType.Wood] + "/" + Localization.Get("min") + "[-]\n"; ;
                }
                if (buildingCurrentLevelConfig.ResourceGenerationSpeed.ContainsKey(ResourceType.Crystal))
                {
                    descrText += "[crystal]  [fe8b11]+" + buildingCurrentLevelConfig.ResourceGenerationSpeed[ResourceType.Crystal] + "/" + Localization.Get("min") + "[-]\n"; ;
                }
            }
        }
        else if (buildingLevelConfig != null && buildingLevelConfig.ResourceGenerationSpeed != null)
        {
            if (buildingLevelConfig.ResourceGenerationSpeed.ContainsKey(ResourceType.Wood))
            {
                descrText += "[wood] [fe8b11]+" + buildingLevelConfig.ResourceGenerationSpeed[ResourceType.Wood] + "/" + Localization.Get("min") + "[-]\n"; ;
            }
            if (buildingLevelConfig.ResourceGenerationSpeed.ContainsKey(ResourceType.Crystal))
            {
                descrText += "[crystal] [fe8b11]+" + buildingLevelConfig.ResourceGenerationSpeed[ResourceType.Crystal] + "/" + Localization.Get("min") + "[-]\n"; ;
            }
        }
        
        // Trim drops the trailing newline added after the last line.
        descrBottom.text = descrText.Trim();
        // Arrow and level indicator visibility are set only after the switch has decided them.
        NGUITools.SetActive(upgradeArrow.gameObject, arrowActive);
        NGUITools.SetActive(levelObject, levelActive);
	}

    /// <summary>
    /// Opens the small building popup with GetNewState as callback, so the tile redraws once the
    /// popup finishes.
    /// </summary>
    protected override void Activate(GameObject go)
    {
        GuiBase.ShowSmallBuildingPopup(buildingKind, Session.sessionPlayer, GetNewState);

    }

    /// <summary>
    /// Returns every BuildingUnlockButton that Unity's FindObjectsOfType finds for the given kind;
    /// inactive objects are not returned by that call, and the list is empty when none match.
    /// </summary>
    static public List<BuildingUnlockButton> FindButton(BuildingKind buildingKind1)
    {
        List<BuildingUnlockButton> result = new List<BuildingUnlockButton>();
        var enumerator = FindObjectsOfType(typeof(BuildingUnlockButton)).GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (((BuildingUnlockButton)enumerator.Current).buildingKind == buildingKind1)
            {
                result.Add((BuildingUnlockButton)enumerator.Current);
            }
        }

        return result;
    }

    /// <summary>
    /// Same search as FindButton, over SmallBuildingPopup objects.
    /// </summary>
    static public List<SmallBuildingPopup> FindPopup(BuildingKind buildingKind1)
    {
        List<SmallBuildingPopup> result = new List<SmallBuildingPopup>();

        var enumerator = FindObjectsOfType(typeof(SmallBuildingPopup)).GetEnumerator();
        while (enumerator.MoveNext())
        {
            if (((SmallBuildingPopup)enumerator.Current).buildingKind == buildingKind1)
            {
                result.Add((SmallBuildingPopup)enumerator.Current);
            }
        }
        return result;
    }

    /// <summary>
    /// Refreshes every matching button and popup, so all views of one building kind agree after its
    /// level or unlock status changes.
    /// </summary>
    static public void UpdateButtonsAndPopups(BuildingKind buildingKind)
    {
        foreach (BuildingUnlockButton bu in FindButton(buildingKind))
        {
            bu.GetNewState();
        }
        foreach (SmallBuildingPopup bu in FindPopup(buildingKind))
        {
            bu.UpdatePopupContents();
        }
    }
}
