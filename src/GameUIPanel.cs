/*
 * Keeps one registered bottom panel in a static field and routes HUD calls to it, so game code can
 * reach the battle HUD without holding a reference to it. A panel joins with SetBottomPanel and
 * leaves with RemoveBottomPanel. The neutral answers given while none is registered are null,
 * false, a height of 0, a scale of 1 and Vector3.zero. The tutorial-arrow methods find a button
 * through the panel and pass it to The.gameLogic.gui, while NotifyBuildingStatusChange and
 * ShowCampaignVictory do not use the panel at all.
 */
using System;
using UnityEngine;

/// <summary>
/// Static access to the battle HUD: forwards to the bottom panel that registered itself, and
/// drives the tutorial arrows on its buttons. Calls made while no panel exists do nothing and
/// answer neutral values.
/// </summary>
public static class GameUIPanel {
    /// <summary>
    /// The last panel to call SetBottomPanel wins; a later registration replaces an earlier one
    /// without notice.
    /// </summary>
    static BottomPanelVirtual bottomPanel;

    internal static void SetBottomPanel(BottomPanelVirtual panel) {
        bottomPanel = panel;
    }

    internal static void RemoveBottomPanel(BottomPanelVirtual panel) {
        // Clears only when the caller is the registered panel, so an old panel leaving after a new
        // one registered does not unregister the new one.
        if (bottomPanel == panel) bottomPanel = null;
    }

    public static void ManualStartBottomPanel() {
        if (bottomPanel != null) bottomPanel.ManualStart();
    }

    public static void ManualUpdate() {
        if (bottomPanel != null) bottomPanel.ManualUpdate();
    }

    public static void ResizeScreen() {
        if (bottomPanel != null) bottomPanel.ResizeScreen();
    }

    public static void AddMiniMap() {
        if (bottomPanel != null) bottomPanel.AddMiniMap();
    }

    public static void DrawMinimapSwitches() {
        if (bottomPanel != null) bottomPanel.DrawMinimapSwitches();
    }

    public static MinimapPanel GetMinimapPanel() {
        // Callers such as GraphTraveler.SetIcon test this result for null to learn whether a
        // minimap exists at all.
        return bottomPanel != null ? bottomPanel.GetMinimapPanel() : null;
    }

    public static void Bake() {
        if (bottomPanel != null) bottomPanel.Bake();
    }

    /// <summary>
    /// Baking the HUD into a texture needs a bottom panel to bake.
    /// </summary>
    public static bool EnableBaker() {
        return bottomPanel != null;
    }

    public static bool CinematicEnabled() {
        return bottomPanel != null && bottomPanel.CinematicEnabled();
    }

    public static void CancelFastForward(bool b) {
        if (bottomPanel != null) bottomPanel.CancelFastForward(b);
    }

    public static SimpleDialog GetCinematicDialogPanel(DialogConfig config) {
        // Returns null without a panel, so callers must check before showing a dialog.
        return bottomPanel != null ? bottomPanel.GetDialogPanel(config) : null;
    }

    public static void AddCinematicCinematicLines(bool instant) {
        if (bottomPanel != null) bottomPanel.AddCinematicCinematicLines(instant);
    }

    public static void RemoveCinematicLines() {
        if (bottomPanel != null) bottomPanel.RemoveCinematicLines();
    }

    public static void SkipCinematicsWithTimeout(int unskipAfter, float delay) {
        if (bottomPanel != null) bottomPanel.SkipCinematicsWithTimeout(unskipAfter, delay);
    }

    public static void SetGoal(string message, bool instant) {
        if (bottomPanel != null) bottomPanel.SetGoal(message, instant);
    }

    public static void SetGoalTemp(string tmpMessage, bool bounce) {
        if (bottomPanel != null) bottomPanel.SetGoalTemp(tmpMessage, bounce);
    }

    public static void ClearGoal() {
        if (bottomPanel != null) bottomPanel.ClearGoal();
    }

    public static void HideGameGUI() {
        if (bottomPanel != null) bottomPanel.HideGameGUI();
    }

    public static void ShowGameGUI() {
        if (bottomPanel != null) bottomPanel.ShowGameGUI();
    }

    public static void ToggleEquipment() {
        if (bottomPanel != null) bottomPanel.ToggleEquipment();
    }

    public static void ShowEquipmentScreen(Artifact artifact) {
        if (bottomPanel != null) bottomPanel.ShowEquipmentScreen(artifact);
    }

    public static void ShowRepairButton() {
        if (bottomPanel != null) bottomPanel.ShowRepairButton();
    }

    public static void HideRepairButton() {
        if (bottomPanel != null) bottomPanel.HideRepairButton();
    }

    public static GameObject GetFacePanel() {
        return bottomPanel != null ? bottomPanel.GetFacePanel() : null;
    }

    public static SmallUpgradeButtonVirtual GetTierButton() {
        return bottomPanel != null ? bottomPanel.GetTierButton() : null;
    }

    public static GameObject GetTierButtonGameObject() {
        return bottomPanel != null ? bottomPanel.GetTierButtonGameObject() : null;
    }

    public static void TierButtonBounce() {
        if (bottomPanel != null) bottomPanel.TierButtonBounce();
    }

    public static void UpdateButtonLevel() {
        // The public name differs from the panel method it forwards to,
        // TierButtonUpdateButtonLevel.
        if (bottomPanel != null) bottomPanel.TierButtonUpdateButtonLevel();
    }

    public static void UpdateSpellButtons() {
        if (bottomPanel != null) bottomPanel.UpdateSpellButtons();
    }

    /// <summary>
    /// The spell and unit buttons re-sync, which drops the marks of orders no longer queued.
    /// </summary>
    public static void RemoveButtonEnque() {
        if (bottomPanel != null) bottomPanel.UpdateSpellButtons();
    }

    /// <summary>
    /// The bottom panel's buttons hear of the spells the local player gains and loses.
    /// </summary>
    public static ISpellContainerListener GetSpellContainerListener() {
        // Returned as is, so callers get null while no panel is registered.
        return bottomPanel;
    }

    public static void NotifyResourcesGathered() {
        if (bottomPanel != null) bottomPanel.NotifyResourcesGathered();
    }

    public static bool IsUnitInQueue(MonsterKind monster) {
        return bottomPanel != null && bottomPanel.IsUnitInQueue(monster);
    }

    public static float GetBottomPanelHeight() {
        return bottomPanel != null ? bottomPanel.GetBottomPanelHeight() : 0f;
    }

    public static float GetBottomPanelScale() {
        // The fallbacks are 0 for height and 1 for scale, the identity for multiplication.
        return bottomPanel != null ? bottomPanel.GetBottomPanelScale() : 1f;
    }

    public static Vector3 GetButtonPosition(int tierNumber, int buttonNumber, bool right) {
        return bottomPanel != null ? bottomPanel.GetButtonPosition(tierNumber, buttonNumber, right) : Vector3.zero;
    }

    /// <summary>
    /// The build button shows pressed while the player is placing a building.
    /// </summary>
    public static void NotifyBuildingStatusChange(UIStatus status) {
        // Depends on The.gameLogic and its build button rather than on the bottom panel; a missing
        // logic or button makes the call a no-op.
        if (The.gameLogic == null || The.gameLogic.gui.buttonBuild == null) return;
        UIUtils.SetState(The.gameLogic.gui.buttonBuild.transform,
            status == UIStatus.BuildingMode ? UIUtils.NguiButtonState.Press : UIUtils.NguiButtonState.Normal);
    }

    /// <summary>
    /// Shows (start) or removes the tutorial arrow on the button of a unit.
    /// </summary>
    public static void AnimateMonsterUI(MonsterKind monster, bool start, bool blocker) {
        if (bottomPanel == null) return;
        // The panel maps the unit kind to its button; a null button is logged and skipped in
        // AnimateButton.
        AnimateButton(bottomPanel.GetMatchMonsterKindButton(monster), start, blocker);
    }

    public static void AnimateSpellUI(SpellKind spell, bool start, bool blocker) {
        if (bottomPanel == null) return;
        AnimateButton(bottomPanel.GetMatchSpellKindButton(spell), start, blocker);
    }

    static void AnimateButton(GameObject button, bool start, bool blocker) {
        if (button == null) {
            Debug.LogWarning("GameUIPanel: no button to animate");
            return;
        }
        // The arrow itself is drawn by the game GUI: start true shows it, false removes it, and
        // blocker is passed on unchanged.
        The.gameLogic.gui.AnimateAbilityButton(start, button, blocker);
    }

    /// <summary>
    /// Removes the tutorial arrow from the object, and the background fade too when asked.
    /// </summary>
    public static void DestroyAnimatedArrow(GameObject animateObject, bool removeFade) {
        if (animateObject == null) return;
        // Unity names instantiated copies with a "(Clone)" suffix, so these names match arrow and
        // fade objects created from prefabs as direct children; only the first match of each name
        // is destroyed.
        Transform arrow = animateObject.transform.FindChild("TutorialArrowAbilities(Clone)");
        if (arrow != null) NGUITools.Destroy(arrow.gameObject);
        if (removeFade) {
            Transform fade = animateObject.transform.FindChild("BackFade(Clone)");
            if (fade != null) NGUITools.Destroy(fade.gameObject);
        }
    }

    /// <summary>
    /// Shows the campaign win screen with the session player's results; onClose runs after its
    /// last reward popup.
    /// </summary>
    public static void ShowCampaignVictory(Action onClose, WinScreenNew winScreenPrefab) {
        SessionPlayer player = Session.GetPlayer();
        // The results come from the session player's GameInfo, so they must be filled in before
        // this runs.
        GameInfo gameInfo = player.gameInfo;
        // The screen is instantiated as a child of the centre panel and moved to z -40 relative to
        // it.
        WinScreenNew screen = NGUITools.AddChild(GuiBase.PanelCenter, winScreenPrefab.gameObject).GetComponent<WinScreenNew>();
        screen.transform.localPosition = new Vector3(0f, 0f, -40f);
        screen.SetDifficulty(player.DifficultyLevel);
        screen.SetStars(gameInfo.RewardStars, gameInfo.RewardStarsOld);
        screen.SetBuildings(gameInfo.NewBuildings);
        screen.SetUnits(gameInfo.NewMonsters);
        screen.SetSpells(gameInfo.NewSpells);
        screen.SetArtifacts(gameInfo.CollectedArtifacts);
        screen.SetBrokenArtifacts(gameInfo.BrokenArtifacts);
        screen.SetGold(gameInfo.TotalGold);
        // All results and the close action are set before StartAnimation, so the animation starts
        // with complete data.
        screen.SetAction(onClose);
        screen.StartAnimation();
    }
}
