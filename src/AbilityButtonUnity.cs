/*
 * Runs one ability button in the game HUD. The button stands for either a hero spell or special,
 * or a monster build entry, and shows its lock, research or ready state, price labels, cooldown
 * fill, queue marker and in-progress indicator. Awake caches the price child objects. UpdateButton
 * then either binds a live Spell through AssignSpell, which makes this button the spell's
 * listener, or picks a research state from the local player. SetState swaps icon, lock and
 * shortcut, then ChangeCost rebuilds the price labels and NotifyResourcesGathered recolours them
 * by affordability. Key polling in Update and the UI click and drag callbacks all end in Activate,
 * which casts, dequeues, researches or opens an unlock prompt.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using Random = UnityEngine.Random;
/// <summary>
/// Once AssignSpell has run, the bound spell holds this instance as its listener, so spell state
/// changes arrive through SpellStateChanged.
/// </summary>
public class AbilityButtonUnity : MonoBehaviour, ISpellListener
{
    /// <summary>
    /// Monster buttons resolve to UnitBuildSpell entries keyed by monsterKind. Spell and Special
    /// share the spellKind paths and differ only in the shortcut name prefix and in
    /// GetResearchCost, which gives Special an empty cost.
    /// </summary>
    public enum ButtonType
    {
        Spell,
        Monster,
        Special
    }

    public UnityEngine.UI.Image UIprogress;
    public UnityEngine.UI.Text loadingLabel;
    public UnityEngine.UI.Image Lock;
    public UnityEngine.UI.Image border;
    public UnityEngine.UI.Image Texture;
    public GameObject QueueIcon;
    public GameObject SpellProcessIndicator;
    public GameObject Price;
    /// <summary>
    /// Optional; every use below checks it for null first.
    /// </summary>
    public ShortCutObject ShortCutPanel;
    public SpellKind spellKind;
    private UIButtonScale uiButtonScale;
    /// <summary>
    /// Records whether SpellProcessIndicator was switched on, so HideSpellInProcess only
    /// deactivates it when set. Awake sets it true before calling HideSpellInProcess, which forces
    /// the indicator off once at start.
    /// </summary>
    bool lapkaSet = false;
    /// <summary>
    /// These eight references are filled by Awake from the Price object's children. ChangeCost and
    /// SetLackOfResources depend on them.
    /// </summary>
    internal GameObject Crystal;
    internal GameObject Wood;
    internal GameObject Energy;
    internal GameObject Gold;
    internal UnityEngine.UI.Text PriceCrystal;
    internal UnityEngine.UI.Text PriceWood;
    internal UnityEngine.UI.Text PriceEnergy;
    internal UnityEngine.UI.Text PriceGold;
    internal UnityEngine.UI.Text ShortCut;
    internal GameObject mojObjekt2;
    /// <summary>
    /// Assigning this field directly bypasses the buttonType setter, so keyoffset and Cost are not
    /// recomputed.
    /// </summary>
    public ButtonType _buttonType = ButtonType.Spell;
    public MonsterKind monsterKind;
    protected internal Spell spell;
    /// <summary>
    /// The state last applied by SetState. SetState only swaps visuals when the incoming state
    /// differs from this value.
    /// </summary>
    protected SpellState spellState;

    protected const bool AutoDropQueueonLacking = false;
    /// <summary>
    /// Zero-based slot index; the shortcut name adds one to it.
    /// </summary>
    protected int abilityIndex;
    protected int currentStage = 0;
    protected int keyoffset;
    /// <summary>
    /// Set by SpellButtonClick for Stationary-phase spells. While it is true, ProcessInput calls
    /// Activate every frame in which the spell can cast ignoring money.
    /// </summary>
    protected bool pressed = false;
    protected string keyName;
    
    /// <summary>
    /// Last affordability result. SetLackOfResources compares against these two fields so it
    /// recolours only when the lacking flag or the set of lacking types changes.
    /// </summary>
    protected bool resourceLacking = false;
    protected HashSet<ResourceType> resourceLackingHash = new HashSet<ResourceType>();
    /// <summary>
    /// The price shown on the button: the cast cost once a spell is bound, otherwise the research
    /// cost.
    /// </summary>
    protected GameResources _Cost = new GameResources();

    public ButtonType buttonType
    {
        get { return _buttonType; }
        // Setting the type also recomputes Cost from the research config, which rebuilds the price
        // labels through the Cost setter.
        set
        {
            _buttonType = value;
            switch (_buttonType)
            {
                case ButtonType.Monster:
                    keyoffset = 282;
                    Cost = GetResearchCost();
                    break;
                case ButtonType.Special:
                case ButtonType.Spell:
                    Cost = GetResearchCost();
                    keyoffset = 49;
                    break;
            }
        }
    }

    protected GameResources Cost
    {
        get { return _Cost; }
        // A value that compares equal under != skips ChangeCost, so the labels are left as they
        // are.
        set
        {
            if (_Cost != value)
            {
                _Cost = value;
                ChangeCost();
            }
        }
    }

    /// <summary>
    /// With a bound spell, checks its cast cost against the local player unless the button is
    /// Locked. With no spell, checks only in the Researched state, and only for Monster and Spell
    /// buttons; a Special button without a spell is never checked. Fits fills rc with the resource
    /// types that fall short.
    /// </summary>
    public void NotifyResourcesGathered()
    {
        if (spell != null)
        {
            if (spellState != SpellState.Locked)
            {
                var rc = new HashSet<ResourceType>();
                // The spell's caster is passed along here, whereas the research checks below pass
                // null.
                bool newResourceLacking = !The.Players.Local.Fits(spell.CastCost, spell.caster, rc);
                SetLackOfResources(newResourceLacking, rc, spell.CastCost);
            }
        }
        else
        {
            if (spellState == SpellState.Researched)
            {
                GameResources cost = GetResearchCost();
                switch (_buttonType)
                {
                    case ButtonType.Monster:
                        {
                            var rc = new HashSet<ResourceType>();
                            bool newResourceLacking = !The.Players.Local.Fits(cost, null, rc);
                            SetLackOfResources(newResourceLacking, rc, cost);
                        }
                        break;
                    case ButtonType.Spell:
                        {
                            var rc = new HashSet<ResourceType>();
                            bool newResourceLacking = !The.Players.Local.Fits(cost, null, rc);
                            SetLackOfResources(newResourceLacking, rc, cost);
                        }
                        break;
                }
            }
        }
    }

    /// <summary>
    /// Campaign games with auto-research give an empty cost, so ChangeCost shows no price icons and
    /// nothing can fall short. Special buttons fall through to an empty cost as well.
    /// </summary>
    GameResources GetResearchCost()
    {
        if (GlobalSetup.AllowAutoResearchUnits && Session.GameType == GameType.Campaign)
        {
            return new GameResources();
        }
        switch (_buttonType)
        {
            case ButtonType.Monster:
                return MonstersSetup.GetMonsterConfig(monsterKind).ResearchCost;
            case ButtonType.Spell:
                return SpellsSetup.GetSpellConfig(spellKind).ResearchCost;
        }
        return new GameResources();
    }

    /// <summary>
    /// Listener callback from the bound spell; it relies on spell being set, which AssignSpell
    /// ensures before it registers this button.
    /// </summary>
    public void SpellStateChanged(SpellState oldState, SpellState newState)
    {
        switch (newState)
        {
            case SpellState.Idle:
                // While the UI still waits for a target, an Idle spell keeps its in-process
                // indicator.
                if (The.ui.uiStatus == UIStatus.WaitForSpellTarget)
                {
                    ShowSpellInProcess();
                }
                else
                {
                    HideSpellInProcess();
                }
                ResetCooldown();
                NotifyResourcesGathered();
                break;
            case SpellState.Casting:
                // Casts shorter than this threshold are treated as instant and show no indicator.
                if (spell.CastTime > 0.0001f)
                {
                    ShowSpellInProcess();
                }
                break;
            case SpellState.Cooldown:
                HideSpellInProcess();
                break;
        }
        
        
        // The queue marker mirrors spell.IsInQueue after every state change, whatever the new
        // state.
        if (spell.IsInQueue)
        {
            ShowQueue();
        }
        else
        {
            HideQueue();
        }
    }

    /// <summary>
    /// Passed as the completion callback to the unlock popups in Activate. It refreshes the
    /// player's unlocked set and the panel level before recomputing this button.
    /// </summary>
    public void OnUnlockUnitOrSpell()
    {
        The.Players.Local.UpdateUnlocked();
        GameUIPanel.UpdateButtonLevel();
        UpdateButton();
    }

    public void UpdateButton()
    {
        switch (buttonType)
        {
            case ButtonType.Monster:
                UpdateUnitButton(monsterKind);
                break;

            case ButtonType.Special:
            case ButtonType.Spell:
                UpdateSpellButton(spellKind);
                break;
        }
    }

    /// <summary>
    /// Tries first to bind the hero's spell of this kind; binding sets the state itself, so the
    /// method returns. After that, availability for research takes priority over a bound spell's
    /// own state, then comes the unlocked check, and Locked is the fallback.
    /// </summary>
    private void UpdateSpellButton(SpellKind aSpellkind)
    {
        if (spell == null && The.Players.Local.Hero != null)
        {
            Spell newSpell = The.Players.Local.Hero.SpellContainer.Get(aSpellkind);
            if (newSpell != null)
            {
                AssignSpell(newSpell);
                return;
            }
        }

        if (The.Players.Local.IsAvailableForResearch(aSpellkind))
        {
            SetState(SpellState.Researched);
        }
        else if (spell != null)
        {
            SetState(spell.spellState);
        }
        else if (The.Players.Local.IsUnlocked(aSpellkind))
        {
            SetState(SpellState.Unlocked);
        }
        else
        {
            SetState(SpellState.Locked);
        }
    }

    /// <summary>
    /// With no spell bound, searches the unit build container for a matching monster kind. Every
    /// entry is cast to UnitBuildSpell, so the container must hold only that type.
    /// </summary>
    private void UpdateUnitButton(MonsterKind aMonsterKind)
    {
        if (spell == null)
        {
            foreach (Spell currSpell in The.Players.Local.UnitBuildContainer.allSpells)
            {
                UnitBuildSpell unitBuildSpell = (UnitBuildSpell) currSpell;
                if (unitBuildSpell.monsterKind == aMonsterKind)
                {
                    AssignSpell(currSpell);
                    return;
                }
            }
            // Researched needs both unlock and a researched tier; unlock alone gives Unlocked.
            if (The.Players.Local.IsUnlocked(monsterKind) && The.Players.Local.IsInResearchedTier(aMonsterKind))
            {
                SetState(SpellState.Researched);
                return;
            }
            else if (The.Players.Local.IsUnlocked(monsterKind))
            {
                SetState(SpellState.Unlocked);
                return;
            }
            else
            {
                SetState(SpellState.Locked);
                return;
            }
        }
        else
        {
            // A bound spell that has left the container drops the button to Unlocked, but the
            // spell reference is kept.
            if (!The.Players.Local.UnitBuildContainer.allSpells.Contains(spell))
            {
                SetState(SpellState.Unlocked);
            }
            
        }
    }

    /// <summary>
    /// Monster buttons match only a UnitBuildSpell of the same monster kind; any other spell type
    /// returns false. Spell and Special buttons compare spellKind.
    /// </summary>
    internal bool MatchSpell(Spell compareSpell)
    {
        switch (buttonType)
        {
            case ButtonType.Monster:
                var unitBuildSpell = compareSpell as UnitBuildSpell;
                if (unitBuildSpell != null)
                {
                    return unitBuildSpell.monsterKind == monsterKind;
                }
                break;
            case ButtonType.Special:
            case ButtonType.Spell:
                return compareSpell.spellKind == spellKind;
        }
        return false;
    }

    public void AssignSpell(Spell theSpell)
    {
        // The listener is set first so later state changes reach this button. The Cost setter runs
        // ChangeCost under the old spellState, and SetState runs it again if the state changes.
        spell = theSpell;
        spell.listener = this;
        Cost = spell.CastCost;
        SetState(theSpell.spellState);
        // Needs spell to be non-null, which the lines above guarantee.
        RemoveTweenIfNeeded();
    }

    private GameObject GetGameObject()
    {
        // Unity's overloaded equality makes a destroyed component compare equal to null, so this
        // returns null instead of throwing on gameObject.
        if (this != null)
        {
            return gameObject;
        }
        return null;
    }

    private Vector3 GetTransformPosition()
    {
        if (this != null)
        {
            return transform.position;
        }
        return Vector3.zero;
    }

    /// <summary>
    /// Set by OnDrag and cleared by OnDrop, OnClick and OnSelect. A selection that follows a drag
    /// on this same object is treated as a click.
    /// </summary>
    GameObject dragObject;

    void OnSelect(bool selected)
    {
        if (selected && dragObject == gameObject)
        {
            OnClick();
        }
        dragObject = null;
    }

    void OnDrag(Vector2 delta)
    {
        dragObject = gameObject;
    }

    void OnDrop(GameObject go)
    {
        dragObject = null;
    }

    void OnClick()
    {
        Activate(GetGameObject());
        dragObject = null;
    }

    public void Activate()
    {
        Activate(GetGameObject());
    }

    /// <summary>
    /// A blocked GUI element aborts. With a spell bound: a queued spell that accepts manual dequeue
    /// is cancelled; a caster whose AI is disabled ignores the press; otherwise a cast is tried.
    /// With no spell, the research and unlock flow runs.
    /// </summary>
    public void Activate(GameObject go)
    {
        if (The.ui.GuiElementIsBlocked(go))
        {
            return;
        }

        if (spell != null)
        {
            // The dequeue test comes before the cast attempt, so pressing a queued spell cancels
            // it rather than queuing it again.
            if (spell.IsInQueue && spell.OnManualDequeue())
            {
                The.ui.CancelSpell(spell);
                HideQueue();
                return;
            }

            if (spell.caster != null && spell.caster.ai.enabled == false)
            {
                return;
            }

            if (The.ui.TryCastSpell(spell))
            {
                if (spell.IsInQueue)
                {
                    ShowQueue();
                }
                else if (spell.IsCasting())
                {
                    ShowSpellInProcess();
                }
            }
        }
        else
        {
            // The monster branch is checked first, so a button with both kinds set follows the
            // monster path.
            if (monsterKind != MonsterKind.None && The.Players.Local.IsCanUnlock(monsterKind))
            {
                // Research happens only when the monster is both unlocked and in a researched
                // tier. A successful research animates its cost and records a statistic. The later
                // checks give the player a message and point to whichever requirement is missing.
                if (The.Players.Local.IsUnlocked(monsterKind) && The.Players.Local.IsInResearchedTier(monsterKind))
                {
                    if (The.Players.Local.ResearchMonster(monsterKind))
                    {
                        AnimatePrice(GetResearchCost());
                        StatisticCollector.Researched(monsterKind.ToString(), Player.Human);
                    }
                    return;
                }
                if (!The.Players.Local.IsUnlocked(monsterKind))
                {
                    The.ui.SetGoalTemp(Localization.Get("MustUnlockUnit"), true);
                    GuiBase.ShowSmallUnitPopup(monsterKind, The.Players.Local.sessionPlayer, OnUnlockUnitOrSpell);
                    return;
                }
                if (!The.Players.Local.IsInResearchedTier(monsterKind))
                {
                    The.ui.SetGoalTemp(Localization.Get("MustResearchUnit"), true);
                    GameUIPanel.TierButtonBounce();
                    return;
                }
            }
            else if (spellKind != SpellKind.None && The.Players.Local.IsCanUnlock(spellKind))
            {
                // The spell path tests availability for research first, then falls back to
                // prompting for unlock or for research.
                if (The.Players.Local.IsAvailableForResearch(spellKind))
                {
                    if (The.Players.Local.ResearchSpell(spellKind))
                    {
                        SpellConfig config = PrefabLibrary.GetSpellConfig(spellKind);
                        AnimatePrice(config.ResearchCost);
                        StatisticCollector.Researched(spellKind.ToString(), Player.Human);
                    }
                    return;
                }
                if (!The.Players.Local.IsUnlocked(spellKind))
                {
                    The.ui.SetGoalTemp(Localization.Get("MustUnlockSpell"), true);
                    GuiBase.ShowSmallSpellPopup(spellKind, The.Players.Local.sessionPlayer, OnUnlockUnitOrSpell);
                    return;
                }
                if (!The.Players.Local.IsSpellResearched(spellKind))
                {
                    The.ui.SetGoalTemp(Localization.Get("MustResearchSpell"), true);
                    GameUIPanel.TierButtonBounce();
                    return;
                }
            }
        }
    }

    public void AnimatePrice(GameResources cost)
    {
        // Uses the button's world position, or the origin if the component has been destroyed.
        The.gameLogic.gui.AnimatePrice(cost, 200, GetTransformPosition());
    }

    public void SetAbilityIndex(int index)
    {
        abilityIndex = index;

        // For example, index 2 on a Spell button gives the key name "Spell3".
        SetShortcutLabel();
    }

    public bool MatchSpellKind(SpellKind spellKind)
    {
        return this.spellKind == spellKind;
    }

    public bool MatchMonsterKind(MonsterKind monster)
    {
        return monster == monsterKind;
    }

    public void RemovedSpell(Spell theSpell)
    {
        spell = null;
        SetState(SpellState.Locked);
    }

    void Update()
    {
        ProcessInput();
    }

    /// <summary>
    /// Key handling is skipped during cinematics, but the cooldown display still updates. A key
    /// press activates when there is no spell or the spell's phase is Began or Ended. A held key
    /// activates every frame for Stationary spells.
    /// </summary>
    public void ProcessInput()
    {
        if (!GameUIPanel.CinematicEnabled())
        {
            if ((cInput.GetKeyDown(keyName) &&
                                        (spell == null ||
                                        spell.config.RequiredTouchPhase == TouchPhase.Began ||
                                        spell.config.RequiredTouchPhase == TouchPhase.Ended)  ) ||
                                    (cInput.GetKey(keyName) &&
                                        spell != null &&
                                        spell.config.RequiredTouchPhase == TouchPhase.Stationary))
            {
                Activate(GetGameObject());

            }
        }

        if (spell != null)
        {
            // Refreshes the fill and the seconds label every frame while a spell is bound.
            UpdateCooldownPercent(spell.GetCooldownPercent(), spell.GetCooldownSeconds());
            // A UI hold repeats activation every frame until SpellButtonRelease clears pressed.
            if (spell.CanCastIgnoringMoneyCheck() && pressed)
            {
                Activate(GetGameObject());
            }
        }
    }

    bool IsSpellButtonDown(string buttonName)
    {
        // Stationary spells report the button as held for every frame it is down; other spells
        // report only the frame of the press.
        if (spell != null && spell.config.RequiredTouchPhase == TouchPhase.Stationary)
        {
            return Input.GetButton(buttonName);
        }
        else
        {
            return Input.GetButtonDown(buttonName);
        }
    }

    public void SpellButtonClick()
    {
        // Only Stationary-phase spells latch the press; other spells rely on the single click.
        if (spell != null && spell.config.RequiredTouchPhase == TouchPhase.Stationary)
        {
            pressed = true;
        }
    }

    public void SpellButtonRelease()
    {
        pressed = false;
    }

    public override string ToString()
    {
        return string.Format("{0}, Spell: {1}, SpellState: {2}, ButtonType: {3}, SpellKind: {4}, MonsterKind: {5}, AbilityIndex: {6} off{7}",
                             base.ToString(), spell, spellState, buttonType, spellKind, monsterKind, abilityIndex, keyoffset);
    }

    public bool IsInQueue()
    {
        if (spell == null)
        {
            return false;
        }

        return spell.IsInQueue;
    }

    internal void ManualStart()
    {
        ResetCooldown();
        SetState(SpellState.Locked);
    }

    /// <summary>
    /// Places the button through GameUIPanel for the given tier and side.
    /// </summary>
    public void SetAbilityButtonPosition(int tierNumber, int buttonNumber, bool right)
    {
        int off = 0;
        int qOff = 8;
        int holdoffset = 90;
        int qIconOff = 108;

        if (right)
        {
            transform.localPosition = GameUIPanel.GetButtonPosition(tierNumber, buttonNumber, right);

            if (tierNumber == 0)
            {
                off = 15;
                holdoffset = 120;
            }

            if (tierNumber == 3)
            {
                off = -15;
                holdoffset = 120;
            }

            if (buttonNumber == 1)
            {
                qOff = -12;
                qIconOff = 115;
            }
        }
        else
        {
            transform.localPosition = GameUIPanel.GetButtonPosition(tierNumber, buttonNumber, right);

            if (tierNumber == 0)
            {
                off = -15;
                holdoffset = 120;
            }

            if (tierNumber == 3)
            {
                off = 15;
                holdoffset = 120;
            }

            if (buttonNumber == 1)
            {
                qOff = -12;
                qIconOff = 115;
            }
        }

        // Any tier above 5 deactivates the whole button.
        if (tierNumber > 5)
        {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides all four price icons first. Locked returns at that point, leaving them hidden.
    /// </summary>
    void ChangeCost()
    {
        NGUITools.SetActive(Gold, false);
        NGUITools.SetActive(Wood, false);
        NGUITools.SetActive(Crystal, false);
        NGUITools.SetActive(Energy, false);

        switch (spellState)
        {
            case SpellState.Idle:
            case SpellState.Casting:
            case SpellState.Cooldown:
            case SpellState.Researching:
            case SpellState.Researched:
            case SpellState.Unlocked:
                break;
            case SpellState.Locked:
                return;
        }

        var num = 0;
        // Each nonzero entry gets a label and is stacked upward 19 units apart in enumeration
        // order. For example, Wood 50 and Gold 20 put the first listed at y 0 and the second at y
        // 19.
        foreach (var kvp in Cost)
        {
            if (kvp.Value != 0)
            {
                GameObject res;
                UnityEngine.UI.Text label;
                switch (kvp.Key)
                {
                    case ResourceType.Wood:
                        label = PriceWood;
                        res = Wood;
                        break;
                    case ResourceType.Crystal:
                        label = PriceCrystal;
                        res = Crystal;
                        break;
                    case ResourceType.Gold:
                        label = PriceGold;
                        res = Gold;
                        break;
                    // Any type other than Wood, Crystal and Gold uses the Energy slot, which Awake
                    // points at Bullets for a SteamHero player.
                    default:
                        label = PriceEnergy;
                        res = Energy;
                        break;
                }
                label.text = Cost[kvp.Key].ToString();
                res.transform.localPosition = new Vector2(0, num * 19);
                NGUITools.SetActive(res.gameObject, true);
                num++;
            }
        }
    }

    void SetShortcutLabel()
    {
        // Any button with no spellKind gets the Unit prefix, whatever its buttonType. The
        // resulting keyName is what ProcessInput polls through cInput.
        if (spellKind == SpellKind.None)
        {
            keyName = string.Format("Unit{0}", (abilityIndex + 1));
        }
        else
        {
            if (buttonType == ButtonType.Spell)
            {
                keyName = string.Format("Spell{0}", (abilityIndex + 1));
            }
            else
            {
                keyName = string.Format("Special{0}", (abilityIndex + 1));
            }
        }

        if (ShortCutPanel != null)
        {
            ShortCutPanel.SetKey(keyName);
            ShortCutPanel.Sync(false);
        }
    }

    protected void EnableShortcut()
    {
        if (ShortCutPanel != null)
        {
            ShortCutPanel.Sync(true);
        }
    }

    protected void DisableShortcut()
    {
        if (ShortCutPanel != null)
        {
            ShortCutPanel.Sync(false);
        }
    }

    /// <summary>
    /// Requires The.Players.Local to exist at this point. Requires a Price child with Crystal,
    /// Wood, Energy, Bullets and Gold children, each with a Label that has a Text; a missing child
    /// makes the chained calls throw.
    /// </summary>
    protected void Awake()
    {
        uiButtonScale = GetComponent<UIButtonScale>();

        if (ShortCutPanel != null)
        {
            var comp = ShortCutPanel.transform.FindChild("KeycodeLabel");

            if (comp != null)
            {
                ShortCut = comp.GetComponent<UnityEngine.UI.Text>();
            }
        }

        Crystal = Price.transform.FindChild("Crystal").gameObject;
        Wood = Price.transform.FindChild("Wood").gameObject;
        // The Energy slot shows Bullets for a SteamHero, and whichever of the two is not used is
        // hidden.
        if (The.Players.Local.sessionPlayer.HeroMonster == MonsterKind.SteamHero)
        {
            Energy = Price.transform.FindChild("Bullets").gameObject;
            NGUITools.SetActive(Price.transform.FindChild("Energy").gameObject, false);
        }
        else
        {
            Energy = Price.transform.FindChild("Energy").gameObject;
            NGUITools.SetActive(Price.transform.FindChild("Bullets").gameObject, false);
            
        }
        Gold = Price.transform.FindChild("Gold").gameObject;

        PriceCrystal = Crystal.transform.FindChild("Label").GetComponent<UnityEngine.UI.Text>();
        PriceWood = Wood.transform.FindChild("Label").GetComponent<UnityEngine.UI.Text>();
        PriceEnergy = Energy.transform.FindChild("Label").GetComponent<UnityEngine.UI.Text>();
        PriceGold = Gold.transform.FindChild("Label").GetComponent<UnityEngine.UI.Text>();

        NGUITools.SetActive(Price, true);
        NGUITools.SetActive(Crystal, false);
        NGUITools.SetActive(Wood, false);
        NGUITools.SetActive(Energy, false);
        NGUITools.SetActive(Gold, false);
        NGUITools.SetActive(Lock.gameObject, false);
        lapkaSet = true;
        HideSpellInProcess();

        // On mobile quality the scale effect is removed. EnableButton and DisableButton check it
        // for null afterwards.
        if (QualityDetection.IsAtmost(Quality.Mobile) && uiButtonScale != null)
        {
            Destroy(uiButtonScale);
        }
    }

    /// <summary>
    /// Dereferences spell.config, so it needs a bound spell, as ProcessInput ensures.
    /// Default-attack spells leave the label untouched. A value of zero or less seconds clears it.
    /// </summary>
    public void UpdateCooldownPercent(float fillPercent, int secondsLeft)
    {
        if (UIprogress != null)
        {
            UIprogress.fillAmount = fillPercent;
        }

        if (loadingLabel != null && !spell.config.DefaultAttack)
        {
            if (secondsLeft > 0)
            {
                loadingLabel.text = secondsLeft.ToString();
            }
            else
            {
                loadingLabel.text = string.Empty;
            }
        }
    }

    public void ShowSpellInProcess()
    {
        if (SpellProcessIndicator != null && IsLapkaNeeded())
        {
            lapkaSet = true;
            NGUITools.SetActive(SpellProcessIndicator, true);
        }
    }

    /// <summary>
    /// True for casts longer than 0.15 seconds or any touch input requirement. For example, a cast
    /// time of 0.1 with no touch input passes the Casting threshold, but the indicator still stays
    /// hidden.
    /// </summary>
    private bool IsLapkaNeeded()
    {
        return (spell.CastTime > 0.15f || spell.RequiresTouchInput != TouchInputKind.None);
    }

    public void HideSpellInProcess()
    {
        if (SpellProcessIndicator != null && lapkaSet)
        {
            NGUITools.SetActive(SpellProcessIndicator, false);
            lapkaSet = false;
        }
    }

    public void HideQueue()
    {
        if (QueueIcon != null)
        {
            NGUITools.SetActive(QueueIcon, false);
        }
    }

    /// <summary>
    /// Zeroes the fill and clears the label. After RemoveTweenIfNeeded destroys the progress image,
    /// the fill step is skipped.
    /// </summary>
    public void ResetCooldown()
    {
        if (UIprogress != null)
        {
            UIprogress.fillAmount = 0;
        }

        if (loadingLabel != null)
        {
            loadingLabel.text = string.Empty;
        }
    }

    public void ShowQueue()
    {
        NGUITools.SetActive(QueueIcon, true);
    }

    /// <summary>
    /// Does nothing on a destroyed component. Requires a UnityEngine.UI.Button on the same object.
    /// </summary>
    protected void EnableButton()
    {
        if (this != null)
        {
            GetComponent<UnityEngine.UI.Button>().interactable = true;

            if (uiButtonScale != null)
                uiButtonScale.enabled = true;           
        }
    }

    protected void DisableButton()
    {
        GetComponent<UnityEngine.UI.Button>().interactable = false;
        if (uiButtonScale != null)
            uiButtonScale.enabled = false;
    }

    /// <summary>
    /// Swaps only the icon when the kind really changes. The bound spell and keyName are left as
    /// they are.
    /// </summary>
    public void UpgradeSpellKind(SpellKind newSpellKind)
    {
        if (spellKind != newSpellKind)
        {
            spellKind = newSpellKind;
            UnityUIUtils.SetSpriteName(Texture, SdUtils.GetSpriteName(spellKind, "icon90"));
        }
    }

    public void SetSpellStage(int stage)
    {
        // Runs only at High quality. The cached stage makes repeated calls with the same stage do
        // nothing, and at lower quality currentStage never moves.
        if (QualityDetection.IsAtleast(Quality.High) && currentStage != stage)
        {
            currentStage = stage;
            if (stage > 0)
            {
                UnityUIUtils.SetSpriteName(Texture, SdUtils.GetSpriteName(spellKind, "icon90", stage));
            }
            else
            {
                UnityUIUtils.SetSpriteName(Texture, SdUtils.GetSpriteName(spellKind, "icon90", stage));
            }
        }
    }

    public void SetState(SpellState newSpellState)
    {
        // These three steps run on every call, even when the state is unchanged. Locked then
        // disables the button again.
        HideSpellInProcess();
        HideQueue();
        EnableButton();

        if (spellState != newSpellState)
        {
            switch (newSpellState)
            {
                case SpellState.Locked:
                    UnityUIUtils.SetSpriteName(Texture, "locked-unit");
                    NGUITools.SetActive(QueueIcon, false);

                    if (ShortCutPanel != null)
                    {
                        ShortCutPanel.Sync(false);
                    }

                    DisableButton();
                    DisableShortcut();
                    break;
                case SpellState.Unlocked:
                    // A monster with no prefab config is re-entered as Locked. The inner call
                    // stores the state and rebuilds the cost, so the early return skips only this
                    // call's assignment.
                    if(monsterKind != MonsterKind.None)
                    {
                        // Unlocked and Researched both show the disabled icon variant: a monster
                        // kind with the name X gives "x-disabled-monster-icon90".
                        UnityUIUtils.SetSpriteName(Texture, monsterKind.ToString().ToLower() + "-disabled-monster-icon90");
                        if (PrefabLibrary.GetMonsterPrefabConfig(monsterKind) == null)
                        {
                            SetState(SpellState.Locked);
                            return;
                        }
                    }
                    else if(spellKind != SpellKind.None)
                    {
                        UnityUIUtils.SetSpriteName(Texture, spellKind.ToString().ToLower() + "-disabled-spell-icon90");
                    }
                    NGUITools.SetActive(Lock.gameObject, true);
                    DisableShortcut();
                    break;

                case SpellState.Researched:
                    NGUITools.SetActive(Lock.gameObject, false);
                    EnableShortcut();
                    if(monsterKind != MonsterKind.None)
                    {
                        UnityUIUtils.SetSpriteName(Texture, monsterKind.ToString().ToLower() + "-disabled-monster-icon90");
                        if (PrefabLibrary.GetMonsterPrefabConfig(monsterKind) == null)
                        {
                            SetState(SpellState.Locked);
                            return;
                        }
                    }
                    else if(spellKind != SpellKind.None)
                    {
                        UnityUIUtils.SetSpriteName(Texture, spellKind.ToString().ToLower() + "-disabled-spell-icon90");
                    }
                    break;

                case SpellState.Researching:
                    NGUITools.SetActive(Lock.gameObject, false);
                    EnableShortcut();
                    if(monsterKind != MonsterKind.None)
                    {
                        UnityUIUtils.SetSpriteName(Texture, SdUtils.GetSpriteName(monsterKind, "icon90"));
                    }
                    else if(spellKind != SpellKind.None)
                    {
                        UnityUIUtils.SetSpriteName(Texture, SdUtils.GetSpriteName(spellKind, "icon90"));
                    }
                    break;

                // Covers Idle, Casting and Cooldown. The icon comes from the bound spell's kind,
                // which can differ from the spellKind field.
                default:
                    NGUITools.SetActive(Lock.gameObject, false);
                    EnableShortcut();
                    if(monsterKind != MonsterKind.None)
                    {
                        UnityUIUtils.SetSpriteName(Texture, SdUtils.GetSpriteName(monsterKind, "icon90"));
                    }
                    else if(spell != null)
                    {
                        UnityUIUtils.SetSpriteName(Texture, SdUtils.GetSpriteName(spell.spellKind, "icon90"));
                    }
                    break;
            }

            spellState = newSpellState;
            ChangeCost();
        }

        // Affordability colours are rechecked on every call, whether or not the state changed.
        NotifyResourcesGathered();
    }

    /// <summary>
    /// Compares the lacking types as bitsets, so only a change of flag or type set recolours. The
    /// border turns red when anything is lacking, otherwise white. Each price label is green unless
    /// its type is in the set, then red. For example, lacking {Wood} gives a red border, a red Wood
    /// label and the others green.
    /// </summary>
    void SetLackOfResources(bool newResourceLacking, HashSet<ResourceType> lackingRes, GameResources cost, bool alwaysShow = true)
    {
        if (resourceLacking != newResourceLacking ||
            GameResources.ToBitSet(lackingRes) != GameResources.ToBitSet(resourceLackingHash))
        {
            resourceLacking = newResourceLacking;
            resourceLackingHash = lackingRes;

            if (resourceLacking)
            {
                border.color = new Color(1, 0, 0);
            }
            else
            {
                border.color = new Color(1, 1, 1);
            }
            Color dc = new Color(0, 1, 0), col = dc;
            Color col2 = dc, col3 = dc, col4 = dc;

            foreach (ResourceType rt in lackingRes)
            {
                switch (rt)
                {
                    case ResourceType.Crystal:
                        col = new Color(1, 0, 0);
                        break;
                    case ResourceType.Wood:
                        col2 = new Color(1, 0, 0);
                        break;
                    case ResourceType.Energy:
                        col3 = new Color(1, 0, 0);
                        break;
                    case ResourceType.Gold:
                        col4 = new Color(1, 0, 0);
                        break;
                }
            }

            PriceCrystal.color = col;
            PriceWood.color = col2;
            PriceEnergy.color = col3;
            PriceGold.color = col4;

            if (cost.ContainsKey(ResourceType.Gold) && cost[ResourceType.Gold] > 0 || alwaysShow)
            {
                newResourceLacking = true;
            }
        }
    }

    /// <summary>
    /// On mobile quality or for fast-GUI spells, removes the queue icon's rotation tween and
    /// destroys the progress image. Afterwards the progress image compares equal to null under
    /// Unity's overloaded equality, so cooldown updates skip the fill. It needs spell to be set, so
    /// it only runs from AssignSpell.
    /// </summary>
    private void RemoveTweenIfNeeded()
    {
        if (QualityDetection.IsAtmost(Quality.Mobile) || spell.UseFastGUI)
        {
            var tweenRotation = QueueIcon.GetComponent<TweenRotation>();
            if (tweenRotation != null)
            {
                Destroy(tweenRotation);
            }

            if (UIprogress != null)
            {
                UIprogress.fillAmount = 0;
                Destroy(UIprogress.gameObject);
            }
        }
    }
}
