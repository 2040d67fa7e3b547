using UnityEngine;
using System;
using System.Collections.Generic;
/// <summary>
/// A spell, special or unit button of the XML-built bottom panel: the same behaviour as
/// AbilityButtonUnity (research, unlock, cast, queue, cooldown, price, short-cut), drawn with
/// XmlSprite and XmlLabel.
/// </summary>
public class AbilityButtonXml : MonoBehaviour, ISpellListener
{
    public enum ButtonType
    {
        Spell,
        Monster,
        Special
    }

    public XmlSprite UIprogress;
    public XmlLabel loadingLabel;
    public XmlSprite Lock;
    public XmlSprite border;
    public XmlSprite Texture;
    public GameObject QueueIcon;
    public GameObject SpellProcessIndicator;
    public GameObject Price;
    public ShortCutObject ShortCutPanel;
    public SpellKind spellKind;
    private UIButtonScale uiButtonScale;
    bool lapkaSet = false;
    internal GameObject Crystal;
    internal GameObject Wood;
    internal GameObject Energy;
    internal GameObject Gold;
    internal XmlLabel PriceCrystal;
    internal XmlLabel PriceWood;
    internal XmlLabel PriceEnergy;
    internal XmlLabel PriceGold;
    internal XmlLabel ShortCut;
    internal GameObject mojObjekt2;
    public ButtonType _buttonType = ButtonType.Spell;
    public MonsterKind monsterKind;
    protected internal Spell spell;
    protected SpellState spellState;

    protected const bool AutoDropQueueonLacking = false;
    protected int abilityIndex;
    protected int currentStage = 0;
    protected int keyoffset;
    protected bool pressed = false;
    protected string keyName;
    
    protected bool resourceLacking = false;
    protected HashSet<ResourceType> resourceLackingHash = new HashSet<ResourceType>();
    protected GameResources _Cost = new GameResources();

    public ButtonType buttonType
    {
        get { return _buttonType; }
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
        set
        {
            if (_Cost != value)
            {
                _Cost = value;
                ChangeCost();
            }
        }
    }

    public void NotifyResourcesGathered()
    {
        if (spell != null)
        {
            if (spellState != SpellState.Locked)
            {
                var rc = new HashSet<ResourceType>();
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

    public void SpellStateChanged(SpellState oldState, SpellState newState)
    {
        switch (newState)
        {
            case SpellState.Idle:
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
                if (spell.CastTime > 0.0001f)
                {
                    ShowSpellInProcess();
                }
                break;
            case SpellState.Cooldown:
                HideSpellInProcess();
                break;
        }

        if (spell.IsInQueue)
        {
            ShowQueue();
        }
        else
        {
            HideQueue();
        }
    }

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
            if (!The.Players.Local.UnitBuildContainer.allSpells.Contains(spell))
            {
                SetState(SpellState.Unlocked);
            }
            
        }
    }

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
        spell = theSpell;
        spell.listener = this;
        Cost = spell.CastCost;
        SetState(theSpell.spellState);
        RemoveTweenIfNeeded();
    }

    private GameObject GetGameObject()
    {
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

    public void Activate(GameObject go)
    {
        if (The.ui.GuiElementIsBlocked(go))
        {
            return;
        }

        if (spell != null)
        {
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
            if (monsterKind != MonsterKind.None && The.Players.Local.IsCanUnlock(monsterKind))
            {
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
        The.gameLogic.gui.AnimatePrice(cost, 200, GetTransformPosition());
    }

    public void SetAbilityIndex(int index)
    {
        abilityIndex = index;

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
            UpdateCooldownPercent(spell.GetCooldownPercent(), spell.GetCooldownSeconds());
            if (spell.CanCastIgnoringMoneyCheck() && pressed)
            {
                Activate(GetGameObject());
            }
        }
    }

    bool IsSpellButtonDown(string buttonName)
    {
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

        if (tierNumber > 5)
        {
            gameObject.SetActive(false);
        }
    }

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
        foreach (var kvp in Cost)
        {
            if (kvp.Value != 0)
            {
                GameObject res;
                XmlLabel label;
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
    /// Widgets the prefab does not bring are made here, so the button works when built in code.
    /// </summary>
    void MakeMissingWidgets()
    {
        if (Texture == null) Texture = AddWidget<XmlSprite>(gameObject, "Texture");
        if (border == null) border = AddWidget<XmlSprite>(gameObject, "Border");
        if (UIprogress == null) UIprogress = AddWidget<XmlSprite>(gameObject, "Progress");
        if (loadingLabel == null) loadingLabel = AddWidget<XmlLabel>(gameObject, "LoadingLabel");
        if (Lock == null) Lock = AddWidget<XmlSprite>(gameObject, "Lock");
        if (QueueIcon == null) QueueIcon = AddWidget<XmlSprite>(gameObject, "QueueIcon").gameObject;
        if (SpellProcessIndicator == null) SpellProcessIndicator = AddWidget<XmlSprite>(gameObject, "SpellProcessIndicator").gameObject;
        if (Price == null) Price = NGUITools.AddChild(gameObject);
        foreach (string resource in new[] { "Crystal", "Wood", "Energy", "Bullets", "Gold" })
        {
            if (Price.transform.FindChild(resource) == null)
            {
                XmlSprite icon = AddWidget<XmlSprite>(Price, resource);
                icon.spriteName = resource.ToLower() + "-icon";
                AddWidget<XmlLabel>(icon.gameObject, "Label");
            }
        }
        if (GetComponent<UIButton>() == null) gameObject.AddComponent<UIButton>();
    }

    static T AddWidget<T>(GameObject parent, string name) where T : Component
    {
        GameObject go = NGUITools.AddChild(parent);
        go.name = name;
        return go.AddComponent<T>();
    }

    protected void Awake()
    {
        MakeMissingWidgets();
        uiButtonScale = GetComponent<UIButtonScale>();

        if (ShortCutPanel != null)
        {
            var comp = ShortCutPanel.transform.FindChild("KeycodeLabel");

            if (comp != null)
            {
                ShortCut = comp.GetComponent<XmlLabel>();
            }
        }

        Crystal = Price.transform.FindChild("Crystal").gameObject;
        Wood = Price.transform.FindChild("Wood").gameObject;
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

        PriceCrystal = Crystal.transform.FindChild("Label").GetComponent<XmlLabel>();
        PriceWood = Wood.transform.FindChild("Label").GetComponent<XmlLabel>();
        PriceEnergy = Energy.transform.FindChild("Label").GetComponent<XmlLabel>();
        PriceGold = Gold.transform.FindChild("Label").GetComponent<XmlLabel>();

        NGUITools.SetActive(Price, true);
        NGUITools.SetActive(Crystal, false);
        NGUITools.SetActive(Wood, false);
        NGUITools.SetActive(Energy, false);
        NGUITools.SetActive(Gold, false);
        NGUITools.SetActive(Lock.gameObject, false);
        lapkaSet = true;
        HideSpellInProcess();

        if (QualityDetection.IsAtmost(Quality.Mobile) && uiButtonScale != null)
        {
            Destroy(uiButtonScale);
        }
    }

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

    protected void EnableButton()
    {
        if (this != null)
        {
            UIUtils.SetEnabled(transform, true);

            if (uiButtonScale != null)
                uiButtonScale.enabled = true;           
        }
    }

    protected void DisableButton()
    {
        UIUtils.SetEnabled(transform, false);
        if (uiButtonScale != null)
            uiButtonScale.enabled = false;
    }

    public void UpgradeSpellKind(SpellKind newSpellKind)
    {
        if (spellKind != newSpellKind)
        {
            spellKind = newSpellKind;
            SdUtils.SetSpriteName(Texture.transform, SdUtils.GetSpriteName(spellKind, "icon90"));
        }
    }

    public void SetSpellStage(int stage)
    {
        if (QualityDetection.IsAtleast(Quality.High) && currentStage != stage)
        {
            currentStage = stage;
            if (stage > 0)
            {
                SdUtils.SetSpriteName(Texture.transform, SdUtils.GetSpriteName(spellKind, "icon90", stage));
            }
            else
            {
                SdUtils.SetSpriteName(Texture.transform, SdUtils.GetSpriteName(spellKind, "icon90", stage));
            }
        }
    }

    public void SetState(SpellState newSpellState)
    {
        HideSpellInProcess();
        HideQueue();
        EnableButton();

        if (spellState != newSpellState)
        {
            switch (newSpellState)
            {
                case SpellState.Locked:
                    SdUtils.SetSpriteName(Texture.transform, "locked-unit");
                    NGUITools.SetActive(QueueIcon, false);

                    if (ShortCutPanel != null)
                    {
                        ShortCutPanel.Sync(false);
                    }

                    DisableButton();
                    DisableShortcut();
                    break;
                case SpellState.Unlocked:
                    if(monsterKind != MonsterKind.None)
                    {
                        SdUtils.SetSpriteName(Texture.transform, monsterKind.ToString().ToLower() + "-disabled-monster-icon90");
                        if (PrefabLibrary.GetMonsterPrefabConfig(monsterKind) == null)
                        {
                            SetState(SpellState.Locked);
                            return;
                        }
                    }
                    else if(spellKind != SpellKind.None)
                    {
                        SdUtils.SetSpriteName(Texture.transform, spellKind.ToString().ToLower() + "-disabled-spell-icon90");
                    }
                    NGUITools.SetActive(Lock.gameObject, true);
                    DisableShortcut();
                    break;

                case SpellState.Researched:
                    NGUITools.SetActive(Lock.gameObject, false);
                    EnableShortcut();
                    if(monsterKind != MonsterKind.None)
                    {
                        SdUtils.SetSpriteName(Texture.transform, monsterKind.ToString().ToLower() + "-disabled-monster-icon90");
                        if (PrefabLibrary.GetMonsterPrefabConfig(monsterKind) == null)
                        {
                            SetState(SpellState.Locked);
                            return;
                        }
                    }
                    else if(spellKind != SpellKind.None)
                    {
                        SdUtils.SetSpriteName(Texture.transform, spellKind.ToString().ToLower() + "-disabled-spell-icon90");
                    }
                    break;

                case SpellState.Researching:
                    NGUITools.SetActive(Lock.gameObject, false);
                    EnableShortcut();
                    if(monsterKind != MonsterKind.None)
                    {
                        SdUtils.SetSpriteName(Texture.transform, SdUtils.GetSpriteName(monsterKind, "icon90"));
                    }
                    else if(spellKind != SpellKind.None)
                    {
                        SdUtils.SetSpriteName(Texture.transform, SdUtils.GetSpriteName(spellKind, "icon90"));
                    }
                    break;

                default:
                    NGUITools.SetActive(Lock.gameObject, false);
                    EnableShortcut();
                    if(monsterKind != MonsterKind.None)
                    {
                        SdUtils.SetSpriteName(Texture.transform, SdUtils.GetSpriteName(monsterKind, "icon90"));
                    }
                    else if(spell != null)
                    {
                        SdUtils.SetSpriteName(Texture.transform, SdUtils.GetSpriteName(spell.spellKind, "icon90"));
                    }
                    break;
            }

            spellState = newSpellState;
            ChangeCost();
        }

        NotifyResourcesGathered();
    }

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
