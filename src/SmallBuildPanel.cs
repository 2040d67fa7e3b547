/*
 * Builds and manages the row of build buttons over one building slot. SetBuildingSpawn binds the
 * slot, creates one SmallBuildButton per allowed role that has none yet, and scales and positions
 * the panel. Each frame, Update enables the buttons only while the slot is visible to the local
 * player and empty, refreshes the debug info text, and shows a progress bar while the local
 * player's building there is under construction or upgrading. UI status changes enlarge the panel
 * in building mode, toggle the destroy button, and forward the status to the buttons. The buttons
 * call back to clear each other's queues and to remove themselves from smallBuildButtons.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class SmallBuildPanel : MonoBehaviour
{
   public SmallBuildButton smallBuildButtonPrefab;
   public UIButton destroyButton;
   private BuildingSpawn buildingSpawn;
   private bool biggerPanel;
   public GameObject progressObject;
   public UISprite progressSprite;
   public XmlSprite progressSpriteXml;
   /// <summary>
   /// Starts true so the first update with nothing to show actually hides progressObject.
   /// </summary>
   private bool progressShown = true;
   public XmlLabel infoLabel;
   private bool enabledButtons = true;
   private bool enabledPanel = true;
   /// <summary>
   /// Looked up by the numeric value of a building role, not by the button's list index. Values 0
   /// and 1 place a button at the panel centre; values 2 to 5 place it at the four diagonal
   /// corners, 30 units out.
   /// </summary>
   private static Vector3[] ButtonOffset = new Vector3[6] {Vector3.zero, Vector3.zero, new Vector3(-30f, 30), new Vector3(30f, 30), new Vector3(-30f, -30) ,new Vector3(30f, -30)};

   /// <summary>
   /// The owned buttons in layout order; buttons remove themselves from it in DestroyButton.
   /// </summary>
   internal List<SmallBuildButton> smallBuildButtons = new List<SmallBuildButton>();

   /// <summary>
   /// Reads buildingSpawn through ShoiwHideDestroyButton, so SetBuildingSpawn is expected to have
   /// run before Start.
   /// </summary>
   void Start()
   {
      if (GlobalSetup.CheatsInfo)
      {
         NGUITools.SetActive(infoLabel.gameObject, true);
      }

      ShoiwHideDestroyButton();
   }

   /// <summary>
   /// True if any button is queued; the buttons' own toggling keeps that to at most one.
   /// </summary>
   public bool IsAnythingInQueue()
   {
      foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
      {
         if (smallBuildButton.enqued)
         {
            return true;
         }
      }
      return false;
   }

   public BuildingSpawn BuildingSpawn
   {
      get
      {
         return buildingSpawn;
      }
   }

   /// <summary>
   /// Returns the first button with this role, or null; DrawButtons relies on the null to avoid
   /// duplicates.
   /// </summary>
   public SmallBuildButton GetSmallBuildButton(BuildingRole role)
   {
      foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
      {
         if (smallBuildButton.buildingRole == role)
         {
            return smallBuildButton;
         }
      }
      return null;
   }

   /// <summary>
   /// On low-quality devices the fill is rounded for display before it is applied to whichever
   /// progress sprite exists.
   /// </summary>
   internal void SetProgress(float progress)
   {
      if( QualityDetection.IsAtmost( Quality.mobile ) )
      {
          progress = Utils.RoundForUI(progress);
      }

      if (progressSprite != null)
      {
          progressSprite.fillAmount = progress;
      }
      else if( progressSpriteXml != null )
      {
          progressSpriteXml.fillAmount = progress;
      }
   }

   /// <summary>
   /// Order matters: the buttons must exist before vision toggles them, and the panel is sized
   /// before first use.
   /// </summary>
   public void SetBuildingSpawn(BuildingSpawn spawn)
   {
      this.gameObject.layer = 10;

      buildingSpawn = spawn;
      DrawButtons();
      SetPanelPositionAndSize();
      UpdatedVision();
   }

   void Update()
   {
      UpdatedVision();

      if (buildingSpawn != null)
      {
         UpdateCheatInfoText();

         UpdateSpawnProgress();
      }
   }

   /// <summary>
   /// Debug-only text showing the level against max, HP, and each generated resource with the
   /// slot's remaining amount. It is cleared when the slot is empty and left untouched while a
   /// popup or removed GUI is up.
   /// </summary>
   void UpdateCheatInfoText()
   {
      if (GlobalSetup.CheatsInfo)
      {         
         Building spawnedBuilding = buildingSpawn.building ;
         if (spawnedBuilding != null)
         {
            if (The.ui.uiStatus != UIStatus.RemovedGameGui && The.ui.uiStatus != UIStatus.Popup)
            {
               int level = spawnedBuilding.level;
               // Clamped so the display never reads below the current level, for example level 3
               // with a mission cap of 2 shows 3/3.
               int maxLevel = Math.Max(level, GameLogic.GetBuildingMaxLevelForMission(spawnedBuilding.buildingKind, spawnedBuilding.attackable.player));
               StringBuilder sb = new StringBuilder(128);
               sb.AppendLine("Lvl: " + level + "/" + maxLevel + " [star]");
               sb.AppendLine("HP: " + String.Format("{0:0}", spawnedBuilding.healthBar.attackable.HP) + "/" + String.Format("{0:0}", spawnedBuilding.healthBar.attackable.MaxHP) + "  [hp]" );
               BuildingLevelConfig buildingLevelConfig = BuildingsSetup.GetBuildingLevelConfig(spawnedBuilding.buildingKind, level);
               if (buildingLevelConfig != null)
               {
                  foreach (KeyValuePair<ResourceType, int> keyValuePair in buildingLevelConfig.ResourceGenerationSpeed)
                  {
                     sb.AppendLine("+" + buildingLevelConfig.ResourceGenerationSpeed[keyValuePair.Key] + " (" + String.Format("{0:0}", spawnedBuilding.Spawn.ResourceLeft(keyValuePair.Key)) + ") [" + keyValuePair.Key.ToString().ToLower() + "]");
                  }
               }

               infoLabel.text = sb.ToString().Trim();
            }
         } else
         {
            infoLabel.text = string.Empty;
         }
      }      
   }

   /// <summary>
   /// Progress shows only when every condition holds: the panel is enabled, the building is in
   /// vision and, if it has a renderer, on screen, the building is constructing or upgrading, no
   /// popup or removed GUI is up, and the local player owns it. The progressShown flag limits
   /// SetActive calls to real transitions.
   /// </summary>
   private void UpdateSpawnProgress()
   {
      bool showProgress = false;
      Building spawnedBuilding = buildingSpawn.building;
      if (enabledPanel && spawnedBuilding != null && The.Players.Local.Vision.IsVisible(spawnedBuilding.transform.position))
      {
         if (spawnedBuilding.childRenderer == null || spawnedBuilding.childRenderer.isVisible) {
            if (spawnedBuilding.state == Building.State.Construction ||
                spawnedBuilding.state == Building.State.Upgrading)
            {
               if (The.ui.uiStatus != UIStatus.Popup && The.ui.uiStatus != UIStatus.RemovedGameGui
                    && spawnedBuilding.attackable.player == The.Players.Local)
               {
                  showProgress = true;
                  float completePercent = spawnedBuilding.upgradeProcess.GetCompletePercent();
                  if (QualityDetection.IsAtmost(Quality.mobile))
                  {
                     completePercent = Utils.RoundForUI(completePercent);
                  }
                  SetProgress(completePercent);
               }
            }
         }
      }


      if (showProgress)
      {
         if (!progressShown)
         {
            NGUITools.SetActive(progressObject, true);
            progressShown = true;
         }
      }
      else if (progressShown)
      {
         NGUITools.SetActive(progressObject, false);
         progressShown = false;
      }
   }

   /// <summary>
   /// Resets the scale to the unenlarged size; callers that reset it must also reset biggerPanel.
   /// </summary>
   public void SetPanelPositionAndSize()
   {
      transform.localPosition = new Vector3(0, 4, 1);
      Vector3 scale = GetOriginalSize();
      transform.localScale = scale;
   }

   /// <summary>
   /// A cinematic hides the slot regardless of vision.
   /// </summary>
   private bool IsSpawnVisible()
   {
      bool spawnVisible = The.Players.Local.Vision.IsVisible(buildingSpawn.slot.transform.position);
      if (GameUIPanel.CinematicEnabled())
      {
         spawnVisible = false;         
      }
      return spawnVisible ;
   }

   /// <summary>
   /// The two tests are complements, so each frame exactly one of disable or enable runs. The
   /// enable path also refreshes resource-left counters on every frame while the slot is empty and
   /// visible.
   /// </summary>
   private void UpdatedVision()
   {
       if (The.Players == null)
           return;
       
      if (enabledPanel)
      {

         if (!IsSpawnVisible() || buildingSpawn.building != null)
         {
            DisableBuildButtons();
         }

         if (IsSpawnVisible() && buildingSpawn.building == null)
         {
            EnableBuildButtons();
         }
      }
   }

   internal void EnablePanel()
   {
      if (!enabledPanel)
      {
         NGUITools.SetActiveSelf(gameObject, true);
         enabledPanel = true;
      }
   }

   /// <summary>
   /// Resource counters refresh on every call; the status change and per-button enabling happen
   /// only on the transition from disabled.
   /// </summary>
   internal void EnableBuildButtons()
   {
      NotifyBuildingResLeft(The.ui.uiStatus);

      if (!enabledButtons)
      {
         NotifyBuildingStatusChange(The.ui.uiStatus);
         foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
         {
            smallBuildButton.EnableButton();
         }
         enabledButtons = true;
      }
   }

   /// <summary>
   /// Queued builds are cleared only if the slot is occupied when the panel hides.
   /// </summary>
   internal void DisablePanel()
   {
      if (enabledPanel)
      {
         NGUITools.SetActiveSelf(gameObject, false);
         if (buildingSpawn.building != null)
         {
            DisableEnques();
         }
         enabledPanel = false;
      }
   }

   internal void DisableBuildButtons()
   {
      if (enabledButtons)
      {
         foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
         {
            smallBuildButton.DisableButton();
         }
         enabledButtons = false;
      }
   }

   /// <summary>
   /// The index i counts only newly added buttons; ChangeButtonPositions renumbers the whole list
   /// afterwards. Enable-then-disable runs the enable refresh once before hiding buttons on an
   /// occupied or unseen slot.
   /// </summary>
   internal void DrawButtons()
   {
      int i = 0;
      List<BuildingRole> allowedBuildings = buildingSpawn.GetAllowedBuildings();
      foreach (BuildingRole buildingRole in allowedBuildings)
      {
         // A role that already has a button is skipped, so calling DrawButtons again adds only
         // the missing roles.
         if (GetSmallBuildButton(buildingRole) == null)
         {
            AddSmallBuildButton(buildingRole, i);
            i++;
         }
      }

      EnableBuildButtons();
      if (!IsSpawnVisible() || buildingSpawn.building != null)
      {
         DisableBuildButtons();
      }

      ChangeButtonPositions(true);
   }

   /// <summary>
   /// SetPanel precedes SetBuildingSpawn because the button may destroy itself through the panel
   /// during setup.
   /// </summary>
   private void AddSmallBuildButton(BuildingRole buildingRole, int i)
   {
      GameObject childObject = NGUITools.AddChild(gameObject, smallBuildButtonPrefab.gameObject);
      SmallBuildButton smallBuildButton = childObject.GetComponent<SmallBuildButton>();
      smallBuildButtons.Add(smallBuildButton);
      smallBuildButton.SetPanel(this);
      smallBuildButton.SetBuildingSpawn(buildingSpawn, buildingRole);
      smallBuildButton.SetPositionIndex(i);
   }

   /// <summary>
   /// buttonIndex follows list order and only drives the bounce stagger; the position comes from
   /// the role's entry in ButtonOffset.
   /// </summary>
   public void ChangeButtonPositions(bool startBounce = false)
   {
      int i = 0;
      foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
      {
         smallBuildButton.SetPositionIndex(i);
         i++;
      }

      foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
      {
         smallBuildButton.transform.localPosition = ButtonOffset[(int)smallBuildButton.buildingRole];

         if (startBounce)
         {
            smallBuildButton.StartBounce();
         }
      }
   }

   public void NotifyResourcesGathered()
   {
      // Make sure that the number on the button is up to date.
      foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
      {
         smallBuildButton.NotifyResourcesGathered();
      }
   }

   /// <summary>
   /// With no argument, every button's queue is cleared; otherwise the passed button keeps its
   /// state.
   /// </summary>
   public void DisableEnques(SmallBuildButton currentSmallBuildButton = null)
   {
      foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
      {
         if (currentSmallBuildButton != smallBuildButton)
         {
            smallBuildButton.enqued = false;               
         }
      }
   }

   /// <summary>
   /// The break is required because DestroyButton removes the button from smallBuildButtons, and
   /// continuing the foreach over the changed list would throw.
   /// </summary>
   public void DepletedResources(BuildingRole buildingRole)
   {
      foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
      {
         if (buildingRole == smallBuildButton.buildingRole)
         {
            smallBuildButton.DestroyButton();
            break;
         }
      }
   }

   /// <summary>
   /// Converts the matching button to screen space, then shifts x by half the screen width and y by
   /// the full screen height. For example, with a 1024x768 screen, (600, 700) becomes (88, -68).
   /// Vector3.zero also means disabled or not found.
   /// </summary>
   public Vector3 GetBuildingKindPosition(BuildingKind buildingKind)
   {
      if (!enabledPanel)
      {
         return Vector3.zero;
      }

      foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
      {
         if (buildingKind == smallBuildButton.buildingKind)
         {
            Vector3 toWorldPoint = The.gameLogic.gui.WorldToScreenPoint(smallBuildButton.transform.position);
            toWorldPoint.x -= GuiBase.ScreenWidthDiv2;
            toWorldPoint.y -= GuiBase.screenHeight;
            return toWorldPoint;
         }
      }

      return Vector3.zero;
   }

   /// <summary>
   /// Scale is reset first, so biggerPanel is set false to match it. The following status call then
   /// re-enlarges the panel only if building mode is still active.
   /// </summary>
   public void OnDestroyBuilding(BuildingKind buildingKind, Vector3 fromPosition)
   {
      SetPanelPositionAndSize();
      ChangeButtonPositions();
      
      foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
      {
         if (buildingKind == smallBuildButton.buildingKind)
         {
            biggerPanel = false;
            NotifyBuildingStatusChange(The.ui.uiStatus);
            smallBuildButton.AnimateFrom(fromPosition);
         }
         else
         {
            smallBuildButton.StartBounce();
         }
      }
   }

   public void NotifyBuildingResLeft(UIStatus uiStatus)
   {
      foreach (SmallBuildButton smallBuildButton in smallBuildButtons)
      {
         smallBuildButton.NotifyBuildingStatusChange(uiStatus);
      }
   }

   /// <summary>
   /// Tweens the panel to 1.5 times its base scale over 0.3 s in building mode and back outside it;
   /// biggerPanel keeps repeated calls from restarting the tween.
   /// </summary>
   public void NotifyBuildingStatusChange(UIStatus uiStatus)
   {
      Vector3 scale = GetOriginalSize();
      if (uiStatus == UIStatus.BuildingMode)
      {
         if (!biggerPanel)
         {
            TweenScale tempTween = TweenScale.Begin(gameObject, 0.3f, scale*1.5f);
            tempTween.method = UITweener.Method.EaseIn;
            biggerPanel = true;
         }
      }
      else
      {
         if (biggerPanel)
         {
            TweenScale tempTween = TweenScale.Begin(gameObject, 0.3f, scale);
            tempTween.method = UITweener.Method.EaseIn;
            biggerPanel = false;
         }
      }
      ShoiwHideDestroyButton();
      NotifyBuildingResLeft(uiStatus);
   }

   /// <summary>
   /// The destroy button appears only on an enlarged, enabled panel whose slot holds a non-main
   /// building owned by the local player that is working, upgrading or under construction. The
   /// click handler is replaced, not added, so it always targets the current building.
   /// </summary>
   private void ShoiwHideDestroyButton()
   {
      Building building = buildingSpawn.building;
      if (enabledPanel && biggerPanel && building != null && building.buildingRole != BuildingRole.Main)
      {
         if (building.state == Building.State.Working || building.state == Building.State.Upgrading || building.state == Building.State.Construction)
         {
            if (building.attackable.player == The.Players.Local)
            {
               UIEventListener.Get(destroyButton.gameObject).onClick = delegate(GameObject a ) {GuiBase.DestroyConfirmPopup( building ); };
               NGUITools.SetActive(destroyButton.gameObject, true);
               return;
            }
         }
      }
      NGUITools.SetActive(destroyButton.gameObject, false);
   }

   /// <summary>
   /// Base scale is the camera's orthographic size over its viewport height, times the UI root
   /// scale, times 1.25. For example, 5 / 1 × 0.002 × 1.25 gives 0.0125 per axis. Without a main
   /// camera it falls back to unit scale.
   /// </summary>
   private Vector3 GetOriginalSize()
   {
      if (Camera.main == null)
      {
         Debug.LogWarning("Omg! Profukalasj kamera!");
         return Vector3.one;
      }
      float originalHeight = Camera.main.orthographicSize/Camera.main.rect.height;
      Vector3 localScale = GuiBase.UIRoot2D.transform.localScale;
      return localScale*originalHeight*1.25f;
   }

   public void AddBuilding(BuildingKind buildingKind)
   {
      DisableBuildButtons();
   }
}
