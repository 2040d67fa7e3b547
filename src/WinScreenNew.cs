/*
 * Runs the campaign victory screen. Callers pass in the results through the Set methods and then
 * call StartAnimation. StartAnimation chains tweens through finish callbacks: first the logo, then
 * the front panel, then the bottom panel and the earned stars. The building, unit and spell
 * setters split each result into new and upgraded entries. ShowPopups later shows these as a queue
 * of popups, each waiting on the shared next flag until its popup reports back. After the last
 * popup the stored close action runs; a reward or share button starts that queue.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WinScreenNew : MonoBehaviour
{
    /// <summary>
    /// Cleared when a popup opens and set by that popup's callback; ShowPopups polls it each frame
    /// to know when to move on.
    /// </summary>
    private bool next;
    private System.Action closeAction;
    public UIPanel Logo;
    public UIPanel FrontPanel;
    public Transform goldRewardObject;
    public Transform starsRewardObject;
    public Transform starsObject;
    /// <summary>
    /// Layout positions captured in RefreshData before StartAnimation moves the panels, then used
    /// as the tween targets that bring them back.
    /// </summary>
    private Vector3 logoPos;
    private Vector3 frontPanelPos;
    private Vector3 backPanelPos;
    /// <summary>
    /// Indexed by star slot; index 0 is a placeholder so slots 1 to 4 map to star1 to star4.
    /// Rebuilt by RefreshData.
    /// </summary>
    private List<Vector3> starPos = new List<Vector3>();
    private List<Transform> stars = new List<Transform>();
    public Transform star1;
    public Transform star2;
    public Transform star3;
    public Transform star4;
    public UILabel goldReward;
    public UILabel starsReward;
    public UISprite starsRewardStar2;
    public GameObject rewardButton;
    public GameObject rewardButtonSmall;
    public GameObject statsButton;
    public GameObject shareButtonBig;
    public Transform BottomPanel;
    private GameInfo gameInfo;
    /// <summary>
    /// Stars earned this game; starsCountOld is how many were held before, so new stars fill the
    /// slots after the old ones.
    /// </summary>
    private int starsCount;
    public int goldCount;
    private int starsCountOld;
    private DifficultyLevel difficultyLevel;
    private Dictionary<BuildingKind, int> newBuildings = new Dictionary<BuildingKind, int>();
    private Dictionary<BuildingKind, int> upgradedBuildings = new Dictionary<BuildingKind, int>();
    private Dictionary<SpellKind, int> upgradedSpells = new Dictionary<SpellKind, int>();
    private Dictionary<MonsterKind, int> upgradedUnits = new Dictionary<MonsterKind, int>();
    private Dictionary<SpellKind, int> newSpells = new Dictionary<SpellKind, int>();
    private Dictionary<MonsterKind, int> newUnits = new Dictionary<MonsterKind, int>();
    private List<Artifact> collectedArtifacts = new List<Artifact>();
    private List<Artifact> brokenArtifacts = new List<Artifact>();
    /// <summary>
    /// Number of stars animated so far in the current run; reset by SetStars and raised by
    /// AnimateStar.
    /// </summary>
    private int animatedStart;
    /// <summary>
    /// Multiplier on the intro tween durations; 1 keeps the base timings.
    /// </summary>
    private float animSpeed = 1f;
    private const float StarAnimTime = 0.4f;
    private const float PosTween = 20f;
    private const float SizeTween = 50f;
    public UILabel ExpCurrentLevel;
    public UILabel ExpNextLevel;
    public UILabel ExpCurrentExp;
    public UILabel ExpNextExp;
    public UISlider ExpSlider;

    /// <summary>
    /// Shows the running star total. For any nonzero count it pulses the reward star icon, scaling
    /// it from 1 to 2 while fading it out over 0.4 seconds. A count of 0 only resets the label.
    /// </summary>
    private void AddStar(int currentStars)
    {
        this.starsReward.text = currentStars.ToString();
        if (currentStars > 0)
        {
            TweenScale component = UITweener.Begin<TweenScale>(this.starsRewardStar2.gameObject, 0.4f);
            TweenAlpha alpha = UITweener.Begin<TweenAlpha>(this.starsRewardStar2.gameObject, 0.4f);
            component.from = Vector3.one;
            component.to = new Vector3(2f, 2f, 1f);
            alpha.from = 1f;
            alpha.to = 0f;
        }
    }

    /// <summary>
    /// Flies one star into its slot. It starts invisible, 50 times its size, at 20 times its slot
    /// offset, and tweens to full opacity, normal size and the slot position. When it lands, the
    /// label shows the count so far and the next slot animates until starsCount stars are done.
    /// Example: with 1 old and 2 new stars, slots 2 and 3 animate and the label ends at 2.
    /// </summary>
    private void AnimateStar(int starSlotNr)
    {
        Transform star = this.stars[starSlotNr];
        this.animatedStart++;
        TweenScale component = UITweener.Begin<TweenScale>(star.gameObject, 0.4f);
        TweenAlpha alpha = UITweener.Begin<TweenAlpha>(star.gameObject, 0.4f);
        TweenPosition position = UITweener.Begin<TweenPosition>(star.gameObject, 0.4f);
        component.to = Vector3.one;
        component.from = Vector3.one * 50f;
        alpha.from = 0f;
        alpha.to = 1f;
        position.from = new Vector3(this.starPos[starSlotNr].x * 20f, this.starPos[starSlotNr].y * 20f, 0f);
        position.to = this.starPos[starSlotNr];
        // One-shot callback, so the chain advances exactly once per star.
        EventDelegate.Set(position.onFinished, delegate {
            this.AddStar(this.animatedStart);
            if (this.animatedStart < this.starsCount)
            {
                this.AnimateStar(starSlotNr + 1);
            }
        }, true);
    }

    private void Awake()
    {
    }

    /// <summary>
    /// Replaces the session player with one built by GuiTestUtils.CreatePlayer and feeds its
    /// results in. The call order is the one any caller needs: setters first, StartAnimation last.
    /// </summary>
    public void RandomDataAndAnimation()
    {
        SessionPlayer sessionPlayer = Session.GetPlayer();
        sessionPlayer = GuiTestUtils.CreatePlayer();
        Session.sessionPlayer = sessionPlayer;
        GameInfo gameInfo = sessionPlayer.gameInfo;
        WinScreenNew screen = this;
        base.transform.localPosition = new Vector3(0f, 0f, -40f);
        screen.SetDifficulty(sessionPlayer.DifficultyLevel);
        screen.SetStars(gameInfo.RewardStars, gameInfo.RewardStarsOld);
        screen.SetBuildings(gameInfo.NewBuildings);
        screen.SetUnits(gameInfo.NewMonsters);
        screen.SetSpells(gameInfo.NewSpells);
        screen.SetArtifacts(gameInfo.CollectedArtifacts);
        screen.SetBrokenArtifacts(gameInfo.BrokenArtifacts);
        screen.SetGold(gameInfo.TotalGold);
        screen.SetAction(null);
        screen.StartAnimation();
    }

    /// <summary>
    /// Shows the stats button only when the current player has game info.
    /// </summary>
    private void GenerateStats()
    {
        this.gameInfo = Session.GetPlayer().gameInfo;
        if (this.gameInfo != null)
        {
            NGUITools.SetActive(this.statsButton, true);
        }
        else
        {
            NGUITools.SetActive(this.statsButton, false);
        }
    }

    /// <summary>
    /// Stores the action run after the last popup and makes both reward buttons start the
    /// ShowPopups coroutine. The coroutine is started by its name as a string, so renaming
    /// ShowPopups breaks these handlers.
    /// </summary>
    internal void SetAction(Action action)
    {
        this.closeAction = action;
        UIEventListener.Get(this.rewardButton.gameObject).onClick = delegate (GameObject a) {
            base.StartCoroutine("ShowPopups");
        };
        UIEventListener.Get(this.rewardButtonSmall.gameObject).onClick = delegate (GameObject a) {
            base.StartCoroutine("ShowPopups");
        };
    }

    internal void SetGold(int totalGold)
    {
        this.goldCount = totalGold;
    }

    /// <summary>
    /// Resets the animated star counter, so this must be called before StartAnimation each time the
    /// screen is shown.
    /// </summary>
    public void SetStars(int newStarCount, int oldStarsCount)
    {
        Debug.Log("Bilo: " + oldStarsCount + " zarabotal:+" + newStarCount);
        this.animatedStart = 0;
        this.starsCount = newStarCount;
        this.starsCountOld = oldStarsCount;
    }

    /// <summary>
    /// Shares the total star count, old plus new, with the set difficulty. automatic is true on the
    /// auto-share path and false when the share button is pressed.
    /// </summary>
    private void ShareAction(bool automatic)
    {
        Session.IntegrationService.ShareWin(this.starsCountOld + this.starsCount, this.difficultyLevel, automatic);
    }

    public void SetDifficulty(DifficultyLevel dlevel)
    {
        this.difficultyLevel = dlevel;
    }

    /// <summary>
    /// Each Start...Animation method clears next and opens one popup type with its matching
    /// collection, passing null for the others. The popup's callback sets next, so ShowPopups can
    /// continue.
    /// </summary>
    public void StartBuildingsAnimation()
    {
        this.next = false;
        GuiBase.ShowNewItemsPopup(PopupEventType.NewBuildingsUnlocked, this.newBuildings, null, null, null, delegate {
            this.next = true;
        });
    }

    public void StartUpgradeBuildingsAnimation()
    {
        this.next = false;
        GuiBase.ShowNewItemsPopup(PopupEventType.UpgradedBuildings, this.upgradedBuildings, null, null, null, delegate {
            this.next = true;
        });
    }

    public void StartNewArtifactsAnimation()
    {
        this.next = false;
        GuiBase.ShowNewItemsPopup(PopupEventType.NewArtifactsFound, null, null, null, this.collectedArtifacts, delegate {
            this.next = true;
        });
    }

    public void StartNewUnitsAnimation()
    {
        this.next = false;
        GuiBase.ShowNewItemsPopup(PopupEventType.NewUnitsUnlocked, null, null, this.newUnits, null, delegate {
            this.next = true;
        });
    }

    public void StartNewSpellsAnimation()
    {
        this.next = false;
        GuiBase.ShowNewItemsPopup(PopupEventType.NewSpellsUnlocked, null, this.newSpells, null, null, delegate {
            this.next = true;
        });
    }

    public void StartUpgradedUnitsAnimation()
    {
        this.next = false;
        GuiBase.ShowNewItemsPopup(PopupEventType.UpgradedUnits, null, null, this.upgradedUnits, null, delegate {
            this.next = true;
        });
    }

    public void StartUpgradedSpellsAnimation()
    {
        this.next = false;
        GuiBase.ShowNewItemsPopup(PopupEventType.UpgradedSpells, null, this.upgradedSpells, null, null, delegate {
            this.next = true;
        });
    }

    public void StartBrokenArtifactsAnimation()
    {
        this.next = false;
        GuiBase.ShowNewItemsPopup(PopupEventType.BrokenArtifacts, null, null, null, this.brokenArtifacts, delegate {
            this.next = true;
        });
    }

    /// <summary>
    /// Splits results by value: above 1 counts as upgraded, otherwise as new. Example: a value of 3
    /// lands in upgradedBuildings, 1 in newBuildings. Fresh dictionaries replace the old ones, so a
    /// second call does not mix in earlier results.
    /// </summary>
    public void SetBuildings(Dictionary<BuildingKind, int> newBuildingsList)
    {
        this.upgradedBuildings = new Dictionary<BuildingKind, int>();
        this.newBuildings = new Dictionary<BuildingKind, int>();
        foreach (KeyValuePair<BuildingKind, int> pair in newBuildingsList)
        {
            if (pair.Value > 1)
            {
                this.upgradedBuildings.Add(pair.Key, pair.Value);
            }
            else
            {
                this.newBuildings.Add(pair.Key, pair.Value);
            }
        }
    }

    /// <summary>
    /// Keeps the caller's list reference, so later changes to that list show up in the popup.
    /// </summary>
    public void SetArtifacts(List<Artifact> newCollectedArtifacts)
    {
        this.collectedArtifacts = newCollectedArtifacts;
    }

    public void SetBrokenArtifacts(List<Artifact> newBrokenArtifacts)
    {
        this.brokenArtifacts = newBrokenArtifacts;
    }

    /// <summary>
    /// Same split as SetBuildings: values above 1 are upgrades, the rest are new units.
    /// </summary>
    public void SetUnits(Dictionary<MonsterKind, int> newMonsters)
    {
        this.upgradedUnits = new Dictionary<MonsterKind, int>();
        this.newUnits = new Dictionary<MonsterKind, int>();
        foreach (KeyValuePair<MonsterKind, int> pair in newMonsters)
        {
            if (pair.Value > 1)
            {
                this.upgradedUnits.Add(pair.Key, pair.Value);
            }
            else
            {
                this.newUnits.Add(pair.Key, pair.Value);
            }
        }
    }

    /// <summary>
    /// Same split as SetBuildings: values above 1 are upgrades, the rest are new spells.
    /// </summary>
    public void SetSpells(Dictionary<SpellKind, int> spells)
    {
        this.upgradedSpells = new Dictionary<SpellKind, int>();
        this.newSpells = new Dictionary<SpellKind, int>();
        foreach (KeyValuePair<SpellKind, int> pair in spells)
        {
            if (pair.Value > 1)
            {
                this.upgradedSpells.Add(pair.Key, pair.Value);
            }
            else
            {
                this.newSpells.Add(pair.Key, pair.Value);
            }
        }
    }

    /// <summary>
    /// RefreshData must run first. It records the panels' layout positions, which the lines below
    /// then overwrite to set up the intro.
    /// </summary>
    internal void StartAnimation()
    {
        this.RefreshData();
        // Timings scale with animSpeed: 0.5 s for the logo, then 0.3 s moves after a 0.3 s delay.
        float duration = 0.5f * this.animSpeed;
        float secondDuration = 0.3f * this.animSpeed;
        float delay = 0.3f * this.animSpeed;
        this.Logo.transform.localPosition = new Vector3(0f, 0f, 0f);
        this.Logo.alpha = 0f;
        this.FrontPanel.alpha = 0f;
        // The bottom panel starts 70 units down and bounces back to backPanelPos in
        // StartStarsAnimation.
        this.BottomPanel.localPosition = new Vector3(0f, -70f, 0f);
        // The logo fades in while shrinking from 30 times its size. When that finishes, it slides
        // back to its recorded spot while the front panel fades in and drops into place from
        // above.
        TweenAlpha.Begin(this.Logo.gameObject, duration, 1f).from = 0f;
        TweenScale component = UITweener.Begin<TweenScale>(this.Logo.gameObject, duration);
        component.from = new Vector3(30f, 30f, 1f);
        component.to = Vector3.one;
        component.method = UITweener.Method.EaseIn;
        EventDelegate.Set(component.onFinished, delegate {
            TweenPosition position = UITweener.Begin<TweenPosition>(this.Logo.gameObject, secondDuration);
            position.delay = delay;
            position.to = this.logoPos;
            TweenAlpha alpha = UITweener.Begin<TweenAlpha>(this.FrontPanel.gameObject, secondDuration);
            alpha.from = 0f;
            alpha.to = 1f;
            alpha.delay = delay;
            TweenPosition position2 = UITweener.Begin<TweenPosition>(this.FrontPanel.gameObject, secondDuration);
            position2.delay = delay;
            position2.from = new Vector3(0f, ((float) Screen.height) / GuiBase.resizeKoef);
            position2.to = this.frontPanelPos;
            // Stars start only after the front panel has landed.
            EventDelegate.Set(position2.onFinished, delegate {
                this.StartStarsAnimation();
            }, true);
        }, true);
    }

    /// <summary>
    /// Final stage: bounces the bottom panel into place, sets up sharing and counts the gold label
    /// up over 1 second. It also fills the experience bar, dims the stars already held and starts
    /// the new-star chain.
    /// </summary>
    internal void StartStarsAnimation()
    {
        TweenPosition position = UITweener.Begin<TweenPosition>(this.BottomPanel.gameObject, 0.8f * this.animSpeed);
        position.method = UITweener.Method.BounceIn;
        position.from = this.BottomPanel.localPosition;
        position.to = this.backPanelPos;
        // With an integration service, auto-share may post at once. If sharing is allowed, the big
        // share button replaces the reward button and shares before starting the popups.
        if (Session.IntegrationServiceExists())
        {
            if (Session.IntegrationService.AutoShare())
            {
                this.ShareAction(true);
            }
            if (Session.IntegrationService.CanShare())
            {
                NGUITools.SetActive(this.rewardButton, false);
                NGUITools.SetActive(this.shareButtonBig, true);
                UIUtils.SetEnabled(this.shareButtonBig.transform, true);
                UIEventListener.Get(this.shareButtonBig.gameObject).onClick = delegate (GameObject a) {
                    this.ShareAction(false);
                    base.StartCoroutine("ShowPopups");
                };
            }
        }
        TweenLabelText.Begin(this.goldReward.gameObject, 1f, this.goldCount);
        this.UpdateExp();
        this.AddStar(0);
        // Stars held before are shown at half alpha, since RefreshData left all of them at 0.
        // Example: starsCountOld of 2 dims star1 and star2.
        if (this.starsCountOld >= 1)
        {
            this.star1.GetComponent<UISprite>().alpha = 0.5f;
        }
        if (this.starsCountOld >= 2)
        {
            this.star2.GetComponent<UISprite>().alpha = 0.5f;
        }
        if (this.starsCountOld >= 3)
        {
            this.star3.GetComponent<UISprite>().alpha = 0.5f;
        }
        if (this.starsCountOld >= 4)
        {
            this.star4.GetComponent<UISprite>().alpha = 0.5f;
        }
        // New stars begin in the slot right after the last old one.
        if (this.starsCount > 0)
        {
            this.AnimateStar(this.starsCountOld + 1);
        }
    }

    /// <summary>
    /// Bar progress is the share of the current level's span already earned. Example: previous
    /// level at 100, current 150 and next 200 give (150-100)/(200-100) = 0.5.
    /// </summary>
    private void UpdateExp()
    {
        SessionPlayer player = Session.GetPlayer();
        float currentExperience = player.CurrentExperience;
        float expForPrevLevel = player.GetExpForPrevLevel();
        float expForNextLevel = player.GetExpForNextLevel();
        float currentHeroLevel = player.CurrentHeroLevel;
        // Clamping the previous threshold to current experience keeps progress from going below 0.
        expForPrevLevel = Mathf.Min(expForPrevLevel, currentExperience);
        float progress = (currentExperience - expForPrevLevel) / (expForNextLevel - expForPrevLevel);
        // The slider tweens from 0 to progress while the current exp label counts up, both over 1
        // second.
        TweenSliderValue.Begin(this.ExpSlider.gameObject, 1f, progress, null, null).from = 0f;
        TweenLabelText.Begin(this.ExpCurrentExp.gameObject, 1f, (int) currentExperience);
        this.ExpNextExp.text = "/ " + expForNextLevel;
        this.ExpCurrentLevel.text = currentHeroLevel.ToString();
        this.ExpNextLevel.text = (currentHeroLevel + 1f).ToString();
    }

    /// <summary>
    /// Resets the labels and hides every star, then rebuilds the slot lists and records the layout
    /// positions.
    /// </summary>
    private void RefreshData()
    {
        this.goldReward.text = "0";
        this.starsReward.text = "0";
        this.Logo.alpha = 0f;
        this.starsRewardStar2.GetComponent<UISprite>().alpha = 0f;
        this.star1.GetComponent<UISprite>().alpha = 0f;
        this.star2.GetComponent<UISprite>().alpha = 0f;
        this.star3.GetComponent<UISprite>().alpha = 0f;
        this.star4.GetComponent<UISprite>().alpha = 0f;
        List<Vector3> list = new List<Vector3>();
        list.Add(Vector3.zero);
        list.Add(this.star1.localPosition);
        list.Add(this.star2.localPosition);
        list.Add(this.star3.localPosition);
        list.Add(this.star4.localPosition);
        this.starPos = list;
        List<Transform> list2 = new List<Transform>();
        list2.Add(null);
        list2.Add(this.star1);
        list2.Add(this.star2);
        list2.Add(this.star3);
        list2.Add(this.star4);
        this.stars = list2;
        // These captures must happen before StartAnimation moves the logo and bottom panel, or the
        // tweens would return them to the moved spots.
        this.logoPos = this.Logo.transform.localPosition;
        this.frontPanelPos = this.FrontPanel.transform.localPosition;
        this.backPanelPos = this.BottomPanel.localPosition;
        this.GenerateStats();
    }

    private void ShowStats(GameObject go)
    {
        GuiBase.ShowStatisticsPopup(StatisticsFinishState.WinCampaign, null, null, null, "Stats from new screen win");
    }

    private void Start()
    {
        UIEventListener.Get(this.statsButton.gameObject).onClick = new UIEventListener.VoidDelegate(this.ShowStats);
    }

    /// <summary>
    /// Shows each non-empty result group in a fixed order: new buildings, upgraded buildings, new
    /// units, new spells, upgraded units, upgraded spells, found artifacts, broken artifacts. Each
    /// step yields once per frame until next is set, so one popup is open at a time; empty groups
    /// are skipped.
    /// </summary>
    protected IEnumerator ShowPopups()
    {
        if (this.newBuildings.Count > 0)
        {
            this.StartBuildingsAnimation();
            while (!this.next)
            {
                yield return null;
            }
        }
        if (this.upgradedBuildings.Count > 0)
        {
            this.StartUpgradeBuildingsAnimation();
            while (!this.next)
            {
                yield return null;
            }
        }
        if (this.newUnits.Count > 0)
        {
            this.StartNewUnitsAnimation();
            while (!this.next)
            {
                yield return null;
            }
        }
        if (this.newSpells.Count > 0)
        {
            this.StartNewSpellsAnimation();
            while (!this.next)
            {
                yield return null;
            }
        }
        if (this.upgradedUnits.Count > 0)
        {
            this.StartUpgradedUnitsAnimation();
            while (!this.next)
            {
                yield return null;
            }
        }
        if (this.upgradedSpells.Count > 0)
        {
            this.StartUpgradedSpellsAnimation();
            while (!this.next)
            {
                yield return null;
            }
        }
        if (this.collectedArtifacts.Count > 0)
        {
            this.StartNewArtifactsAnimation();
            while (!this.next)
            {
                yield return null;
            }
        }
        if (this.brokenArtifacts.Count > 0)
        {
            this.StartBrokenArtifactsAnimation();
            while (!this.next)
            {
                yield return null;
            }
        }
        // Runs once every group has been shown or skipped.
        this.closeAction.Invoke();
    }
}
