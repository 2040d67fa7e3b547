/*
 * Popup component for one hero spell, following the same pattern as the building popup.
 * GetButtonState fills the shared fields from the player and the spell's config, and
 * UpdatePopupContents draws them. The two purchase handlers recheck the state, buy through
 * UpgradeSpell and redraw on success. A successful purchase saves and redraws but updates no
 * dependent buttons.
 */
using UnityEngine;

/// <summary>
/// Shows one hero spell with its next level, and unlocks or upgrades it for gold or rubies.
/// </summary>
public class SmallSpellPopup : DefaultSmallPopup {
    internal SpellKind spellKind;

    SpellConfig spellConfig;

    void GetButtonState() {
        spellConfig = SpellsSetup.GetSpellConfig(spellKind);
        currentHeroLevel = localPlayer.CurrentHeroLevel;
        currentLevel = localPlayer.GetSpellLevel(spellKind);
        nextLevel = localPlayer.GetNextUpgradeLevel(spellKind);
        // Once endless mode is unlocked the cap is int.MaxValue, so MaxLevel can no longer be
        // reached and the upgrade header shows that number as the maximum.
        maxLevel = localPlayer.IsEndlessUnlocked() ? int.MaxValue : SpellsSetup.GetMaxLevel(spellKind);
        bool unlocked = localPlayer.IsUnlocked(spellKind);
        // A spell at its cap gets no price (-1) and skips the requirement and gold checks.
        if (currentLevel >= maxLevel) {
            unlockButtonState = UnlockButtonState.MaxLevel;
            upgradeCost = -1;
            return;
        }
        // The cost is requested for the next level read just above, passed in explicitly.
        upgradeCost = localPlayer.GetNextSpellUpgradeCost(spellKind, nextLevel);
        if (!spellConfig.Reqs.Fits(localPlayer)) {
            // Requirements are checked before gold: LockedReqs when some fit, LockedReqsAll when
            // none do. Only with all of them met does gold choose between the plain and NoMoney
            // states, each split by whether the spell is already unlocked.
            unlockButtonState = spellConfig.Reqs.FitsAtLeastOne(localPlayer) ? UnlockButtonState.LockedReqs : UnlockButtonState.LockedReqsAll;
        } else if (localPlayer.EnoughGold(upgradeCost)) {
            unlockButtonState = unlocked ? UnlockButtonState.Upgrade : UnlockButtonState.Unlock;
        } else {
            unlockButtonState = unlocked ? UnlockButtonState.UpgradeNoMoney : UnlockButtonState.UnlockNoMoney;
        }
    }

    /// <summary>
    /// Header, buttons and texts follow the spell's state for the popup's player.
    /// </summary>
    internal void UpdatePopupContents() {
        if (localPlayer == null) {
            Debug.LogError("SmallSpellPopup without a player");
            return;
        }
        GetButtonState();
        int rubyCost = IntegrationService.GetGoldCostInRubies(upgradeCost);
        string spellName = Localization.Get(spellKind.ToString());
        string headerText = spellName;
        string goldText = string.Format(Localization.Get("Upgrade"), upgradeCost);
        string rubyText = string.Format(Localization.Get("UpgradeForRuby"), rubyCost);
        SmallPopupButton.ButtonType buttonType = SmallPopupButton.ButtonType.Green;
        switch (unlockButtonState) {
            case UnlockButtonState.LockedReqsAll:
            case UnlockButtonState.MaxLevel:
                buttonType = SmallPopupButton.ButtonType.Removed;
                if (unlockButtonState == UnlockButtonState.MaxLevel) {
                    headerText = string.Format(Localization.Get("SpellMaxLevel"), spellName, currentLevel);
                }
                break;
            case UnlockButtonState.LockedReqs:
                // With requirements only partly met, the buttons stay red while a ruby price
                // exists; a ruby cost of 0 removes them.
                buttonType = rubyCost == 0 ? SmallPopupButton.ButtonType.Removed : SmallPopupButton.ButtonType.Red;
                break;
            case UnlockButtonState.Unlock:
            case UnlockButtonState.UnlockNoMoney:
                goldText = string.Format(Localization.Get("Unlock"), upgradeCost);
                rubyText = string.Format(Localization.Get("UnlockForRuby"), rubyCost);
                headerText = string.Format(Localization.Get("UnlockingSpell"), spellName);
                break;
            case UnlockButtonState.Upgrade:
            case UnlockButtonState.UpgradeNoMoney:
                headerText = string.Format(Localization.Get("UpgradeSpell"), spellName, currentLevel, nextLevel, maxLevel);
                break;
        }
        SetButton(buttonUpgrade, goldText, buttonType, BuyForGold);
        SetButton(buttonUpgradeRuby, rubyText, buttonType, BuyForRubies);
        SetContents(headerText, SdUtils.GetSpriteName(spellKind, "icon90"), spellName,
            Localization.Get(spellKind + "Descr"), new string[] { spellConfig.ToPopup(localPlayer) });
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
            // Without enough gold, the gold payment window takes over, with the popup refresh and
            // a retry of this purchase as callbacks.
            GuiBase.OpenGoldPaymentWindow(upgradeCost, "YouNeedMoreGoldDescr2", UpdatePopupContents, () => BuyForGold(go));
        } else if (localPlayer.UpgradeSpell(spellKind, 0)) {
            Bought(go);
        } else {
            CannotUpgrade();
        }
    }

    void BuyForRubies(GameObject go) {
        GetButtonState();
        // Paid in rubies converted from the fresh gold cost; on failure the payment window opens
        // with the popup refresh as its callback.
        if (localPlayer.UpgradeSpell(spellKind, IntegrationService.GetGoldCostInRubies(upgradeCost))) {
            Bought(go);
        } else {
            GuiBase.OpenPaymentWindow(UpdatePopupContents);
        }
    }

    /// <summary>
    /// Saves first, then plays the particles on the pressed button and redraws with the new level.
    /// </summary>
    void Bought(GameObject button) {
        Session.SaveToServer(false, true, false);
        RunSuccessParticles(button);
        UpdatePopupContents();
    }

    void CannotUpgrade() {
        SmallPopup.CallSmallPopup(transform, Localization.Get("CannotUpgrade"), SdUtils.GetSpriteName(spellKind, "icon90"), string.Empty,
            string.Format(Localization.Get("CannotUpgradeSpell"), Localization.Get(spellKind.ToString())), null, null, false);
    }
}
