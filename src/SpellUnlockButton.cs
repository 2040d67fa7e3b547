/*
 * Drives one tile in the spell unlock grid. It reads the session player's level, gold and
 * requirement data for its spell and reduces them to one UnlockButtonState. It then redraws the
 * tile's labels, sprites and visibility to match. SetSpellKind binds the tile and triggers the
 * first evaluation; GetNewState calls SetConfigs to refresh the cached numbers and then SetState
 * to repaint. The same GetNewState is handed to the spell popup as a delegate and is reused by the
 * static UpdateButtonsAndPopups. Awake must have run before any repaint, because SetState writes
 * to the description label that Awake looks up.
 */
using System;
using System.Collections.Generic;
using System.Text;

using UnityEngine;


public class SpellUnlockButton : DefaultUnlockButton
{
    /// <summary>
    /// Spell this tile represents; it is set through SetSpellKind and matched against by
    /// FindButton.
    /// </summary>
    internal SpellKind spellKind;
    internal SpellConfig spellConfig;

    private UILabel smallSpellDescr;

    /// <summary>
    /// Marks the base button initialized, shows the localized spell name, renames the GameObject
    /// after the spell, and then evaluates the state immediately.
    /// </summary>
    public void SetSpellKind(SpellKind spellKind)
    {
        initialized = true;

        this.spellKind = spellKind;

        buttonName.text = Localization.Get(spellKind.ToString());

        gameObject.name = spellKind.ToString();

        GetNewState();
    }

    /// <summary>
    /// Refreshes the cached numbers that GetNewState decides from. A spell missing from
    /// HeroSpellLevel counts as level 0. With endless mode unlocked the cap becomes int.MaxValue,
    /// which also switches the level label to show no maximum.
    /// </summary>
    void SetConfigs()
    {
        currentLevel = Session.sessionPlayer.HeroSpellLevel.ContainsKey(spellKind) ?
            Session.sessionPlayer.HeroSpellLevel[spellKind].GetValue() : 0;

        currentHeroLevel = Session.sessionPlayer.CurrentHeroLevel;
        nextLevel = Session.sessionPlayer.GetNextUpgradeLevel(spellKind);

        maxLevel = SpellsSetup.GetMaxLevel(spellKind);

        if (Session.sessionPlayer.IsEndlessUnlocked())
        {
            maxLevel = int.MaxValue;
        }

        spellConfig = SpellsSetup.GetSpellConfig(spellKind);

        // Example: with cap 5, nextLevel 6 stores a cost of -1, while nextLevel 5 asks the player
        // for the real price.
        if (nextLevel <= maxLevel)
        { //cost->
            upgradeCost = Session.sessionPlayer.GetNextSpellUpgradeCost(
                spellKind);
        }
        else
        {
            upgradeCost = -1;
        }
    }

    /// <summary>
    /// Places the tile by its index i. On phones the tiles stack in one column 320 units apart at
    /// double scale: i = 0 sits at y 55 and i = 1 at y -265.
    /// </summary>
    public void SetPositionIndex(int i)
    {
        if (UI.IsPhone) //size is x2
        {
            transform.localPosition = new Vector3(0, -320 * i + 55, 0);
            transform.localScale = new Vector3(2, 2, 1);
        }
        else
        {
            // Otherwise the tiles form two columns using integer division: i = 0 gives (-235,
            // 155), i = 1 gives (246, 155) and i = 2 gives (-235, 7). From i = 6 the 235 offset
            // drops, so i = 6 gives (0, -289) and i = 7 gives (481, -289).
            transform.localPosition = new Vector3(481 * (i % 2) - 235 * (1 - i / 6),
                -148 * (i / 2) + 155, -30);
        }
    }

    void Awake()
    {
        ManualAwake();

        // A child named "SpellDescr" carrying a UILabel must exist; otherwise FindChild yields
        // null and this line throws.
        smallSpellDescr =
            transform.FindChild("SpellDescr").GetComponent<UILabel>();
    }

    /// <summary>
    /// Checks run in this order: the cap is valid, the player is under it, the requirements are
    /// met, there is enough gold, and the spell is already unlocked. Example: an unlocked spell at
    /// level 2 of 5 with requirements met but too little gold gives UpgradeNoMoney. Unmet
    /// requirements with at least one of them satisfied give LockedReqs.
    /// </summary>
    internal protected override void GetNewState()
    {
        SetConfigs();

        UnlockButtonState buState;

        if (maxLevel > 0)
        {
            if (currentLevel < maxLevel)
            {
                if (spellConfig.Reqs.Fits(Session.sessionPlayer))
                {
                    if (Session.sessionPlayer.EnoughGold(upgradeCost))
                    {
                        if (Session.sessionPlayer.IsUnlocked(spellKind))
                        {
                            buState = UnlockButtonState.Upgrade;
                        }
                        else
                        {
                            buState = UnlockButtonState.Unlock;
                        }
                    }
                    else
                    {
                        if (Session.sessionPlayer.IsUnlocked(spellKind))
                        {
                            buState = UnlockButtonState.UpgradeNoMoney;
                        }
                        else
                        {
                            buState = UnlockButtonState.UnlockNoMoney;
                        }
                    }
                }
                else
                {
                    if (spellConfig.Reqs.FitsAtLeastOne(
                        Session.sessionPlayer))
                    {
                        buState = UnlockButtonState.LockedReqs;
                    }
                    else
                    {
                        buState = UnlockButtonState.LockedReqsAll;
                    }
                }
            }
            else
            {
                // buState is set before the check, but a level above the cap throws, so SetState
                // is not reached in that case.
                buState = UnlockButtonState.MaxLevel;
                
                if (maxLevel < currentLevel)
                {
                    var errStr = "Spell already " +
                        "[ff0000]GREATER than max level: " +
                        currentLevel + "/" + maxLevel + "[-]\n";

                    throw new Exception(errStr);
                }
            }
        }
        else
        {
            // A cap of zero or less is treated as a setup error and throws instead of producing a
            // state.
            throw new Exception("Alarmo!!! maxlevel for " + spellKind
                + "==0! Pipec!");
        }

        SetState(buState);
    }

    /// <summary>
    /// Resets every element to its default look first and then applies only the differences for the
    /// new state. This way a tile that moves between states keeps nothing from the previous one.
    /// </summary>
    private void SetState(UnlockButtonState newUnlockButtonState)
    {
        unlockButtonState = newUnlockButtonState;

        icon.spriteName = SdUtils.GetSpriteName(spellKind, "icon90");

        bool bUpgrArrow = false;
        bool btLevel = false;

        labelGold.color = NGUIText.ParseColor("F7C41A", 0);
        HeaderBg.color = NGUIText.ParseColor("00E4FF", 0);

        ButtonBackground.spriteName = "unlock-small-panel";

        // An endless cap shows only the current level, such as "7"; a finite cap shows "3/5".
        if (maxLevel == int.MaxValue)
        {
            level.text = currentLevel + "";
        }
        else
        {
            level.text = currentLevel + "/" + maxLevel;
        }

        var descrBuilder = new StringBuilder(256);

        // The localized "CastCost" format receives a newline as argument 0 and the cost as
        // argument 1. With an empty cast cost the description stays empty.
        if (!spellConfig.CastCost.IsEmpty())
        {
            descrBuilder.Append(string.Format(Localization.Get(
                "CastCost"), "\n",
                spellConfig.CastCost));
        }

        smallSpellDescr.text = descrBuilder.ToString();
        NGUITools.SetActive(smallSpellDescr.gameObject, true);

        // Both price labels always get the cost text, including -1 when no next level exists; the
        // states below decide which label is visible.
        labelGold.text = "[gold] " + upgradeCost;

        goldBuyLabel.text = "[gold] " + upgradeCost;

        reqsDescr.text = string.Empty;

        var buttonScale = transform.GetComponent<UIButtonScale>();
        buttonScale.enabled = false;

        price.localPosition = new Vector2(15, 0);
        price.localScale = new Vector2(1, 1);
        NGUITools.SetActive(price.gameObject, true);
        NGUITools.SetActive(PriceBuy.gameObject, false);

        NGUITools.SetActive(frame.gameObject, true);
        NGUITools.SetActive(frameBg.gameObject, true);
        NGUITools.SetActive(HeaderBg.gameObject, true);

        NGUITools.SetActive(buttonName.gameObject, true);
        NGUITools.SetActive(icon.gameObject, true);

        transform.GetComponent<Collider>().enabled = true;

        // Every state except LockedReqsAll re-enables the tile here; LockedReqsAll is disabled
        // below unless GlobalSetup.Cheats is on.
        if (unlockButtonState != UnlockButtonState.LockedReqsAll)
        {
            UIUtils.SetEnabled(transform, true);
        }

        switch (unlockButtonState)
        {
            // When no requirement is met, the background sprite is swapped, and the price,
            // description, frame, header, name and icon are all hidden.
            case UnlockButtonState.LockedReqsAll:

                ButtonBackground.spriteName = "unlock-small-panel-locked";

                if (!GlobalSetup.Cheats)
                {
                    UIUtils.SetEnabled(transform, false);
                }

                NGUITools.SetActive(price.gameObject, false);

                NGUITools.SetActive(smallSpellDescr.gameObject, false);

                NGUITools.SetActive(frame.gameObject, false);
                NGUITools.SetActive(frameBg.gameObject, false);
                NGUITools.SetActive(HeaderBg.gameObject, false);

                NGUITools.SetActive(buttonName.gameObject, false);
                NGUITools.SetActive(icon.gameObject, false);
                break;

            // When requirements are only partly met, the tile shows a red header, a placeholder
            // icon and the requirement text, with a half-size price moved toward the corner.
            case UnlockButtonState.LockedReqs:

                HeaderBg.color = new Color(1F, 0F, 0F, 0.6F);

                icon.spriteName = "unknown-unit";

                reqsDescr.text = string.Format(Localization.Get("Requirements"),
                    spellConfig.Reqs.ToString(Session.sessionPlayer));

                price.localPosition = new Vector2(-150, -43);
                price.localScale = new Vector2(0.5F, 0.5F);

                NGUITools.SetActive(smallSpellDescr.gameObject, false);

                break;

            // UnlockNoMoney and Unlock set the same visuals; only the stored state differs.
            case UnlockButtonState.UnlockNoMoney:
                buttonScale.enabled = true;
                upgradeArrow.spriteName = "unlock-green";
                bUpgrArrow = true;

                NGUITools.SetActive(price.gameObject, false);
                NGUITools.SetActive(smallSpellDescr.gameObject, false);
                NGUITools.SetActive(PriceBuy.gameObject, true);

                break;

            case UnlockButtonState.Unlock:
                buttonScale.enabled = true;
                upgradeArrow.spriteName = "unlock-green";
                bUpgrArrow = true;

                NGUITools.SetActive(price.gameObject, false);
                NGUITools.SetActive(smallSpellDescr.gameObject, false);
                NGUITools.SetActive(PriceBuy.gameObject, true);

                break;

            // Upgrade states show the level object and the upgrade arrow, and the small price
            // label stays as it was set above.
            case UnlockButtonState.UpgradeNoMoney:
                btLevel = true;
                buttonScale.enabled = true;
                upgradeArrow.spriteName = "upgrade-green";
                bUpgrArrow = true;
                break;

            case UnlockButtonState.Upgrade:
                btLevel = true;
                bUpgrArrow = true;
                upgradeArrow.spriteName = "upgrade-green";
                buttonScale.enabled = true;
                break;

            // At the cap the tile shows a gold header, yellow level text and a message containing
            // the cap, and hides the price.
            case UnlockButtonState.MaxLevel:
                HeaderBg.color = NGUIText.ParseColor("FFBD44", 0);

                reqsDescr.text = string.Format(Localization.Get(
                    "SpellAlreadyMaxLevel")
                    , maxLevel);

                level.color = new Color(1F, 1F, 0F);

                btLevel = true;
                NGUITools.SetActive(price.gameObject, false);
                break;
        }

        // Arrow and level object visibility come only from these two flags, so any state that
        // leaves them false hides both.
        NGUITools.SetActive(upgradeArrow.gameObject, bUpgrArrow);
        NGUITools.SetActive(levelObject, btLevel);
    }

    /// <summary>
    /// Opens the small spell popup for this spell and passes GetNewState as a delegate, which gives
    /// the popup a way to re-evaluate this tile.
    /// </summary>
    protected override void Activate(GameObject go)
    {
        GuiBase.ShowSmallSpellPopup(
            spellKind,  Session.sessionPlayer, GetNewState);
    }

    /// <summary>
    /// Scans every active SpellUnlockButton with FindObjectsOfType and keeps those bound to
    /// spellKind. Several tiles may share one spell, and an empty list means none was found.
    /// </summary>
    public static List<SpellUnlockButton> FindButton(SpellKind spellKind)
    {
        var buUnlockButtons = new List<SpellUnlockButton>();

        foreach (SpellUnlockButton buUnlockButton in
            FindObjectsOfType(typeof(SpellUnlockButton)))
        {
            if (buUnlockButton.spellKind == spellKind)
            {
                buUnlockButtons.Add(buUnlockButton);
            }
        }

        return buUnlockButtons;
    }

    public static List<SmallSpellPopup> FindPopup(SpellKind spellKind)
    {
        var smallSpellPopups = new List<SmallSpellPopup>();

        foreach (SmallSpellPopup smallSpellPopup in
            FindObjectsOfType(typeof(SmallSpellPopup)))
        {
            if (smallSpellPopup.spellKind == spellKind)
            {
                smallSpellPopups.Add(smallSpellPopup);
            }
        }

        return smallSpellPopups;
    }

    /// <summary>
    /// Re-evaluates every tile and then every popup for one spell so all of its views reflect the
    /// current player data; each call performs two full scene scans.
    /// </summary>
    public static void UpdateButtonsAndPopups(SpellKind spellKind)
    {
        var unlockButtons = FindButton(spellKind);

        foreach (var unlockButton in unlockButtons)
        {
            unlockButton.GetNewState();
        }

        var smallSpellPopups = FindPopup(spellKind);

        foreach (var smallSpellPopup in smallSpellPopups)
        {
            smallSpellPopup.UpdatePopupContents();
        }
    }
}
