/*
 * Builds and drives the in-game NGUI interface: the bottom panel, in-game menu, aim marker,
 * building-slot buttons and panels, floating price text and tutorial pointer arrows.
 * ManualStartAndAddBottomPanel must run first, because it loads the prefabs and registers
 * ResizeScreen with the ScreenManager that later calls and Update depend on. Resource and building
 * events are fanned out from here to GameUIPanel, the small upgrade buttons, the small build
 * panels and the resource listeners. Tutorial highlights are kept as a stack in AnimatedObjects:
 * only the newest arrow is shown, and whether any stacked entry blocks input decides
 * inputBlockedByTutorial.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
///     Class for layout and handle user controls. Incapsulates work with NGUI.
/// </summary>
public class GameGUI : Script
{
    public WinScreenNew WinScreenNewPrefab;

    public PreloseScreen PreloseScreenPrefab;

    public SmallUpgradeButtonVirtual SmallUpgradeButtonPrefab;

    public SmallBuildPanel SmallBuildPanelPrefab;

    public IngameMenu IngameMenuPrefab;

    public GameObject LevelUpParticlesMeshPrefab;

    /// <summary>
    /// Static, so one particle instance is shared by every GameGUI, and a new level-up replaces the
    /// previous effect.
    /// </summary>
    internal static GameObject levelUpParticles;

    /// <summary>
    /// Kept sorted by the world x of each button's spawn; ReorderUpgradebuttons turns each list
    /// position into the button's buttonIndex.
    /// </summary>
    internal List<SmallUpgradeButtonVirtual> smallUpgradeButtons = new List<SmallUpgradeButtonVirtual>();

    /// <summary>
    /// Each panel added here is reached by resize, hide, show, redraw and resource notifications.
    /// </summary>
    internal List<SmallBuildPanel> smallBuildPanels = new List<SmallBuildPanel>();

    internal bool ShowBuildingsUpgradesButtons;

    public BottomPanelVirtual BottomPanelPrefab;

    internal IngameMenu ingameMenu;

    protected Transform priceCostPrefab;
    private UILabel userCrystalResource;
    private UISprite userPauseSprite;
    private UILabel userWoodResource;
    private UILabel userGoldResource;

    internal LogButton logButton;

    internal GameObject buttonBuild;

    /// <summary>
    /// Backup of The.ui.uiStatus taken by HideGameGUI and restored by ShowGameGUI; UIStatus.Null
    /// means no backup is held.
    /// </summary>
    private UIStatus prevStatus = UIStatus.Normal;

    private GameLogic logic;

    private Transform aimPoint;

    /// <summary>
    /// True while any stacked tutorial highlight was created as a blocker; recomputed from the
    /// whole stack each time one is removed.
    /// </summary>
    internal bool inputBlockedByTutorial;

    /// <summary>
    /// Used as a stack of tutorial highlights: the last entry is the one whose arrow is visible.
    /// </summary>
    private readonly List<TutorialAnimateObject> AnimatedObjects = new List<TutorialAnimateObject>();

    internal HPListener hpListener;
    internal EnergyListener energyListener;

    internal Dictionary<ResourceType, Vector2> resourcePositions = new Dictionary<ResourceType, Vector2>();
    /// <summary>
    /// One list per resource type; AnimateResource uses the first listener of a type as the arrow
    /// target.
    /// </summary>
    internal Dictionary<ResourceType, List<IResourcesListener>> resourceListeners = new Dictionary<ResourceType, List<IResourcesListener>>();

    internal Transform fullscreenButton;

    internal void ManualStartAndAddBottomPanel()
    {
        // The UI root must exist before the bottom panel and popup menu are parented to it.
        GuiBase.CheckOrAddUIRoot();
        priceCostPrefab = Resources.Load("PriceCost", typeof (Transform)) as Transform;
        // The aim marker is created hidden and shown by Update only while the hero has a target.
        aimPoint = Instantiate(Resources.Load("AimPoint/AimPoint", typeof (Transform))) as Transform;
        aimPoint.gameObject.SetActive(false);
        logic = The.gameLogic;
        if (logic != null)
        {
            ShowBuildingsUpgradesButtons = GetShowBuildingsAndUpgradesButton();

            // The bottom panel is only built when gameLogic existed at this point; the resize
            // calls below still read The.gameLogic directly.
            AddBottomPanel();
        }

        var manager = The.gameLogic.GetComponent<ScreenManager>();

        manager.onScreenSizeChanged = ResizeScreen;

        // Runs one resize straight away so the new panels are laid out for the current screen;
        // ingameMenu is still null here, which ResizeScreen's null check allows.
        manager.ResizeScreen();

        CreateMenu();
    }

    private void CreateMenu()
    {
        // The menu is parented to the popup panel and kept inactive until ToggleIngameMenu opens
        // it.
        ingameMenu = NGUITools.AddChild(GuiBase.PopupPanel, IngameMenuPrefab.gameObject).GetComponent<IngameMenu>();
        ingameMenu.gameObject.SetActive(false);
    }

    /// <summary>
    /// Returns true as soon as one spawn holds a local building that may be upgraded, or holds a
    /// building and allows the local player to build; it is also true when gameLogic reports any
    /// building allowed from slots.
    /// </summary>
    internal bool GetShowBuildingsAndUpgradesButton()
    {
        bool showButton = false;
        foreach (var sp in The.gameLogic.buildingSpawns)
        {
            var building = sp.building;
            if (building != null && building.attackable.player == The.Players.Local && building.IsAllowedToUpgrade())
            {
                showButton = true;
                break;
            }
            if (building != null && sp.IsAllowedToBuid(The.Players.Local))
            {
                showButton = true;
                break;
            }
        }

        bool letBuildTier = The.gameLogic.GetAllowedBuildingsFromSlots().Count > 0;
        if (The.gameLogic != null && letBuildTier)
            showButton = true;
        return showButton;
    }

    /// <summary>
    /// Only refreshes GameUIPanel, not the upgrade buttons, build panels or resource listeners that
    /// NotifyResourcesGathered also updates.
    /// </summary>
    internal void NotifyResearchedTier()
    {
        GameUIPanel.NotifyResourcesGathered();
    }

    public void SetLogText(string message)
    {
        if (logButton != null)
            logButton.SetLogText(message);
    }

    internal void ToggleIngameMenu()
    {
        // Fast forward is cancelled before the menu opens or closes.
        GameUIPanel.CancelFastForward(true);
        if (ingameMenu.IsActive())
            ingameMenu.Close();
        else
        {
            ingameMenu.StartAnimation();
            // When the menu opens and an integration service exists, its payment service is told
            // the game is paused; closing sends no matching call.
            if (Session.IntegrationServiceExists())
                Session.IntegrationService.paymentService.OnPause();
        }
    }

    private void AddBottomPanel()
    {
        // The bottom panel goes under the Unity UI root when that prefab is configured, otherwise
        // under the centre panel; the returned component is not kept.
        if (GuiBase.GuiPrefabs.UIRootUnityPrefab != null)
            NGUITools.AddChild(GuiBase.UIRootUnity, BottomPanelPrefab.gameObject)
                .GetComponent<BottomPanelVirtual>();
        else
            NGUITools.AddChild(GuiBase.PanelCenter, BottomPanelPrefab.gameObject)
                .GetComponent<BottomPanelVirtual>();

        GameUIPanel.ManualStartBottomPanel();
        GameUIPanel.AddMiniMap();
       
    }

    internal void ShowRessurectScreen()
    {
        // The resurrect mode is cleared before the pre-lose screen is shown.
        Session.RessurectMode = DefeatMode.None;
        var fon = NGUITools.AddChild(GuiBase.PanelCenter, PreloseScreenPrefab.gameObject).GetComponent<PreloseScreen>();
        // z of -40 places the screen in front of the centre panel's other children.
        fon.transform.localPosition = new Vector3(0, 0, -40);
        fon.StartAnimation();
    }

    /// <summary>
    /// Called by ScreenManager; the new size and fullscreen flag are not read, since each part
    /// queries the screen itself.
    /// </summary>
    public void ResizeScreen(Vector2 newScreenSize, bool isFullscreen)
    {
        // The resize factor is refreshed first so every later resize step uses the new value.
        GuiBase.UpdateResizeKoef(true);

        if (ingameMenu != null)
            ingameMenu.SyncFullScreen();

        GameUIPanel.ResizeScreen();

        if (The.ui.minimap != null)
            The.ui.minimap.ResizeScreen();
        if (logic != null)
            The.ui.OnResizeScreen();

        if (hpListener != null)
            hpListener.Resize();

        foreach (var valuePanel in smallBuildPanels)
        {
            valuePanel.SetPanelPositionAndSize();
        }
    }

    public void HideGameGUI()
    {
        GameUIPanel.HideGameGUI();
        foreach (var valuePanel in smallBuildPanels)
        {
            valuePanel.DisablePanel();
        }

        // The status is only saved when it is not RemovedGameGui already, so a second hide cannot
        // overwrite the backup with RemovedGameGui.
        if (The.ui.uiStatus != UIStatus.RemovedGameGui)
        {
            prevStatus = The.ui.uiStatus;
            The.ui.uiStatus = UIStatus.RemovedGameGui;
        }
        
        // Disables IMGUI controls, including the spin buttons drawn by
        // DrawBuildingOrUpgradesSpinButtons.
        GUI.enabled = false;
    }

    public void ShowGameGUI()
    {
        // While a cinematic runs nothing is restored, and uiStatus stays RemovedGameGui.
        if (GameUIPanel.CinematicEnabled())
            return;

        GameUIPanel.ShowGameGUI();
       
        foreach (var valuePanel in smallBuildPanels)
        {
            valuePanel.EnablePanel();
        }

        // The backup is consumed once; after this prevStatus is Null until the next hide.
        if (prevStatus != UIStatus.Null)
        {
            The.ui.uiStatus = prevStatus;
            prevStatus = UIStatus.Null;
        }
        else if (The.ui.uiStatus == UIStatus.Null)
        {
            The.ui.uiStatus = UIStatus.Normal;
            Debug.LogWarning("Status and prevStatus was NULL");
        }
        else
        {
            Debug.Log("No backup status found!");
        }
    }

    public void ResearchWindowTiers()
    {
    }

    /// <summary>
    /// Returns the last slot in buildingSpawns order that is enabled, buildable now for this role
    /// by the local player and visible to them; null when none qualifies.
    /// </summary>
    internal Slot GetBuildingSlotForBuildingKind(BuildingRole buildingRole)
    {
        Slot buildingSlot = null;
        foreach (var slot in The.gameLogic.buildingSpawns)
        {
            if (slot.slot.Enabled && 
                slot.IsAllowedToBuid(The.Players.Local) &&
                slot.IsAllowedToBuidNow(buildingRole, The.Players.Local) &&
                The.Players.Local.Vision.IsVisible(slot.transform.position))
            {
                buildingSlot = slot.slot;
            }
        }
        return buildingSlot;
    }

    private void Update()
    {
        // Nothing runs before the game starts, including GameUIPanel.ManualUpdate.
        if (!The.gameLogic.GameStarted)
            return;
        if (Monster.IsAlive(The.Players.Local.Hero) && The.Players.Local.Hero.CurrentTarget != null)
        {
            // The marker sits at the target's hit point plus its damage zone offset and is moved
            // every frame.
            aimPoint.transform.position = The.Players.Local.Hero.CurrentTarget.hitTarget.transform.position +
                                          The.Players.Local.Hero.CurrentTarget.damageZoneOffset;
            // The start animation plays only on the frame the marker turns on, and the looping
            // animation is queued after it.
            if (!aimPoint.gameObject.activeInHierarchy)
            {
                aimPoint.gameObject.SetActive(true);
                aimPoint.GetComponent<Animation>().Play("AimPointStartAnimation");
                aimPoint.GetComponent<Animation>().PlayQueued("AimPointAnimation");
            }
        }
        else
        {
            // Hidden when the hero is dead or has no target.
            aimPoint.gameObject.SetActive(false);
        }
        GameUIPanel.ManualUpdate();
    }

    /// <summary>
    /// Asks every registered listener of every resource type to refresh its display.
    /// </summary>
    public void DrawResources()
    {
        foreach (var resources in resourceListeners)
        {
            foreach (IResourcesListener listener in resources.Value)
            {
                listener.UpdateResources();
            }
        }
    }

    internal Vector3 WorldToScreenPoint(Vector3 vector3)
    {
        // The camera's pixel result is scaled by CameraScale, so it is given in the UI's scaled
        // units.
        return The.camera.WorldToScreenPoint(vector3)*The.ui.CameraScale;
    }

    internal Vector3 ScreenToWorldPoint(Vector3 vector3)
    {
        // No CameraScale factor is applied here, so this is not the exact inverse of
        // WorldToScreenPoint unless CameraScale is 1.
        return The.camera.ScreenToWorldPoint(vector3);
    }

    /// <summary>
    /// Only an explicit target moves the camera and changes the selection; with no argument nothing
    /// happens, even when The.ui has left or right candidates.
    /// </summary>
    internal void GoToClosestAny(Transform closestBuilding = null)
    {
        if (closestBuilding == null && (The.ui.closestBuildingOrSlotLeft == null && The.ui.closestBuildingOrSlotRight == null))
        {
            return;
        }
        if (closestBuilding != null)
        {
            The.ui.CameraFollow(closestBuilding, 1, 2);
            The.ui.CurrentSelectedBuilding = closestBuilding;
        }
    }

    /// <summary>
    /// In building mode, rebuilds the left and right stepping targets and the first target from the
    /// local player's non-main buildings and the empty slots they can build on. Screen x against
    /// the half-width value picks the side; world x then picks the nearest one.
    /// </summary>
    internal void FindClosestBuildingAndSlot()
    {
        // In any other mode the previous targets are left unchanged.
        if (The.ui.uiStatus == UIStatus.BuildingMode)
        {
            The.ui.closestBuildingOrSlotLeft = null;
            The.ui.closestBuildingOrSlotRight = null;
            The.ui.firstBuildingOrSlot = null;
            foreach (BuildingSpawn sp in The.gameLogic.buildingSpawns)
            {
                var building = sp.building;

                if (building != null && building.buildingRole != BuildingRole.Main && building.attackable.player == The.Players.Local
                    && The.Players.Local.Vision.IsVisible(sp.slot.transform.position))
                {
                    Vector3 tmp = WorldToScreenPoint(building.transform.position + building.healthBar.attackable.config.HealthBarOffset);
                    // Flips y to a top-left origin; only x is compared below.
                    tmp.y = GuiBase.screenHeight - tmp.y;

                    // Right side keeps the smallest world x, the one nearest the centre. A point
                    // exactly on the half-width line goes to neither side, because both tests are
                    // strict.
                    if (The.ui.CurrentSelectedBuilding != building.transform && tmp.x > GuiBase.ScreenWidthDiv2Float)
                    {
                        if (The.ui.closestBuildingOrSlotRight == null)
                            The.ui.closestBuildingOrSlotRight = building.transform;
                        
                        else if (The.ui.closestBuildingOrSlotRight.position.x > building.transform.position.x)
                            The.ui.closestBuildingOrSlotRight = building.transform;
                    }

                    // Left side keeps the largest world x. Example: visible buildings at screen x
                    // 400 and 700 with world x 3 and 6 leave the one at world x 6 as the left
                    // target.
                    if (The.ui.CurrentSelectedBuilding != building.transform && tmp.x < GuiBase.ScreenWidthDiv2Float)
                    {
                        if (The.ui.closestBuildingOrSlotLeft == null)
                            The.ui.closestBuildingOrSlotLeft = building.transform;
                        
                        else if (The.ui.closestBuildingOrSlotLeft.position.x < building.transform.position.x)
                            The.ui.closestBuildingOrSlotLeft = building.transform;
                    }

                    // The first target is the leftmost when the player faces Right and the
                    // rightmost when facing Left. Here the selected building can still be chosen,
                    // unlike for the side targets.
                    switch (The.Players.Local.DefaultDirection)
                    {
                        case GraphDirection.Right:
                            if (The.ui.firstBuildingOrSlot == null || The.ui.firstBuildingOrSlot.position.x > building.transform.position.x)
                                The.ui.firstBuildingOrSlot = building.transform;
                            break;
                        case GraphDirection.Left:
                            if (The.ui.firstBuildingOrSlot == null || The.ui.firstBuildingOrSlot.position.x < building.transform.position.x)
                                The.ui.firstBuildingOrSlot = building.transform;
                            break;
                    }
                }
                // Empty slots join the same comparison only when something can be built on them;
                // visibility is not checked for them.
                if (building == null && sp.slot.CanBuildOnSlotAny())
                {
                    Vector3 tmp = WorldToScreenPoint(sp.transform.position);
                    tmp.y = GuiBase.screenHeight - tmp.y;

                    // The selected slot is excluded from the side targets and from the first
                    // target alike.
                    if (The.ui.CurrentSelectedBuilding != sp.transform)
                    {
                        if (tmp.x > GuiBase.ScreenWidthDiv2Float)
                        {
                            // Comparisons use the spawn's position, but the slot's transform is
                            // what gets stored.
                            if (The.ui.closestBuildingOrSlotRight == null || The.ui.closestBuildingOrSlotRight.position.x > sp.transform.position.x)
                                The.ui.closestBuildingOrSlotRight = sp.slot.transform;
                        }

                        if (tmp.x < GuiBase.ScreenWidthDiv2Float)
                        {
                            if (The.ui.closestBuildingOrSlotLeft == null || The.ui.closestBuildingOrSlotLeft.position.x < sp.transform.position.x)
                                The.ui.closestBuildingOrSlotLeft = sp.slot.transform;
                        }

                        switch (The.Players.Local.DefaultDirection)
                        {
                            case GraphDirection.Right:
                                if (The.ui.firstBuildingOrSlot == null || The.ui.firstBuildingOrSlot.position.x > sp.transform.position.x)
                                    The.ui.firstBuildingOrSlot = sp.slot.transform;
                                break;
                            case GraphDirection.Left:
                                if (The.ui.firstBuildingOrSlot == null || The.ui.firstBuildingOrSlot.position.x < sp.transform.position.x)
                                    The.ui.firstBuildingOrSlot = sp.slot.transform;
                                break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Uses IMGUI, so it must be called from OnGUI. Targets are recomputed on every call before the
    /// two arrow buttons are drawn.
    /// </summary>
    internal void DrawBuildingOrUpgradesSpinButtons()
    {
        FindClosestBuildingAndSlot();
        GUIStyle transparentButton = GUI.skin.GetStyle("transparentbutton");
        // Left button rect: x = 80 times resizeKoef; y = ScreenHeightDiv2Float / resizeKoef - 110,
        // with height 220. With resizeKoef 1 and ScreenHeightDiv2Float 540, the button spans y 430
        // to 650 around that value.
        if (The.ui.closestBuildingOrSlotLeft != null && GUI.Button(new Rect(80*GuiBase.resizeKoef, GuiBase.ScreenHeightDiv2Float/GuiBase.resizeKoef - 110, 70, 220), PrefabLibrary.GetFace("left"), transparentButton))
        {
            GoToClosestAny(The.ui.closestBuildingOrSlotLeft.transform);
        }

        // Right button mirrors the left one: with resizeKoef 1 and screen width 1920, x = 1920 -
        // 70 - 80 = 1770, so its right edge is 80 from the screen edge.
        if (The.ui.closestBuildingOrSlotRight != null && GUI.Button(new Rect(GuiBase.screenWidth/GuiBase.resizeKoef - 70 - 80*GuiBase.resizeKoef, GuiBase.ScreenHeightDiv2Float/GuiBase.resizeKoef - 110, 70, 220),
            PrefabLibrary.GetFace("right"), transparentButton))
        {
            GoToClosestAny(The.ui.closestBuildingOrSlotRight.transform);
        }
    }

    public void OnPause()
    {
        if (userPauseSprite != null)
            userPauseSprite.color = new Color(255, 0, 0);
    }

    public void OnUnpause()
    {
        if (userPauseSprite != null)
            userPauseSprite.color = new Color(255, 255, 255);
    }

    /// <summary>
    /// Fans one resource change out in this order: GameUIPanel, upgrade buttons, build panels, then
    /// the resource listeners.
    /// </summary>
    public void NotifyResourcesGathered()
    {
        GameUIPanel.NotifyResourcesGathered();
        SmallUpgradeButtonsNotifyResourcesGathered();
        foreach (var valuePanel in smallBuildPanels)
        {
            valuePanel.NotifyResourcesGathered();
        }
        DrawResources();
    }

    private void SmallUpgradeButtonsNotifyResourcesGathered()
    {
        foreach (SmallUpgradeButtonVirtual daggerButtonPrefab in smallUpgradeButtons)
        {
            daggerButtonPrefab.NotifyResourcesGathered();
        }
    }

    public void AnimateTierUI(bool start, bool blocker = false)
    {
        TutorialAnimateObject(start, new Vector3(0, 0, 0), GameUIPanel.GetTierButtonGameObject(), Vector2.zero, blocker);
    }

    public void AnimateAbilityButton(bool start, GameObject abilityButton, bool blocker)
    {
        TutorialAnimateObject(start, new Vector3(0, 0, 0), abilityButton, Vector2.zero, blocker);
    }

    /// <summary>
    /// Points at buttonBuild, which must already be assigned. A null button only logs an error when
    /// showing.
    /// </summary>
    public void AnimateBuildIcon(bool show, bool blocker = false)
    {
        GameObject goToAnimate = buttonBuild;
        TutorialAnimateObject(show, new Vector3(0, 0, 90), goToAnimate, new Vector2(-80, -60), blocker);
    }

    /// <summary>
    /// The Gold arrow is shifted 280 to the left and rotated 90; Wood and Crystal use no offset and
    /// a 270 rotation.
    /// </summary>
    public void AnimateResource(ResourceType resourceType, bool show, bool blocker)
    {
        Vector2 tempVector2 = Vector2.zero;
        Vector3 arrowRotation = new Vector3(0, 0, 270);
        switch (resourceType)
        {
            case ResourceType.Wood:
                break;
            case ResourceType.Crystal:
                break;
            case ResourceType.Gold:
                tempVector2 = new Vector2(-280, 0);
                arrowRotation = new Vector3(0, 0, 90);
                break;
        }

        // Throws when no listener list is registered for this type, or when its list is empty.
        IResourcesListener resourcesListener = resourceListeners[resourceType][0];


        TutorialAnimateObject(show, arrowRotation, resourcesListener.GetGameObject(), tempVector2, blocker);
    }

    /// <summary>
    /// Only the first panel whose spawn matches is used. If none matches, a warning is logged and
    /// no arrow is changed.
    /// </summary>
    public void AnimateSpawnButton(BuildingSpawn buildingSpawn, BuildingRole role, bool show, bool blocker)
    {
        foreach (var value in smallBuildPanels)
        {
            if (value.BuildingSpawn == buildingSpawn)
            {
                TutorialAnimateObject(show, new Vector3(0, 0, 180), value.GetSmallBuildButton(role).gameObject, Vector3.zero, blocker);
                return;
            }
        }
        Debug.LogWarning("No button found " + role);
    }

    public void AnimateSpawnDestroyButton(BuildingSpawn buildingSpawn, bool show, bool blocker)
    {
        foreach (var value in smallBuildPanels)
        {
            if (value.BuildingSpawn == buildingSpawn)
            {
                TutorialAnimateObject(show, new Vector3(0, 0, 180), value.destroyButton.gameObject, Vector3.zero, blocker);
                return;
            }
        }
        Debug.LogWarning("No button found " + buildingSpawn);
    }

    /// <summary>
    /// When showing, only the first matching button gets an arrow; when hiding, every matching
    /// button is processed.
    /// </summary>
    public void AnimateUpgradeIcon(BuildingSpawn spawn, bool start, bool blocker = false)
    {
        foreach (SmallUpgradeButtonVirtual daggerButtonPrefab in smallUpgradeButtons)
        {
            if (daggerButtonPrefab.buildingSpawn == spawn)
            {
                TutorialAnimateObject(start, new Vector3(0, 0, 180),
                    daggerButtonPrefab.gameObject, Vector2.zero,
                    blocker);
                if (start)
                {
                    return;
                }
            }
        }
    }

    public bool IsSomethingAnimated()
    {
        return AnimatedObjects.Count > 0;
    }

    /// <summary>
    /// Pushes or pops a tutorial highlight. Showing hides the current top arrow and pushes the new
    /// one; hiding removes the given object, or the top when null, recomputes blocking from what
    /// remains, destroys that arrow and re-shows the new top.
    /// </summary>
    private void TutorialAnimateObject(bool show, Vector3 arrowAngle, GameObject animateObject, Vector2 offset, bool blocker = true)
    {
        if (show)
        {
            if (animateObject == null)
            {
                Debug.LogError("animateObject == null");
                return;
            }

            // The check runs before adding, so the stack can hold up to 11 entries: at a count of
            // 10 one more is accepted, at 11 it is refused.
            if (AnimatedObjects.Count > 10)
            {
                Debug.LogError("Too many animated objects");
                return;
            }

            // A non-blocking highlight over a blocking one is only logged and is still added.
            if (inputBlockedByTutorial && !blocker)
            {
                Debug.LogError("Non blocker animated objects over blocker");
            }

            if (AnimatedObjects.Count > 0)
            {
                HideAnimatedObject(AnimatedObjects[AnimatedObjects.Count - 1].Arrow);
            }
            var animObj = new TutorialAnimateObject
                {
                    animateObject = animateObject,
                    inputBlocked = blocker
                };

            if (blocker)
            {
                inputBlockedByTutorial = true;
            }
            animObj.Arrow = CreateAnimatedArrow(arrowAngle, animateObject, offset, blocker);
            AnimatedObjects.Add(animObj);
        }
        else
        {
            if (AnimatedObjects.Count == 0)
            {
                Debug.LogError("No animated objects " + animateObject);
                return;
            }
            if (animateObject != null)
            {
                bool found = false;
                foreach (var currentObject in AnimatedObjects)
                {

                    if (currentObject.animateObject == animateObject)
                    {
                        // Removing inside the foreach is safe only because the loop breaks right
                        // after.
                        AnimatedObjects.Remove(currentObject);
                        found = true;
                        break;
                    }
                }
                // Even when no entry matched, blocking is recomputed and the arrow destroy call
                // still runs below.
                if (!found)
                {
                    Debug.LogError("Cannot remove animated objects " + animateObject);
                }
            }
            else
            {
                TutorialAnimateObject animObj = AnimatedObjects[AnimatedObjects.Count - 1];
                AnimatedObjects.RemoveAt(AnimatedObjects.Count - 1);
                animateObject = animObj.animateObject;
            }

            // Blocking is an OR over the remaining entries. Example: after removing a blocker, the
            // flag stays true only if another entry is a blocker.
            inputBlockedByTutorial = false;
            foreach (var animatedObject in AnimatedObjects)
            {
                inputBlockedByTutorial = inputBlockedByTutorial || animatedObject.inputBlocked;
            }
            // The second argument tells GameUIPanel whether input is now free.
            GameUIPanel.DestroyAnimatedArrow(animateObject, !inputBlockedByTutorial);
            if (AnimatedObjects.Count > 0)
            {
                // The new top is re-shown even if the removed entry was not the top.
                ShowAnimatedObject(AnimatedObjects[AnimatedObjects.Count - 1].Arrow);
            }
        }
    }

    private void ShowAnimatedObject(GameObject arrow)
    {
        NGUITools.SetActive(arrow, true);
    }

    private void HideAnimatedObject(GameObject animatedObject)
    {
        NGUITools.SetActive(animatedObject, false);
    }

    private GameObject CreateAnimatedArrow(Vector3 arrowAngle, GameObject animateObject, Vector2 offset, bool blocker)
    {
        // An arrow already under the object is reused; its angle is then not reset, and no new
        // fade is added.
        var arrow = animateObject.transform.FindChild("TutorialArrowAbilities(Clone)");
        if (arrow == null)
        {
            GameObject arrowPrefab = Resources.Load("ui/TutorialArrowAbilities") as GameObject;

            // Blocker highlights get a fade child that shades the background behind the
            // highlighted control.
            if (blocker)
            {
                // затенение фона
                GameObject fade = Resources.Load("ui/BackFade") as GameObject;
                int uiLayer = fade.gameObject.layer;
                Transform fadeBlockGO = NGUITools.AddChild(animateObject.gameObject, fade).transform;
                fadeBlockGO.gameObject.layer = uiLayer;
                // The large scale lets the fade cover the screen around its parent, and z 1 places
                // it behind the parent.
                fadeBlockGO.localScale = new Vector3(5000, 5000, 1);
                fadeBlockGO.localPosition = new Vector3(0, 0, 1);
                // смена слоя - приоритетности прорисовки текстуры
                UISprite ss = fadeBlockGO.GetComponent<UISprite>();
                if (ss != null)
                {
                    ss.depth = -10;
                }
                else
                {
                    XmlSprite xmlSprite = fadeBlockGO.GetComponent<XmlSprite>();
                    if (xmlSprite != null)
                    {
                        xmlSprite.depth = -10;
                    }
                }

                // Fades in from alpha 0 to 0.5 over one second.
                TweenAlpha.Begin(fadeBlockGO.gameObject, 1f, 0.5f).from = 0;
            }

            // Sets the layer on the loaded prefab so the clone matches the layer of the
            // highlighted object.
            arrowPrefab.gameObject.layer = animateObject.gameObject.layer;

            Transform newGameObject = NGUITools.AddChild(animateObject.gameObject, arrowPrefab).transform;
            newGameObject.transform.localEulerAngles = arrowAngle;
            arrow = newGameObject;
        }
        arrow.transform.localPosition = offset;
        // The offset sets x and y, and z is pulled 50 toward the camera so the arrow draws in
        // front.
        arrow.transform.localPosition += new Vector3(0, 0, -50);
        return arrow.gameObject;
    }

    /// <summary>
    /// Shows floating price text that rises and fades. Nothing is shown below MEDIUM quality.
    /// </summary>
    public void AnimatePrice(GameResources cost, int directionY, Vector3 position = default(Vector3))
    {
        if (!QualityDetection.IsAtleast(Quality.MEDIUM))
            return;

        Transform child = NGUITools.AddChild(GuiBase.PopupPanelNoResize, priceCostPrefab.gameObject).transform;

        Transform label = child.FindChild("Label");

        // The label tweens toward x 24 and the caller's y, so directionY sets how far and which
        // way it drifts.
        label.GetComponent<TweenPosition>().to = new Vector3(24, directionY, -20);

        var r = new StringBuilder(128);

        int countResource = 0;
        foreach (var res in cost)
        {
            // Zero amounts and Energy are skipped. Example: Wood 50 and Gold 0 give the single
            // line "-50 [wood]".
            if (res.Value != 0 && res.Key != ResourceType.Energy)
            {
                r.AppendLine("-" + res.Value + " [" + res.Key.ToString().ToLower() + "]");
                countResource++;
            }
        }

        label.GetComponent<UILabel>().text = r.ToString();

        TweenAlpha.Begin(child.gameObject, 3f, 0).from = 1;

        // Vector3.zero equals the default, so that position cannot be requested and the AddChild
        // placement stays.
        if (position != default(Vector3))
            child.position = position;

        // Destruction is timed to the three second fade.
        Destroy(child.gameObject, 3);
    }

    /// <summary>
    /// Makes a placeholder button for an empty slot on the minimap panel: the slot icon, shown as
    /// unknown, with no building.
    /// </summary>
    public SmallUpgradeButtonVirtual CreateBuildingSlotButton(BuildingSpawn buildingSpawn)
    {
        var button = NGUITools.AddChild(GameUIPanel.GetMinimapPanel().gameObject, SmallUpgradeButtonPrefab.gameObject).GetComponent<SmallUpgradeButtonVirtual>();

        button.SetIcon("buildingslot-building-icon16");
        button.SetAsUnknown();
        button.ResetCooldown();

        button.SetBuildingSpawn(buildingSpawn, null);

        // Sorting comes before SetInitialPosition and the animated reorder, so indices follow the
        // current spawn order.
        SortUpgradeButtons();
        button.SetInitialPosition();

        ReorderUpgradebuttons(false);

        return button;
    }

    /// <summary>
    /// After removal the list is re-sorted and re-indexed so the remaining buttons close the gap,
    /// then the object is destroyed.
    /// </summary>
    public void RemoveBuildingSlotButton(SmallUpgradeButtonVirtual button)
    {
        The.gameLogic.gui.smallUpgradeButtons.Remove(button);
        SortUpgradeButtons();
        ReorderUpgradebuttons(false);
        NGUITools.Destroy(button.gameObject);
    }

    private void SortUpgradeButtons()
    {
        // Sorts by spawn world x in tenths, truncated to int. Example: x 1.25 against 1.3 gives
        // (int)(-0.5) = 0, so spawns closer than a tenth can compare as equal.
        smallUpgradeButtons.Sort(delegate(SmallUpgradeButtonVirtual x, SmallUpgradeButtonVirtual y) { return (int) (x.buildingSpawn.transform.position.x*10 - y.buildingSpawn.transform.position.x*10); });
    }

    public IBuildingStateListener CreateBuildingButtonListener(BuildingKind buildingKind, BuildingSpawn buildingSpawn, Building building)
    {
        // The icon name is the building kind's name in lower case followed by "-building-icon16".
        string pathToSpriteName = buildingKind.ToString().ToLower() + "-building-icon16";
        SmallUpgradeButtonVirtual button;
        // Non-main buildings get a new minimap button; the main building reuses GameUIPanel's tier
        // button.
        if (building.buildingRole != BuildingRole.Main)
            button = NGUITools.AddChild(GameUIPanel.GetMinimapPanel().gameObject, SmallUpgradeButtonPrefab.gameObject).GetComponent<SmallUpgradeButtonVirtual>();
        else
        {
            button = GameUIPanel.GetTierButton();
        }

        button.SetIcon(pathToSpriteName);

        button.ResetCooldown();

        button.SetBuildingSpawn(buildingSpawn, building);

        SortUpgradeButtons();
        button.SetInitialPosition();

        ReorderUpgradebuttons(false);

        return button;
    }

    /// <summary>
    /// Assigns each button its list position as buttonIndex before positioning, so sort first;
    /// immidiate is passed to SetPosition.
    /// </summary>
    internal void ReorderUpgradebuttons(bool immidiate = true)
    {
        for (int i = 0; i < smallUpgradeButtons.Count; i++)
        {
            SmallUpgradeButtonVirtual buttonVirtual = smallUpgradeButtons[i];
            buttonVirtual.buttonIndex = i;

            buttonVirtual.SetPosition(immidiate);
        }
    }

    /// <summary>
    /// The panel is parented to the spawn itself at local zero, so it follows the spawn, and it is
    /// registered for the broadcasts in this class.
    /// </summary>
    public SmallBuildPanel CreateBuildingSpawnListener(BuildingSpawn buildingSpawn)
    {
        var panel = NGUITools.AddChild(buildingSpawn.gameObject, SmallBuildPanelPrefab.gameObject).GetComponent<SmallBuildPanel>();
        smallBuildPanels.Add(panel);

        panel.transform.localPosition = Vector3.zero;

        panel.SetBuildingSpawn(buildingSpawn);
        return panel;
    }

    public void UpdateSmallBuildPanels()
    {
        foreach (var valuePanel in smallBuildPanels)
        {
            valuePanel.DrawButtons();
        }
    }

    public void AnimateFullScreen(bool enable)
    {
        TutorialAnimateObject(enable, new Vector3(0, 0, 90), fullscreenButton.gameObject, new Vector2(0, 0), false);
    }

    public void AnimateAiButton(bool enable)
    {
        TutorialAnimateObject(enable, new Vector3(0, 0, 90), GameUIPanel.GetFacePanel(), new Vector2(0, 0), false);
    }

    /// <summary>
    /// Each pass pops the top entry, so the loop ends once the stack is empty.
    /// </summary>
    public void CancelAllAnimateObject()
    {
        while (AnimatedObjects.Count > 0)
        {
            TutorialAnimateObject(false, Vector3.zero, null, Vector2.zero, false);
        }
    }

    /// <summary>
    /// Requires IsSomethingAnimated() to be true; on an empty stack the index -1 throws.
    /// </summary>
    public UnityEngine.Object GetCurrentAnimatedObject()
    {
        return AnimatedObjects[AnimatedObjects.Count-1].animateObject;
    }

    /// <summary>
    /// Does nothing when the local player has no hero.
    /// </summary>
    public void ShowLevelUpParticles()
    {  
        if (The.Players.Local.Hero != null)
        {
            if (levelUpParticles != null)
            {
                Destroy(levelUpParticles);
            }
            
            levelUpParticles = Instantiate(LevelUpParticlesMeshPrefab);
            levelUpParticles.transform.parent = The.Players.Local.Hero.transform;
            levelUpParticles.transform.localPosition = new Vector3(0, 0, 0);

            // The effect is destroyed when its TweenScale finishes; Set replaces any callbacks
            // already on onFinished.
            EventDelegate.Set(levelUpParticles.GetComponentInChildren<TweenScale>().onFinished, () => Destroy(levelUpParticles));
        }
    }
}
