/*
 * Base class for the battle's bottom HUD. A concrete subclass implements every HUD operation
 * listed here: goal text, cinematic bars, spell and tier buttons, minimap, repair button and
 * equipment screen. The base class itself does only the bookkeeping that lets callers find
 * whichever panel is live. Registration with GameUIPanel is tied to the object's Unity lifetime,
 * so the panel is reachable from the moment it wakes until it is destroyed.
 */
using UnityEngine;

/// <summary>
/// Base of the battle's bottom HUD panel. The panel registers itself with GameUIPanel when it
/// wakes, so the rest of the game reaches it through GameUIPanel.
/// </summary>
public abstract class BottomPanelVirtual : MonoBehaviour, ISpellContainerListener {
    /// <summary>
    /// Unity calls the derived class's Awake instead of this one if a subclass declares its own.
    /// Such a subclass must call this one, or the panel never registers.
    /// </summary>
    protected void Awake() {
        GameUIPanel.SetBottomPanel(this);
    }

    /// <summary>
    /// Passes this same instance, so GameUIPanel can drop the panel when it goes away. A subclass
    /// declaring its own OnDestroy must call this one for the same reason as Awake.
    /// </summary>
    protected void OnDestroy() {
        GameUIPanel.RemoveBottomPanel(this);
    }

    /// <summary>
    /// These are not Unity messages: Unity never calls ManualStart or ManualUpdate by itself, so
    /// whatever drives the panel must call them.
    /// </summary>
    public abstract void ManualStart();
    public abstract void ManualUpdate();
    public abstract void ResizeScreen();
    public abstract bool CinematicEnabled();
    public abstract void CancelFastForward(bool b);
    public abstract SimpleDialog GetDialogPanel(DialogConfig config);
    public abstract void ToggleEquipment();
    public abstract void ShowEquipmentScreen(Artifact artifact);
    public abstract GameObject GetTierButtonGameObject();
    public abstract GameObject GetFacePanel();
    public abstract void Bake();
    public abstract void UpdateSpellButtons();
    /// <summary>
    /// bounce defaults to true; instant and dropTmpGoal in SetGoal default to false.
    /// </summary>
    public abstract void SetGoalTemp(string tmpMessage, bool bounce = true);
    public abstract void SetGoal(string message, bool instant = false, bool dropTmpGoal = false);
    public abstract void ClearGoal();
    public abstract void HideGameGUI();
    public abstract void ShowGameGUI();
    public abstract void ToggleVisibility();
    public abstract void NotifyResourcesGathered();
    public abstract void TierButtonUpdateButtonLevel();
    public abstract void TierButtonBounce();
    public abstract SmallUpgradeButtonVirtual GetTierButton();
    public abstract float GetBottomPanelScale();
    public abstract float GetBottomPanelHeight();
    /// <summary>
    /// A subclass maps a tier number, a button index within that tier and a side flag to a
    /// position.
    /// </summary>
    public abstract Vector3 GetButtonPosition(int tierNumber, int buttonNumber, bool right);
    public abstract void SpellAdded(Spell spell);
    public abstract void SpellRemoved(Spell spell);
    public abstract void ActivateSpellButton(int index);
    public abstract bool IsUnitInQueue(MonsterKind monster);
    public abstract GameObject GetMatchSpellKindButton(SpellKind spell);
    public abstract GameObject GetMatchMonsterKindButton(MonsterKind monster);
    public abstract void AddCinematicLines(float slideTime);
    public abstract void AddCinematicCinematicLines(bool instant);
    public abstract void RemoveCinematicLines();
    /// <summary>
    /// delay defaults to 0.
    /// </summary>
    public abstract void SkipCinematicsWithTimeout(int unskipAfter, float delay = 0);
    public abstract void ShowRepairButton();
    public abstract void HideRepairButton();
    public abstract void AddMiniMap();
    public abstract void DrawMinimapSwitches();
    public abstract MinimapPanel GetMinimapPanel();
}
