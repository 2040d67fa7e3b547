/*
 * Drives one build button shown on a building slot's panel: it prices a building role against the
 * local player's resources, shows that price and a fill bar, and either builds straight away or
 * toggles a queued state when resources fall short. The owning SmallBuildPanel creates the button,
 * calls SetPanel before SetBuildingSpawn, then pushes refreshes through NotifyResourcesGathered
 * and NotifyBuildingStatusChange. A queued button builds by itself on the first refresh where
 * resources fit. The button calls back into the panel to clear the other buttons' queues and to
 * remove itself from the panel's list.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmallBuildButton : MonoBehaviour
{
   public UISprite Life;
   public UISprite Texture;
   public GameObject Enqued;
   public GameObject EnquedIndicator;
   public XmlLabel Price;
   public XmlLabel Resleft;
   public XmlSprite ResleftIcon;
   public XmlSprite LifeXml;
   public XmlSprite TextureXml;
   private XmlPanel xmlPanel;

   /// <summary>
   /// Set by SetBuildingSpawn; together with buildingRole it decides what Activate builds and which
   /// resource-left counter is shown.
   /// </summary>
   internal BuildingSpawn buildingSpawn;
   internal BuildingKind buildingKind;
   internal BuildingRole buildingRole;
   internal int buttonIndex;
   private SmallBuildPanel parentPanel;
   /// <summary>
   /// Backing field of enqued; read it through the property so the overlay and fill colour stay in
   /// step.
   /// </summary>
   private bool enqued_;
   /// <summary>
   /// Recomputed on each UpdateButton call; it is false while the slot already holds a building, so
   /// Activate then takes the queue branch instead of building.
   /// </summary>
   private bool resourcesFits = true;
   private bool enabledButton = true;
   private int maxLevel;
   private BuildingConfig buildingConfig;
   private bool allowEnque = true;

   /// <summary>
   /// Setting true shows both queue markers and dims the fill sprite to 65% alpha; setting false
   /// hides them and restores full alpha. When allowEnque is false the stored flag is forced back
   /// to false and the visuals are left as they were.
   /// </summary>
   internal bool enqued
   {
      get { return enqued_; }

      set
      {
         enqued_ = value;
         if (!allowEnque)
         {
            enqued_ = false;
            return;
         }
         
         if (enqued_)
         {
            NGUITools.SetActive(Enqued, true);
            NGUITools.SetActive(EnquedIndicator, true);
            SetLifeColor(new Color(1f, 1f, 1f, 0.65f));
         }

         if (!enqued_)
         {
            NGUITools.SetActive(Enqued, false);
            NGUITools.SetActive(EnquedIndicator, false);
            SetLifeColor(new Color(1f, 1f, 1f, 1f));
         }
      }
   }

   /// <summary>
   /// Hides the queue markers at spawn so a fresh button never looks queued. Only EnquedIndicator
   /// is null-checked here.
   /// </summary>
   void Awake()
   {
      xmlPanel = this.GetComponent<XmlPanel>();
      NGUITools.SetActive( Enqued, false );
      if( EnquedIndicator != null)
      NGUITools.SetActive( EnquedIndicator, false );
   }

   public void Activate(GameObject go)
   {
      Activate(go, false);
   }

   /// <summary>
   /// When resources fit, this leaves building mode and builds on the spawn, unless the spawn is
   /// already occupied, in which case it only logs the conflict. Otherwise a click flips the queued
   /// state and asks the panel to clear every other button's queue, so at most one button per panel
   /// stays queued.
   /// </summary>
   public void Activate(GameObject go, bool automatic)
   {
      if (resourcesFits)
      {
         The.ui.uiStatus = UIStatus.Normal;

         if (buildingSpawn.building != null)
         {
            Debug.LogError("Problem on :" + buildingSpawn.name );
            Debug.LogError("Enque error! Trying to build:" + buildingKind);
            Debug.LogError("Building found!" + buildingSpawn.building.buildingKind);
            Debug.LogError("Button enque state" + enqued);
         }
         else
         {
            buildingSpawn.Build(buildingRole, The.Players.Local);
         }
      }
      else
      {
         enqued = !enqued;
         parentPanel.DisableEnques(this);
      }
   }

   /// <summary>
   /// Needs SetPanel first, because a role the mission caps at level 0, or one the spawn never
   /// allows, makes the button destroy itself through the panel.
   /// </summary>
   public void SetBuildingSpawn(BuildingSpawn buildingSpawn, BuildingRole buildingRole)
   {
      this.buildingSpawn = buildingSpawn;
      this.buildingRole = buildingRole;
      buildingKind = The.Players.Local.GetBuildingKind(buildingRole);
      maxLevel = GameLogic.GetBuildingMaxLevelForMission(buildingKind, The.Players.Local);
      bool allowedBuild = buildingSpawn.IsAllowedToBuidSometimes(buildingRole, The.Players.Local);

      if (maxLevel == 0 || !allowedBuild)
      {
          DestroyButton();
          return;
      }

      buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
      UpdateButton();
   }

   /// <summary>
   /// Only a wood generator shows the spawn's wood, and only a crystal generator shows its crystal.
   /// The remaining amount is truncated to int, and other roles leave the label unchanged.
   /// </summary>
   void UpgradeResleft()
   {
      if (enabledButton)
      {
         foreach (KeyValuePair<ResourceType, int> keyValuePair in buildingSpawn.resourceLimit.Resources)
         {
            if ((keyValuePair.Key == ResourceType.Wood && buildingRole == BuildingRole.WoodGenerator ||
                 keyValuePair.Key == ResourceType.Crystal && buildingRole == BuildingRole.CrystalGenerator))
            {
               ResleftIcon.spriteName = SdUtils.GetSpriteName(keyValuePair.Key, "16");
               Resleft.text = ((int)buildingSpawn.ResourceLeft(keyValuePair.Key)).ToString();
               break;
            }
         }
      }
   }

   /// <summary>
   /// Called at setup and on every resource notification; besides redrawing, it triggers a queued
   /// build as soon as the cost fits.
   /// </summary>
   void UpdateButton()
   {
      if (Texture != null)
      {
         Texture.spriteName = SdUtils.GetSpriteName(buildingKind, "icon16");
      }
      else if (TextureXml != null)
      {
         TextureXml.spriteName = SdUtils.GetSpriteName(buildingKind, "icon16");
      }
      string priceText = string.Empty;

      if (The.ui.uiStatus == UIStatus.BuildingMode)
      {
         UpgradeResleft();
      }

      // An occupied spawn overrides the affordability check, so the price turns red and clicks
      // queue instead of building.
      resourcesFits = The.Players.Local.Fits(buildingConfig.ConstructionCost, (Attackable)null);
      if (buildingSpawn.building != null)
      {
         resourcesFits = false;
      }

      int missingResourcesCount = 0;
      float missingResSum = 0f;
      if (buildingConfig.ConstructionCost != null)
      {
         if (buildingConfig.ConstructionCost[ResourceType.Wood] > 0)
         {
            if (!The.Players.Local.Fits(buildingConfig.ConstructionCost, ResourceType.Wood))
            {
               missingResourcesCount++;
               // Adds the fraction of this cost the player already holds, for example 50 wood
               // against a cost of 100 adds 0.5.
               missingResSum += (float) The.Players.Local.Resources[ResourceType.Wood]/
                                buildingConfig.ConstructionCost[ResourceType.Wood];
            }
            // Wood goes on the first line and crystal on the second; the later Trim drops the
            // trailing newline when there is no crystal cost.
            priceText = priceText + (buildingConfig.ConstructionCost[ResourceType.Wood] + "\n");
         }

         if (buildingConfig.ConstructionCost[ResourceType.Crystal] > 0)
         {
            if (!The.Players.Local.Fits(buildingConfig.ConstructionCost, ResourceType.Crystal))
            {
               missingResourcesCount++;
               missingResSum += (float)The.Players.Local.Resources[ResourceType.Crystal] /
                                buildingConfig.ConstructionCost[ResourceType.Crystal];
            }
            priceText += buildingConfig.ConstructionCost[ResourceType.Crystal];
         }

         if (missingResourcesCount > 0)
         {
             // The fill shows the average shortfall across the missing resources. For example, 50
             // of 100 wood plus 150 of 200 crystal gives (0.5 + 0.75) / 2 = 0.625, so the fill is
             // 0.375. When every cost is covered, the fill is 0.
             SetLifeAmount( 1f - missingResSum / missingResourcesCount );
         }
         else
         {
             SetLifeAmount(0f);
         }
      }

      if (resourcesFits && enqued)
      {
         // Building clears the queue. The flag is reset after Activate because Activate itself
         // does not clear it on the build branch.
         Activate(this.gameObject, true);
         enqued = false;
      }

      Price.text = priceText.Trim();
      if (resourcesFits)
      {
         Price.color = Color.green;
      }
      else
      {
         Price.color = Color.red;
      }
   }
   /// <summary>
   /// Writes to whichever fill sprite variant the prefab has assigned, preferring Life.
   /// </summary>
   void SetLifeAmount( float p0 )
   {
       if (Life != null)
       {
           Life.fillAmount = p0;
       }
       else if (LifeXml != null)
       {
           LifeXml.fillAmount = p0;
       }
    }
    void SetLifeColor(Color p0)
    {
        if (Life != null)
        {
            Life.color = p0;
        }
        else if (LifeXml != null)
        {
            LifeXml.color = p0;
        }
    }

   public void SetBuildingEnque(bool allowBuildingEnque)
   {
   }

   internal void SetPanel(SmallBuildPanel panel)
   {
      parentPanel = panel;
   }

   public void SetPositionIndex(int i)
   {
      buttonIndex = i;
   }

   /// <summary>
   /// Guarded by enabledButton so repeated panel calls do not reactivate the object each frame.
   /// </summary>
   public void EnableButton()
   {
      if (!enabledButton)
      {
         NGUITools.SetActive(gameObject, true);
         enabledButton = true;
      }
   }

   /// <summary>
   /// Removes itself from the panel's list before the panel re-lays out the buttons, so the gap
   /// closes. Callers that loop over that list must stop after this call.
   /// </summary>
   public void DestroyButton()
   {
      parentPanel.smallBuildButtons.Remove(this);
      Destroy(gameObject);
      parentPanel.ChangeButtonPositions();
   }

   public void DisableButton()
   {
      if (enabledButton)
      {
         NGUITools.SetActive(gameObject, false);
         enabledButton = false;
      }
   }

   public void NotifyResourcesGathered()
   {
      UpdateButton();
   }

   /// <summary>
   /// Captures the resting local position first, then jumps to the given world position and eases
   /// back to rest over 0.5 s.
   /// </summary>
   public void AnimateFrom(Vector3 fromposition)
   {
      Vector3 toPosition = transform.localPosition;
      transform.position = fromposition;
      float endDelay = 0.5f;
      TweenPosition tween = TweenPosition.Begin(gameObject, 1f * endDelay, toPosition);
      tween.method = UITweener.Method.EaseOut;
   }

   /// <summary>
   /// Starts 100 units below rest and bounces up, with the duration staggered by slot, for example
   /// index 2 takes 0.5 + 0.4 = 0.9 s, while fading alpha from 0 to 1. With touch movement on, it
   /// only forces the panel fully opaque.
   /// </summary>
   public void StartBounce()
   {
      if (!GlobalSetup.MoveWithTouch)
      {
         Vector3 toPosition = transform.localPosition;
         transform.localPosition = toPosition + new Vector3(0f, -100f, 0f);
         TweenPosition tween = TweenPosition.Begin(gameObject, 0.5f + 0.2f*buttonIndex, toPosition);
         tween.method = UITweener.Method.BounceIn;

         TweenAlpha tween3 = TweenAlpha.Begin(gameObject, 0.5f, 1f);
         tween3.from = 0f;
      }
      else
      {
         xmlPanel.alpha = 1f;
      }
   }

   /// <summary>
   /// The resource-left counter is shown only in building mode and only for generator and main
   /// roles; other roles always hide it. Disabled buttons ignore the call.
   /// </summary>
   internal void NotifyBuildingStatusChange(UIStatus uiStatus)
   {
      if (enabledButton)
      {
         if (buildingRole == BuildingRole.CrystalGenerator || buildingRole == BuildingRole.WoodGenerator ||
             buildingRole == BuildingRole.Main)
         {
            if (uiStatus == UIStatus.BuildingMode)
            {
               UpgradeResleft();
               NGUITools.SetActive(Resleft.gameObject, true);
               NGUITools.SetActive(ResleftIcon.gameObject, true);
            }
            else
            {
               NGUITools.SetActive(Resleft.gameObject, false);
               NGUITools.SetActive(ResleftIcon.gameObject, false);
            }
         }
         else
         {
            NGUITools.SetActive(Resleft.gameObject, false);
            NGUITools.SetActive(ResleftIcon.gameObject, false);
         }
      }
   }
}
