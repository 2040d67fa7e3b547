using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The upgrade screen's window with a tab per kind of upgrade (units, spells, buildings, hero
/// equipment, shop, skills) over the world map (Levels). One tab's panel shows at a time.
/// </summary>
public class WindowPanelUnlock : MonoBehaviour {
    public enum PanelType {
        Levels,
        Units,
        Spells,
        Build,
        Hero,
        Shop,
        Skills,
    }

    public TopMenu topMenu;
    public GameObject unitsPanel;
    public GameObject spellsPanel;
    public GameObject buildPanel;
    public EquipmentScreenSmallUnity heroPanel;
    public GameObject shopPanel;
    public SkillInfoScreen skillInfoScreen;
    public UISprite background;
    public UnitUnlockButton unitUnlockButtonPrefab;
    public SpellUnlockButton spellUnlockButtonPrefab;
    public BuildingUnlockButton buildingUnlockButtonPrefab;
    public ShopBase shopBase;

    PanelType currentPanel = PanelType.Levels;
    readonly HashSet<PanelType> filled = new HashSet<PanelType>();
    // The skills screen's Start takes its player and shows its points; it is refreshed only once shown before.
    bool skillsShown;

    void Awake() {
        if (skillInfoScreen != null) skillInfoScreen.windowPanelUnlock = this;
        // The top menu's tabs, in the order of PanelType, each show their panel; back to the world shows the map.
        TopMenuButton[] tabs = { topMenu.LevelsButton, topMenu.TroopsButton, topMenu.WeaponsButton, topMenu.BuildingsButton,
            topMenu.InventoryButton, topMenu.ShopButton, topMenu.SkillsButton };
        for (int i = 0; i < tabs.Length; i++) {
            PanelType panel = (PanelType)i;
            UIEventListener.Get(tabs[i].gameObject).onClick = go => GoToPanel(panel);
        }
        EventDelegate.Set(topMenu.BackToWorld.onClick, () => GoToPanel(PanelType.Levels));
    }

    public void GoToPanel(PanelType panel) {
        currentPanel = panel;
        SetShown(unitsPanel, panel == PanelType.Units);
        SetShown(spellsPanel, panel == PanelType.Spells);
        SetShown(buildPanel, panel == PanelType.Build);
        SetShown(heroPanel.gameObject, panel == PanelType.Hero);
        SetShown(shopPanel, panel == PanelType.Shop);
        if (skillInfoScreen != null) SetShown(skillInfoScreen.gameObject, panel == PanelType.Skills);
        Fill(panel);
        if (background != null) NGUITools.SetActive(background.gameObject, panel != PanelType.Levels);
        topMenu.ActivateMenu(panel);
        // The map shows the settings button, the other tabs the way back to it.
        if (panel == PanelType.Levels) topMenu.HideBackToWorld();
        else topMenu.ShowBackToWorld();

        // The map and its overlay show only on the Levels tab.
        if (WorldMap.GetInstance() != null) {
            if (panel == PanelType.Levels) WorldMap.GetInstance().FadeIn();
            else WorldMap.GetInstance().FadeOut();
        }
        NotifyResources();
        skillsShown |= panel == PanelType.Skills;
    }

    void Update() {
        // Escape goes back to the map, or on it opens the settings, unless a popup takes it.
        if (Utils.BackButtonWasPressed() && !IngamePopup.PopupsShown()) topMenu.onEscape();
    }

    static void SetShown(GameObject panel, bool shown) {
        if (panel != null) NGUITools.SetActive(panel, shown);
    }

    /// <summary>
    /// A tab shown the first time gets a button per unit, spell or building of the race's tiers
    /// (as DefaultUnlockButton.UpdateDependenciesGeneric walks them), made in the shown panel so
    /// each wakes up at once; the shop tab rolls its offers into its slots.
    /// </summary>
    void Fill(PanelType panel) {
        SessionPlayer player = Session.sessionPlayer;
        if (player == null || !filled.Add(panel)) return;
        int index = 0;
        switch (panel) {
            case PanelType.Units:
                foreach (MonsterKind kind in TiersSetup.GetMonsters(player.Race, int.MaxValue)) {
                    UnitUnlockButton button = AddButton(unitsPanel, unitUnlockButtonPrefab);
                    button.SetPositionIndex(index++);
                    button.SetMonsterKind(kind);
                }
                break;
            case PanelType.Spells:
                foreach (SpellKind kind in TiersSetup.GetSpells(player.Race, int.MaxValue)) {
                    SpellUnlockButton button = AddButton(spellsPanel, spellUnlockButtonPrefab);
                    button.SetPositionIndex(index++);
                    button.SetSpellKind(kind);
                }
                break;
            case PanelType.Build:
                foreach (BuildingRole role in Enum.GetValues(typeof(BuildingRole))) {
                    if (role == BuildingRole.None || role == BuildingRole.Main) continue;
                    BuildingUnlockButton button = AddButton(buildPanel, buildingUnlockButtonPrefab);
                    button.SetPositionIndex(index++);
                    button.SetBuildingRole(role);
                }
                break;
            case PanelType.Shop:
                shopBase.currentPlayer = player;
                shopBase.RerollShop();
                break;
        }
    }

    static T AddButton<T>(GameObject panel, T prefab) where T : DefaultUnlockButton {
        return NGUITools.AddChild(panel, prefab.gameObject).GetComponent<T>();
    }

    /// <summary>
    /// The amounts and the unlock buttons of the shown tab follow the player's wealth.
    /// </summary>
    public void NotifyResources() {
        GuiBase.UpdateResourceListeners();
        foreach (DefaultUnlockButton button in GetComponentsInChildren<DefaultUnlockButton>()) {
            button.GetNewState();
        }
        RefreshSkillPoints();
    }

    /// <summary>
    /// The free skill points in the top menu and on the skills tab.
    /// </summary>
    public void RefreshSkillPoints() {
        SessionPlayer player = Session.sessionPlayer;
        if (player == null) return;
        if (topMenu != null && topMenu.freeSkillPoints != null) {
            topMenu.freeSkillPoints.text = player.CurrentSkillPoints.ToString();
        }
        if (skillInfoScreen != null && currentPanel == PanelType.Skills && skillsShown) skillInfoScreen.RefreshSkillPoints();
    }

    /// <summary>
    /// The window fills the screen below the 140 units of the top bar.
    /// </summary>
    public void Resize() {
        if (background == null) return;
        background.width = Mathf.RoundToInt(GuiBase.screenWidth / GuiBase.resizeKoef);
        background.height = Mathf.RoundToInt(GuiBase.screenHeight / GuiBase.resizeKoef - 140f);
    }
}
