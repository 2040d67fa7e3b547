/*
 * Popup component for one building, driven by buildingKind and the state it inherits from
 * DefaultSmallPopup. GetButtonState reads the player's levels, cost and requirements into the
 * shared fields and picks an UnlockButtonState. UpdatePopupContents turns that state into the
 * header, button texts, colours and handlers. Both purchase handlers call GetButtonState again
 * before acting, so they work on the player's current state. A successful purchase saves, plays
 * particles, redraws and updates the buttons that depend on the building.
 */
using UnityEngine;

/// <summary>
/// Shows one building with its next level, and unlocks or upgrades it for gold or rubies.
/// </summary>
public class SmallBuildingPopup : DefaultSmallPopup {
    internal BuildingKind buildingKind;

    BuildingConfig buildingConfig;

    /// <summary>
    /// The checks run in a fixed order: max level first, then requirements, then gold. A building
    /// at its cap is therefore MaxLevel even if its requirements no longer fit, and the gold check
    /// only decides between the plain and NoMoney states.
    /// </summary>
    void GetButtonState() {
        buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
        currentHeroLevel = localPlayer.CurrentHeroLevel;
        currentLevel = localPlayer.GetBuildingUnlockedLevel(buildingKind);
        nextLevel = localPlayer.GetNextUpgradeLevel(buildingKind);
        // Buildings keep their level cap even in endless mode.
        maxLevel = BuildingsSetup.GetMaxLevel(buildingKind);
        bool unlocked = localPlayer.IsUnlocked(buildingKind);
        if (currentLevel >= maxLevel) {
            unlockButtonState = UnlockButtonState.MaxLevel;
            // At the cap there is no next price, so the cost is set to -1 and the requirement and
            // gold checks are skipped.
            upgradeCost = -1;
            return;
        }
        upgradeCost = localPlayer.GetNextBuildingUpgradeCost(buildingKind);
        if (!buildingConfig.Reqs.Fits(localPlayer)) {
            // LockedReqs when some of the requirements fit, LockedReqsAll when none do.
            unlockButtonState = buildingConfig.Reqs.FitsAtLeastOne(localPlayer) ? UnlockButtonState.LockedReqs : UnlockButtonState.LockedReqsAll;
        } else if (localPlayer.EnoughGold(upgradeCost)) {
            unlockButtonState = unlocked ? UnlockButtonState.Upgrade : UnlockButtonState.Unlock;
        } else {
            unlockButtonState = unlocked ? UnlockButtonState.UpgradeNoMoney : UnlockButtonState.UnlockNoMoney;
        }
    }

    /// <summary>
    /// Header, buttons and texts follow the building's state for the popup's player.
    /// </summary>
    internal void UpdatePopupContents() {
        if (localPlayer == null) {
            Debug.LogError("SmallBuildingPopup without a player");
            return;
        }
        GetButtonState();
        int rubyCost = IntegrationService.GetGoldCostInRubies(upgradeCost);
        string buildingName = Localization.Get(buildingKind.ToString());
        string headerText = buildingName;
        string goldText = string.Format(Localization.Get("Upgrade"), upgradeCost);
        string rubyText = string.Format(Localization.Get("UpgradeForRuby"), rubyCost);
        SmallPopupButton.ButtonType buttonType = SmallPopupButton.ButtonType.Green;
        switch (unlockButtonState) {
            case UnlockButtonState.LockedReqsAll:
            case UnlockButtonState.MaxLevel:
                buttonType = SmallPopupButton.ButtonType.Removed;
                if (unlockButtonState == UnlockButtonState.MaxLevel) {
                    headerText = string.Format(Localization.Get("BuildingMaxLevel"), buildingName, currentLevel);
                }
                break;
            case UnlockButtonState.LockedReqs:
                // With some requirements met, the buttons stay and turn red as long as a ruby
                // price exists; a ruby cost of 0 removes them.
                buttonType = rubyCost == 0 ? SmallPopupButton.ButtonType.Removed : SmallPopupButton.ButtonType.Red;
                break;
            case UnlockButtonState.Unlock:
            case UnlockButtonState.UnlockNoMoney:
                goldText = string.Format(Localization.Get("Unlock"), upgradeCost);
                rubyText = string.Format(Localization.Get("UnlockForRuby"), rubyCost);
                headerText = string.Format(Localization.Get("UnlockingBuilding"), buildingName);
                break;
            case UnlockButtonState.Upgrade:
            case UnlockButtonState.UpgradeNoMoney:
                headerText = string.Format(Localization.Get("UpgradeBuilding"), buildingName, currentLevel, nextLevel, maxLevel);
                break;
        }
        // Both buttons always get the same colour; only their texts and handlers differ.
        SetButton(buttonUpgrade, goldText, buttonType, BuyForGold);
        SetButton(buttonUpgradeRuby, rubyText, buttonType, BuyForRubies);
        SetContents(headerText, SdUtils.GetSpriteName(buildingKind, "icon90"), buildingName,
            Localization.Get(buildingKind + "Descr"), new string[] { buildingConfig.Reqs.ToString(localPlayer) });
    }

    static void SetButton(GameObject button, string text, SmallPopupButton.ButtonType type, UIEventListener.VoidDelegate onClick) {
        if (button == null) return;
        UILabel label = button.transform.FindChild("ButtonLabel").GetComponent<UILabel>();
        UIEventListener.Get(button).onClick = onClick;
        label.text = text;
        SmallPopupButton.SetButtonColor(type, label, button.GetComponent<UISprite>(), button.transform);
    }

    void BuyForGold(GameObject go) {
        GetButtonState();
        if (unlockButtonState == UnlockButtonState.UpgradeNoMoney || unlockButtonState == UnlockButtonState.UnlockNoMoney) {
            // When gold is short, the purchase goes to the gold payment window, with the popup
            // refresh and a retry of this same purchase as callbacks.
            GuiBase.OpenGoldPaymentWindow(upgradeCost, "YouNeedMoreGoldDescr2", UpdatePopupContents, () => BuyForGold(go));
        } else if (localPlayer.UpgradeBuilding(buildingConfig.BuildingRole, 0)) {
            Bought(go);
        } else {
            CannotUpgrade();
        }
    }

    void BuyForRubies(GameObject go) {
        GetButtonState();
        // The ruby price is worked out again from the fresh gold cost; a failed upgrade opens the
        // payment window, with the popup refresh as its callback.
        if (localPlayer.UpgradeBuilding(buildingConfig.BuildingRole, IntegrationService.GetGoldCostInRubies(upgradeCost))) {
            Bought(go);
        } else {
            GuiBase.OpenPaymentWindow(UpdatePopupContents);
        }
    }

    void Bought(GameObject button) {
        Session.SaveToServer(false, true, false);
        RunSuccessParticles(button);
        UpdatePopupContents();
        // UpdatePopupContents has just reread currentLevel, so dependents are updated with the new
        // level, not the level before the purchase.
        DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(buildingKind), currentLevel);
    }

    void CannotUpgrade() {
        SmallPopup.CallSmallPopup(transform, Localization.Get("CannotUpgrade"), SdUtils.GetSpriteName(buildingKind, "icon90"), string.Empty,
            string.Format(Localization.Get("CannotUpgradeBuilding"), Localization.Get(buildingKind.ToString())), null, null, false);
    }
}
