/*
 * Serves as the base class for unlock and upgrade buttons in an NGUI list. It holds the level,
 * cost and UI references that subclasses fill in, sends clicks to the virtual Activate, and calls
 * the virtual GetNewState whenever the button is re-enabled after being initialized. It can attach
 * a tutorial arrow to any object, optionally with a full-screen fading blocker behind it, and
 * remove both again. The static UpdateDependenciesGeneric refreshes each unit, spell and building
 * button whose requirements depend on a changed item, then queues popups that list the ones whose
 * requirements are now met.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DefaultUnlockButton : MonoBehaviour
{
    protected int maxLevel;
    protected int currentLevel;
    protected int currentHeroLevel;
    protected int nextLevel;
    protected int upgradeCost;
    internal int tierNr;
    /// <summary>
    /// Stays false until a subclass sets it, so OnEnable does not refresh a button that was never
    /// set up.
    /// </summary>
    internal bool initialized = false;
    public UILabel buttonName;
    public UISprite HeaderBg;
    public UILabel reqsDescr;
    public UISprite upgradeArrow;
    public UISprite icon;
    public UISprite ButtonBackground;
    public GameObject levelObject;
    public UILabel level;
    public Transform price;
    public Transform PriceBuy;
    public UILabel labelGold;
    public UILabel goldBuyLabel;
    public UISprite frame;
    public UISprite frameBg;
    public string popupDescr;
    public Action goldNotify;
    public ArtifactPopup ingamePopupPrefab;
    protected UnlockButtonState unlockButtonState;

    /// <summary>
    /// This is not a Unity message, so a subclass must call it itself. It expects a child path
    /// TextureGameObject/Texture; if either child is missing, FindChild returns null and the
    /// chained call throws.
    /// </summary>
    protected void ManualAwake()
    {
        icon = transform.FindChild("TextureGameObject").FindChild("Texture").GetComponent<UISprite>();
        UIEventListener.Get(gameObject).onClick = Activate;
    }

    void Start()
    {
        // Only the direct parent is checked for a UIScrollView. When one is found, dragging this
        // button scrolls that view.
        if (transform.parent != null)
        {
            UIScrollView dragScrollView = transform.parent.GetComponent<UIScrollView>();
            if (dragScrollView != null)
            {
                UIDragScrollView comp = gameObject.AddComponent<UIDragScrollView>();
                comp.scrollView = dragScrollView;
            }
        }
    }

    protected internal virtual void GetNewState()
    {
    }

    protected virtual void Activate(GameObject go)
    {

    }

    void OnEnable()
    {
        if (initialized)
            ReloadButton();
    }

    protected void ReloadButton()
    {
        GetNewState();
    }

    /// <summary>
    /// To show, the method reuses an arrow already under animateObject or instantiates a new one.
    /// To hide, it destroys the arrow and any BackFade beside it. A null animateObject does nothing
    /// either way.
    /// </summary>
    public void TutorialAnimateObject(bool show, Vector3 arrowAngle, GameObject animateObject, Vector2 offset, bool blocker = true)
    {
        if (show)
        {
            if (animateObject != null)
            {
                // The lookup relies on the instantiated arrow keeping its clone name, which is how
                // a repeated call finds it again.
                var existingArrow = animateObject.transform.FindChild("TutorialArrowAbilities(Clone)");   
                Transform arrow;
                if (existingArrow == null)
                {
                    GameObject arrowPrefab = Resources.Load("ui/TutorialArrowAbilities") as GameObject;
                    // The blocker is created only together with a new arrow, so showing again on
                    // an existing arrow adds no second fade.
                    if (blocker)
                    {
                        Transform backFade = (NGUITools.AddChild(animateObject.gameObject, Resources.Load("ui/BackFade") as GameObject)).transform;
                        // Scaling to 5000 lets the fade cover the screen, and z = 1 places it
                        // behind the arrow. Depth -10 draws it below siblings, and its enabled
                        // collider takes the clicks.
                        backFade.localScale = new Vector2(5000, 5000);
                        backFade.localPosition = new Vector3(0, 0, 1);
                        backFade.GetComponent<Collider>().enabled = true;
                        backFade.GetComponent<UISprite>().depth = -10;

                        // Fades alpha from 0 to 0.5 over one second.
                        var tween = TweenAlpha.Begin(backFade.gameObject, 1f, 0.5f);
                        tween.from = 0;
                    }

                    arrow = (NGUITools.AddChild(animateObject.gameObject, arrowPrefab)).transform;
                    // The angle is set only on creation; reusing an arrow updates its position but
                    // keeps its old rotation.
                    arrow.transform.localEulerAngles = arrowAngle;
                }
                else
                    arrow = existingArrow;

                arrow.transform.localPosition = offset;
                // The Vector2 offset gives z = 0, and the -50 then moves the arrow toward the
                // camera, in front of the blocker.
                arrow.transform.localPosition += new Vector3(0, 0, -50);
            }

        }
        else
        {
            if (animateObject != null)
            {
                Transform tutorialAnimationObj = animateObject.transform.FindChild("TutorialArrowAbilities(Clone)");
                if (tutorialAnimationObj != null)
                {
                    Destroy(tutorialAnimationObj.gameObject);
                    // BackFade is searched for only when an arrow was found, so a blocker without
                    // an arrow is left in place.
                    Transform backFade = animateObject.transform.FindChild("BackFade(Clone)");
                    if (backFade != null)
                        Destroy(backFade.gameObject);
                }
            }
        }
    }

    public static void UpdateDependenciesGeneric(SomeKind kind, int currentLevel)
    {
        #region Update buttons
        Dictionary<BuildingKind, int> buildingList = new Dictionary<BuildingKind, int>();
        Dictionary<SpellKind, int> spellList = new Dictionary<SpellKind, int>();
        Dictionary<MonsterKind, int> unitList = new Dictionary<MonsterKind, int>();

        // Only one direct refresh runs: the building kind is checked first, then spell, then
        // monster.
        if (kind.buildingKind != BuildingKind.None)
        {
            BuildingUnlockButton.UpdateButtonsAndPopups(kind.buildingKind);
        }
        else if (kind.spellKind != SpellKind.None)
        {
            SpellUnlockButton.UpdateButtonsAndPopups(kind.spellKind);
        }
        else if (kind.monsterKind != MonsterKind.None)
        {
            UnitUnlockButton.UpdateButtonsAndPopups(kind.monsterKind);
        }

        foreach (KeyValuePair<int, List<MonsterKind>> pair in TiersSetup.Monsters[Session.sessionPlayer.Race]) 
        {
            foreach (MonsterKind monster in pair.Value)
            {
                MonsterConfig monsterConfig = MonstersSetup.GetMonsterConfig(monster, true);
                var reqs = monsterConfig.Reqs;
                // A unit's button is refreshed whenever the changed item is in its requirements.
                // The unit is listed for the popup only if the session player now meets them.
                if (reqs.IsAffectedByGeneric(kind, currentLevel)) 
                {
                    if (reqs.Fits(Session.sessionPlayer))
                    {
                        // Dictionary.Add throws on a duplicate key, so each kind must appear only
                        // once across the race's tiers.
                        unitList.Add(monster, 0);
                    }
                    UnitUnlockButton.UpdateButtonsAndPopups(monster);
                }
            }
        }
        foreach (KeyValuePair<int, List<SpellKind>> pair in TiersSetup.Spells[Session.sessionPlayer.Race]) 
        {
            foreach (SpellKind spell in pair.Value)
            {
                SpellConfig spellConfig = SpellsSetup.GetSpellConfig(spell);
                var reqs = spellConfig.Reqs;
                if (reqs.IsAffectedByGeneric(kind, currentLevel))
                {
                    if (reqs.Fits(Session.sessionPlayer))
                    {
                        spellList.Add(spell, 0);
                    }
                    SpellUnlockButton.UpdateButtonsAndPopups(spell);
                }
            }
        }
        foreach (BuildingRole role in Enum.GetValues(typeof(BuildingRole))) 
        {
            // None and Main are skipped; each other role maps to one building kind for the
            // player's race.
            if (role != BuildingRole.None && role != BuildingRole.Main) 
            {
                BuildingKind building = BuildingsSetup.GetBuildingKind(Session.sessionPlayer.Race, role);
                BuildingConfig buildingConfig = BuildingsSetup.GetBuildingConfig(building);
                var reqs = buildingConfig.Reqs;
                // Buildings already in autoUpgradedBuildingList are skipped here, because the last
                // queued popup announces them.
                if (reqs.IsAffectedByGeneric(kind, currentLevel) && !(Session.sessionPlayer.autoUpgradedBuildingList.ContainsKey(building))) 
                {
                    Debug.Log("Affected by:" + kind);
                    Debug.Log("Affected:" + building + " " + currentLevel);
                    if (reqs.Fits(Session.sessionPlayer))
                    {
                        buildingList.Add(building, 0);
                    }
                    BuildingUnlockButton.UpdateButtonsAndPopups(building);
                }
            }
        }
        #endregion Update buttons

        #region Update popups
        // These popups are queued to run later. Each lambda captures its local dictionary, which
        // this method has finished filling before any popup runs.
        GuiBase.AddPopupQueue(() => GuiBase.ShowNewItemsPopup(PopupEventType.NewBuildingsUnlocked, buildingList, null, null));
        GuiBase.AddPopupQueue(() => GuiBase.ShowNewItemsPopup(PopupEventType.NewSpellsAvailableForUnlock, null, spellList, null));
        GuiBase.AddPopupQueue(() => GuiBase.ShowNewItemsPopup(PopupEventType.NewUnitsAvailableForUnlock, null, null, unitList));
        GuiBase.AddPopupQueue(
            () =>
                {
                    // autoUpgradedBuildingList is read when the popup runs, not when it is queued.
                    // It is then replaced with an empty dictionary, so each auto-upgrade is
                    // announced once.
                    GuiBase.ShowNewItemsPopup(PopupEventType.NewBuildingsUnlocked, Session.sessionPlayer.autoUpgradedBuildingList, null, null);
                    if (Session.sessionPlayer.autoUpgradedBuildingList.Count > 0 && The.gameLogic != null)
                        The.gameLogic.gui.UpdateSmallBuildPanels();
                    Session.sessionPlayer.autoUpgradedBuildingList = new Dictionary<BuildingKind, int>();
                });
        #endregion Update popups
    }
}
