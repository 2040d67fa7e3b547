using UnityEngine;

/// <summary>
/// Base of the small buttons of the building slots on the minimap panel (and of the tier button
/// of the main building): icon, level, health, upgrade progress, a highlight when the upgrade is
/// affordable. The buttons stand in a row ordered by the slots' x position. A click upgrades the
/// building (the tier button, or its key, researches the next tier); on an empty slot it moves the
/// camera there. Subclasses draw it.
/// </summary>
public abstract class SmallUpgradeButtonVirtual : IBuildingStateListener {
    const float Spacing = 40f;
    const float MoveTime = 0.3f;

    internal BuildingSpawn buildingSpawn;
    internal Building building;
    internal int buttonIndex;

    protected abstract void ShowIcon(string spriteName);
    protected abstract void ShowCooldown(float percent);
    protected abstract void ShowHealth(float percent);
    protected abstract void ShowLevel(string level);
    protected abstract void ShowHighlight(bool affordable);

    protected void Awake() {
        UIEventListener.Get(gameObject).onClick = go => Activate();
    }

    void Update() {
        if (IsTierButton() && cInput.GetKeyDown("ResearchTier")) Activate();
    }

    void Activate() {
        if (IsTierButton()) {
            The.Players.Local.StartResearchTier();
        } else if (building != null) {
            building.StartUpgrade();
        } else {
            GoToBuilding();
        }
    }

    void GoToBuilding() {
        if (buildingSpawn != null && The.gameLogic != null) {
            The.gameLogic.gui.GoToClosestAny(buildingSpawn.transform);
        }
    }

    bool IsTierButton() {
        return GameUIPanel.GetTierButton() == this;
    }

    /// <summary>
    /// Binds the button to a slot (and its building, null for an empty slot); the slot buttons join
    /// the row of the battle GUI.
    /// </summary>
    public void SetBuildingSpawn(BuildingSpawn spawn, Building newBuilding) {
        buildingSpawn = spawn;
        building = newBuilding;
        if (!IsTierButton() && The.gameLogic != null && !The.gameLogic.gui.smallUpgradeButtons.Contains(this)) {
            The.gameLogic.gui.smallUpgradeButtons.Add(this);
        }
        UpdateButtonLevel();
        NotifyResourcesGathered();
    }

    public void SetIcon(string spriteName) {
        ShowIcon(spriteName);
    }

    /// <summary>
    /// An empty slot: no level, no health, no highlight.
    /// </summary>
    public void SetAsUnknown() {
        building = null;
        ShowLevel(string.Empty);
        ShowHealth(0f);
        ShowHighlight(false);
    }

    public void ResetCooldown() {
        ShowCooldown(0f);
    }

    Vector3 RowPosition() {
        if (IsTierButton() || The.gameLogic == null) return transform.localPosition;
        int count = The.gameLogic.gui.smallUpgradeButtons.Count;
        return new Vector3((buttonIndex - (count - 1) / 2f) * Spacing, 0f, transform.localPosition.z);
    }

    /// <summary>
    /// A new button rises into its place from below the row.
    /// </summary>
    public void SetInitialPosition() {
        transform.localPosition = RowPosition() + new Vector3(0f, -Spacing, 0f);
    }

    public void SetPosition(bool immediate) {
        Vector3 target = RowPosition();
        if (immediate) {
            transform.localPosition = target;
        } else {
            TweenPosition.Begin(gameObject, MoveTime, target).method = UITweener.Method.EaseOut;
        }
    }

    public void Bounce() {
        transform.localScale = new Vector3(1.3f, 1.3f, 1f);
        TweenScale.Begin(gameObject, 0.5f, Vector3.one).method = UITweener.Method.BounceIn;
    }

    public void UpdateButtonLevel() {
        ShowLevel(building != null ? building.level.ToString() : string.Empty);
    }

    /// <summary>
    /// Highlighted while the building may be upgraded and the local player has the resources.
    /// </summary>
    public void NotifyResourcesGathered() {
        bool affordable = false;
        if (building != null && building.IsAllowedToUpgrade() && !building.IsMaxLevel() && The.Players != null && The.Players.Local != null) {
            affordable = The.Players.Local.Fits(building.GetIngameUpgradeCost(), null, new System.Collections.Generic.HashSet<ResourceType>());
        }
        ShowHighlight(affordable);
    }

    public override void OnHit(BuildingKind kind, float damage) {
        if (building != null) ShowHealth(building.attackable.HpPercent);
    }

    public override void UpdateCooldownPercent(float percent) {
        ShowCooldown(percent);
    }

    public override void UpdateHealthPercent(float healthPercent) {
        ShowHealth(healthPercent);
    }

    /// <summary>
    /// A building's button leaves the row, where the empty slot gets its own; the tier button stays.
    /// </summary>
    public override void OnDestroyBuilding(bool sold) {
        if (!IsTierButton() && The.gameLogic != null) {
            The.gameLogic.gui.RemoveBuildingSlotButton(this);
            return;
        }
        SetAsUnknown();
        ResetCooldown();
    }

    public override void OnUpgradeFinish() {
        ResetCooldown();
        UpdateButtonLevel();
        NotifyResourcesGathered();
        Bounce();
    }

    public override void OnUpgradeStart() {
        ShowHighlight(false);
    }

    public override void OnBuildingReady(bool manually) {
        ResetCooldown();
        UpdateButtonLevel();
        NotifyResourcesGathered();
    }

    public override void OnBuildingStateChanged(Building.State state) {
        UpdateButtonLevel();
        NotifyResourcesGathered();
    }
}
