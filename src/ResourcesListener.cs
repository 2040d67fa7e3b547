/*
 * Drives one on-screen resource counter for a single ResourceType. When closed it shows a short
 * label; when opened it shows a wider details label, plus extra info such as a lives countdown
 * where present. Start finds the child widgets by name, mirrors the layout for the chosen side and
 * applies the initial state without animation. It then registers through AddResourceListener,
 * which also runs the first UpdateResources. UpdateResources reads counts from The.Players,
 * Session.sessionPlayer or Session.IntegrationService depending on the type, writes both labels,
 * and calls AnimateListener when income grows. SetState sets widgets directly in the editor
 * outside play mode and tweens them during play, and Activate toggles it on click.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// Backend component for "HUD" type green texts and meters for resources/loot 
// in the top or bottom of the screen, in front of the action. These shows number by type of wealth.
// This include numbers/meter for Wood, Gold, Energy, Crystal

// Ruby, Star (campaign), Gifts Waiting (inbox), Vip (Premium membership), Lives

[ExecuteInEditMode]
public class ResourcesListener : IResourcesListener
{
    // Configure, what type of resource to listen to
    public ResourceType ListenerResourceType;
    /// <summary>
    /// Chooses which way the counter grows when opened: Right anchors the frame, background and
    /// details label on their right edge and uses the mirrored offsets set in Start.
    /// </summary>
    public ResourceListenerSide ListenerSide;
    /// <summary>
    /// Current display state; None only serves as an initial value, since Start replaces it, and
    /// Activate treats it like Closed.
    /// </summary>
    public ResourceListenerState ListenerState;

    private UISprite resOrb;
    private UISprite resBg;
    private UISprite resFrame;
    private UISprite icon;
    /// <summary>
    /// Copy of the icon, created on the first AnimateListener call and reused by later calls.
    /// </summary>
    private GameObject iconGhost;
    private UILabel labelSmall;
    private UILabel labelDetails;
    /// <summary>
    /// Optional child named AddInfo; it stays null when absent and every use checks for that. For
    /// Life it holds the CountDown timer.
    /// </summary>
    private GameObject addInfo;
    /// <summary>
    /// Set once the first positive income is seen, so the automatic opening in UpdateResources
    /// happens only once per instance.
    /// </summary>
    private bool wasFirstIncome;
    /// <summary>
    /// Last per-second income seen for Crystal or Wood, starting at 0, used to detect income
    /// changes.
    /// </summary>
    private float oldIncome;
    /// <summary>
    /// Seconds per displayed income period: the per-second speed is multiplied by this, so 0.5 per
    /// second shows as 30.
    /// </summary>
    private const float ResourceGenerationInfoPeriod = 60;

    public enum ResourceListenerSide
    {
        Left,
        Right
    }

    public enum ResourceListenerState
    {
        None,
        Closed,
        Opened
    }

	// Unsubscribe from all events
	void OnDestroy()
	{
		// Undoes the GuiBase registration made at the end of AddResourceListener.
		RemoveResourceListener();
	}

	// Use this for initialization
	void Start () {
		// Resolved by exact child name; unlike AddInfo, these six children are looked up without a
		// presence check.
		resOrb = transform.FindChild("Resources-Orb").GetComponent<UISprite>();
	    resBg = transform.FindChild("Resources-Bg").GetComponent<UISprite>();
	    resFrame = transform.FindChild("Resources-Frame").GetComponent<UISprite>();
        icon = transform.FindChild("Icon").GetComponent<UISprite>();
	    labelSmall = transform.FindChild("Label").GetComponent<UILabel>();
	    labelDetails = transform.FindChild("LabelFull").GetComponent<UILabel> ();
	    // AddInfo is optional, so addInfo stays null when the child is missing.
	    if (transform.FindChild("AddInfo"))
	    {
	        addInfo = transform.FindChild("AddInfo").gameObject;
	    }

	    // Setting up lives counter
	    if (addInfo != null && ListenerResourceType == ResourceType.Life)
	    {
	        addInfo = transform.FindChild("AddInfo").gameObject;
	        // The lives countdown is armed only when the integration service exists; otherwise
	        // only a log line is written.
	        CountDown timer = addInfo.GetComponentInChildren<CountDown>();
            if (Session.IntegrationServiceExists())
	        {
	            // The first delay comes from the service's next LIVES update, with
	            // RubySetup.WealthUpdateTimeout as the second argument.
	            timer.SetTimer(Session.IntegrationService.GetNextWealthUpdateDelay(WealthType.LIVES),
	                RubySetup.WealthUpdateTimeout, false);
	            Debug.Log("Setting lives timer to: " + timer.myTimer);
                // Action to fire when lives timer has fired
	            timer.action =
	                () =>
	                {
	                    // Each time the countdown fires, it refreshes the labels, plays the change
	                    // animation and re-arms itself with a fresh delay from the service, so the
	                    // countdown keeps repeating.
	                    UpdateResources();
	                    AnimateListener();
	                    timer.SetTimer(Session.IntegrationService.GetNextWealthUpdateDelay(WealthType.LIVES),
	                        RubySetup.WealthUpdateTimeout, false);
	                };
	        }
	        else
	        {
	            Debug.Log("Integration service is null for timer");
	        }
	    }

        // In-editor setting up based on user settings
        name = "ResourceListener" + ListenerResourceType;
	    // The sprite name is the lower-cased enum name plus -icon; for example, Gold gives
	    // gold-icon.
	    icon.spriteName = ListenerResourceType.ToString().ToLower() + "-icon";
        // Right and left layouts are mirror images: the frame, background and details label flip
        // the sign of their x offsets (30, 20, -30 versus -30, -20, 30), and AddInfo sits at -119
        // instead of 75.
        if (ListenerSide == ResourceListenerSide.Right)
	    {
	        resFrame.pivot = UIWidget.Pivot.Right;
	        resBg.pivot = UIWidget.Pivot.Right;
	        labelDetails.pivot = UIWidget.Pivot.Right;
	        resFrame.transform.localPosition = new Vector3(30, 0, 0);
	        resBg.transform.localPosition = new Vector3(20, 0, 0);
	        labelDetails.transform.localPosition = new Vector3(-30, 0, 0);
	        if (addInfo != null)
	        {
	            addInfo.transform.localPosition = new Vector3(-119, -1, -10);
	        }
	    }
	    else
	    {
	        resFrame.pivot = UIWidget.Pivot.Left;
	        resBg.pivot = UIWidget.Pivot.Left;
            labelDetails.pivot = UIWidget.Pivot.Left;
            resFrame.transform.localPosition = new Vector3(-30, 0, 0);
            resBg.transform.localPosition = new Vector3(-20, 0, 0);
            labelDetails.transform.localPosition = new Vector3(30, 0, 0);
	        if (addInfo != null)
	        {
	            addInfo.transform.localPosition = new Vector3(75, -1, -10);
	        }
	    }

        // Setup listener state
	    if (ListenerState == ResourceListenerState.None)
	    {
	        // A None state set in the inspector falls back to Closed, applied instantly.
	        SetState(ResourceListenerState.Closed, true);
	    }
	    else
	    {
	        // During play, SetState ignores a request equal to the current state, so the
	        // configured state is cleared to None first to force it to be applied.
	        var oldState = ListenerState;
	        ListenerState = ResourceListenerState.None;
	        SetState(oldState, true);
	    }

		// This must run after the widget lookups above, because it calls UpdateResources, which
		// writes to the labels.
		AddResourceListener();
	}

	/// <summary>
	/// Updates resource count from server
	/// </summary>
	public override void UpdateResources()
	{
	    // Updating wealth-typed resource
        switch (ListenerResourceType)
	    {
            // Updating the numbers
	        case ResourceType.Wood:
	        // These four types share this case. The income block only runs for Crystal and Wood,
	        // and the Gold and Energy blocks below handle their own types.
	        case ResourceType.Crystal:
	        case ResourceType.Energy:
	        case ResourceType.Gold:
                if (The.Players != null)
	            {
	                if (ListenerResourceType == ResourceType.Crystal || ListenerResourceType == ResourceType.Wood)
	                {
	                    // Income is read per second and shown per minute, and {0:0} rounds to a
	                    // whole number, so 0.5 per second displays as 30.
	                    float newIncome = The.Players.Local.GetResourceGenerationSpeedPerSecond(ListenerResourceType);
	                    string income = String.Format("{0:0}",
	                        (newIncome)*ResourceGenerationInfoPeriod);
                        labelSmall.text = The.Players.Local[ListenerResourceType].ToString();
                        labelDetails.text = The.Players.Local[ListenerResourceType].ToString();
	                    // Changes smaller than 0.0001 count as equal and leave oldIncome
	                    // untouched.
	                    if (Math.Abs(oldIncome - newIncome) > 0.0001f)
	                    {
	                        // Only a rise of more than 1 per second animates: going from 0.5 to 2
	                        // animates, 0.5 to 1.2 does not, and drops never do.
	                        if (newIncome - oldIncome > 1f && newIncome > 0) // Masks double animation for small income
	                        {
	                            AnimateListener();
	                        }
	                        oldIncome = newIncome;
	                    }
	                    // The first positive income opens the counter once; for Wood, only the
	                    // flag is recorded.
	                    if (newIncome > 0 && !wasFirstIncome)
	                    {
	                        if (ListenerResourceType != ResourceType.Wood) // Don't expand on start for wood
	                        {
	                            SetState(ResourceListenerState.Opened);
	                        }
	                        wasFirstIncome = true;
	                    }
	                    // The suffix uses NGUI color markup after the count, for example 120
	                    // [4CF8FF](+30/ then the localized min text, then )[-].
	                    if (Math.Abs(newIncome) > 0.0001f)
	                    {
	                        // Showing income details
	                        labelDetails.text += " [4CF8FF](+" + income + "/" + Localization.Get("min") + ")[-]";
	                    }
	                }
	            }
	            // Gold prefers the live player count, then the session player's CurrentGold. If
	            // neither exists, it logs an error and leaves the labels unchanged.
	            if (ListenerResourceType == ResourceType.Gold)
	            {
	                if (The.Players != null)
	                {
	                    labelSmall.text = The.Players.Local[ListenerResourceType].ToString();
                        labelDetails.text = The.Players.Local[ListenerResourceType].ToString(); 
	                }
	                else if (Session.sessionPlayer != null)
	                {
	                    labelSmall.text = Session.sessionPlayer.CurrentGold.ToString();
	                    labelDetails.text = Session.sessionPlayer.CurrentGold.ToString();
	                }
	                else
	                {
	                    Debug.LogError("Session player = null! :( For resource listener: " + name);
	                }
	            }
	            if (ListenerResourceType == ResourceType.Energy)
	            {
	                // Energy shows 0% when there is no players object or the human player has no
	                // hero; otherwise the hero's energy is rounded to a whole percent.
	                string energy = "0%";
	                if (The.Players != null && The.Players.Human.Hero != null)
	                {
	                    energy = String.Format("{0:0}%", The.Players.Human.Hero.attackable.Energy);
	                }
	                labelSmall.text = energy;
                    labelDetails.text = energy; 
	            }
	            break;

            // Updating premium wealth
	        case ResourceType.Life:
	        case ResourceType.Ruby:
	        case ResourceType.PremiumAccount:
	        case ResourceType.Gift:
	        case ResourceType.Star:
	            // Life, Ruby, PremiumAccount and Gift update only when the integration service
	            // exists and the editor is not outside play mode, so in edit mode they keep their
	            // previous text.
	            if (Session.IntegrationServiceExists())
	            {
	                if (!Application.isEditor || Application.isPlaying)
	                {
	                    if (ListenerResourceType == ResourceType.Life)
	                    {
	                        // Life and PremiumAccount counters are exclusive: a premium account
	                        // hides Life and shows PremiumAccount, and a non-premium account does
	                        // the reverse.
	                        if (Session.IntegrationService.IsPremiumAccount())
	                        {
	                            NGUITools.SetActive(gameObject, false);
	                        }
	                        else
	                        {
	                            NGUITools.SetActive(gameObject, true);
	                        }
	                        int amount = Session.IntegrationService.Get(WealthType.LIVES);
	                        // Below RubySetup.MaxLives, the countdown in AddInfo is shown. At or
	                        // above it, the details label shows the MaxLives text and the
	                        // countdown is hidden.
	                        if (amount < RubySetup.MaxLives)
	                        {
	                            labelSmall.text = amount.ToString();
                                labelDetails.text = amount.ToString();
	                            if (addInfo != null) NGUITools.SetActive(addInfo.gameObject, true);
	                        }
	                        else
	                        {
	                            labelSmall.text = amount.ToString();
	                            labelDetails.text = Localization.Get("MaxLives");
	                            if (addInfo != null) NGUITools.SetActive(addInfo.gameObject, false);
	                        }
	                    }
	                    if (ListenerResourceType == ResourceType.PremiumAccount)
	                    {
	                        if (Session.IntegrationService.IsPremiumAccount())
	                        {
	                            NGUITools.SetActive(gameObject, true);
	                        }
	                        else
	                        {
	                            NGUITools.SetActive(gameObject, false);
	                        }
	                        labelSmall.text = Localization.Get("HasVipSmall");
                            labelDetails.text = Localization.Get("HasVipBig");
	                    }
	                    if (ListenerResourceType == ResourceType.Gift)
	                    {
	                        labelSmall.text = Session.IntegrationService.CurrentGifts.Count.ToString();
                            labelDetails.text = Session.IntegrationService.CurrentGifts.Count.ToString(); 
	                    }
	                    if (ListenerResourceType == ResourceType.Ruby)
	                    {
	                        labelSmall.text = Session.IntegrationService.Get(WealthType.RUBIES).ToString();
                            labelDetails.text = Session.IntegrationService.Get(WealthType.RUBIES).ToString(); 
	                    }
	                }
	            }
                // Stars sit outside the integration-service check, so they update even in edit
                // mode. They show earned-and-bought over total for the current campaign, for
                // example 12/45, or ?/?? without a session player.
                if (ListenerResourceType == ResourceType.Star)
	            {
	                if (Session.sessionPlayer != null)
	                {
	                    int stars = Session.sessionPlayer.GetTotalStars(Session.sessionPlayer.CurrentCampaign);
	                    int starsEarned = Session.sessionPlayer.GetTotalStarsEarnedAndBought(Session.sessionPlayer.CurrentCampaign);
                        labelSmall.text = starsEarned + "/" + stars;
                        labelDetails.text = starsEarned + "/" + stars;
	                }
	                else
	                {
	                    labelSmall.text = "?/??";
                        labelDetails.text = "?/??";
	                }
	            }
	            break;

	        default:
	            // Any ResourceType not listed above throws, so every listener must use one of
	            // these nine types.
	            throw new ArgumentOutOfRangeException();
	    }
	}

    // This have to be called right before this object is destroyed, or it will leak
	public override void RemoveResourceListener()
	{
		GuiBase.RemoveResourceListener(this);
	}

    /// <summary>
    /// Registers this listener in the GUI, where it can be asked for updates, and thus see changes
    /// of any type of wealth and update the screen accordingly (GUI)
    /// </summary>
	public override void AddResourceListener()
	{
        if (The.gameLogic != null)
        {
	        // The per-type list is created on first use. List.Add does not check for duplicates,
	        // so each call appends this listener again.
	        if (!The.gameLogic.gui.resourceListeners.ContainsKey(ListenerResourceType)) 
                {
	            The.gameLogic.gui.resourceListeners[ListenerResourceType] = new List<IResourcesListener>();
	        }
	        The.gameLogic.gui.resourceListeners[ListenerResourceType].Add(this);
	        // Stores this counter's screen position per type, converted through the GUI camera; a
	        // later listener of the same type overwrites it.
	        The.gameLogic.gui.resourcePositions[ListenerResourceType] = GuiBase.GuiCamera.WorldToScreenPoint(transform.position);
	    }
	    // Runs even when gameLogic is null, so the labels are filled before the GuiBase
	    // registration.
	    UpdateResources();

		GuiBase.AddResourceListener(this);
	}

    // Little animation used when wealth chages
	public override void AnimateListener()
	{
	    // The counter starts 20 percent larger and bounces back to normal size over one second.
	    transform.localScale = new Vector3(1.2f, 1.2f, 1.2f);

	    TweenScale.Begin(gameObject, 1f, Vector3.one).method = UITweener.Method.BounceIn;
	    if (ListenerState == ResourceListenerState.Closed)
	    {
	        // When closed, the orb fades from white to the color it has at this moment, over one
	        // second.
	        TweenColor.Begin(resOrb.gameObject, 1f, resOrb.color).from = new Color(1f, 1f, 1f); 
	    }

        // Animating old copy (ghost) - used to hide animation and keep a nice color!
	    if (iconGhost == null)
	    {
	        // The ghost is cloned from the icon under the same parent on the first call only.
	        iconGhost = NGUITools.AddChild(icon.transform.parent.gameObject, icon.gameObject);
	    }
	    UIUtils.AnimateGhost(icon.gameObject, iconGhost, 0.5f);
	    
        // Flashing the details color for a short moment when details are opened
	    if (ListenerState == ResourceListenerState.Opened)
	    {
	        // When opened, the details label fades from green to white over half a second.
	        TweenColor tc = TweenColor.Begin(labelDetails.gameObject, 0.5f, Color.white);
	        tc.from = new Color(0f, 1f, 0f);
	    }
	}

	public override GameObject GetGameObject()
	{
	    return gameObject;
	}

    // On click, changes states between "closed" and "opened"
	internal void Activate(GameObject go)
	{
	    // Any state other than Opened, including None, opens the counter.
	    if (ListenerState == ResourceListenerState.Opened)
	    {
	        SetState(ResourceListenerState.Closed);
	    }
	    else
	    {
	        SetState(ResourceListenerState.Opened);
	    }
	}

    // Changes the state of listener
	void SetState(ResourceListenerState newState, bool instant = false)
	{
	    // In edit mode outside play, values are applied directly, with no tweens and no same-state
	    // check, so the inspector preview always refreshes.
	    if (Application.isEditor && !Application.isPlaying)
	    {
	        ListenerState = newState;
	        switch (newState)
	        {
	            case ResourceListenerState.Closed:
	                transform.GetComponent<BoxCollider>().center = new Vector2(0, 0);
	                transform.GetComponent<BoxCollider>().size = new Vector3(120, 92);
	                labelSmall.alpha = 1;
	                icon.transform.localPosition = new Vector2(0, 6);
	                icon.transform.localScale = new Vector2(1, 1);
	                resOrb.color = new Color(0.6f, 0.6f, 0.6f);
	                labelDetails.alpha = 0;
	                resBg.width = 40;
                    resFrame.width = 60;
	                if (addInfo != null)
	                {
	                    addInfo.GetComponent<UIPanel>().alpha = 0;
	                }
	                break;

	            case ResourceListenerState.Opened:
	                transform.GetComponent<BoxCollider>().center = new Vector2(55, 0);
	                transform.GetComponent<BoxCollider>().size = new Vector2(170, 46);
	                if (ListenerSide == ResourceListenerSide.Right)
	                {
	                    transform.GetComponent<BoxCollider>().center = new Vector2(-55, 0);
	                }
	                labelSmall.alpha = 0;
	                icon.transform.localPosition = new Vector2(0, 0);
	                icon.transform.localScale = new Vector2(1.3f, 1.3f);
	                resOrb.color = new Color(1f, 1f, 1f);
	                labelDetails.alpha = 1;
	                resBg.width = 150;
	                resFrame.width = 170;
	                if (addInfo != null)
	                {
	                    addInfo.GetComponent<UIPanel>().alpha = 1;
	                }
	                break;

	            default:
	                throw new ArgumentOutOfRangeException("newState");
	        }
	    }
	    else if (newState != ListenerState)
	    {
	        // During play, a request for the current state does nothing. The instant flag shortens
	        // every tween from 0.1 to 0.001 seconds.
	        ListenerState = newState;
	        float animTime = 0.1f;
	        if (instant)
	        {
	            animTime = 0.001f;
	        }
	        switch (newState)
	        {
	            case ResourceListenerState.Closed:
	                transform.GetComponent<BoxCollider>().center = new Vector2(0, 0);
	                transform.GetComponent<BoxCollider>().size = new Vector2(60, 46);
	                TweenAlpha.Begin(labelSmall.gameObject, animTime, 1);
	                if (addInfo != null)
	                {
	                    TweenAlpha.Begin(addInfo.gameObject, animTime, 0);
	                }
	                TweenPosition.Begin(icon.gameObject, animTime, new Vector2(0, 6));
	                TweenScale.Begin(icon.gameObject, animTime, new Vector2(1, 1));
	                TweenColor.Begin(resOrb.gameObject, animTime, new Color(0.6f, 0.6f, 0.6f));
	                // Closing fades the details out first; the background and frame shrink to 40
	                // and 60 only after that fade finishes, so closing takes two tween periods.
	                TweenAlpha alpha = TweenAlpha.Begin(labelDetails.gameObject, animTime, 0);
	                // Resize all resources together
	                EventDelegate.Set(alpha.onFinished, () =>
	                    {
	                        TweenWidth.Begin(resBg, animTime, 40);
	                        TweenWidth.Begin(resFrame, animTime, 60);
	                    }, true);
	                break;

                case ResourceListenerState.Opened:
                    // The opened collider is 170 by 46, shifted 55 toward the side the counter
                    // expands to: +55 for Left, -55 for Right.
                    transform.GetComponent<BoxCollider>().center = new Vector2(55, 0);
                    transform.GetComponent<BoxCollider>().size = new Vector2(170, 46);
	                if (ListenerSide == ResourceListenerSide.Right)
	                {
	                    transform.GetComponent<BoxCollider>().center = new Vector2(-55, 0);
	                }
	                TweenAlpha.Begin(labelSmall.gameObject, animTime, 0);
	                // Opening widens the background and frame together. The details and AddInfo
	                // fade in only after the background reaches 150, the reverse order of closing.
	                TweenWidth w = TweenWidth.Begin(resBg, animTime, 150);
	                EventDelegate.Set(w.onFinished, () =>
	                    {
	                        TweenAlpha.Begin(labelDetails.gameObject, animTime, 1);
	                        if (addInfo != null)
	                        {
	                            TweenAlpha.Begin(addInfo.gameObject, animTime, 1);
	                        }
	                    }, true);
	                TweenWidth.Begin(resFrame, animTime, 170);
	                TweenPosition.Begin(icon.gameObject, animTime, new Vector2(0, 0));
	                TweenScale.Begin(icon.gameObject, animTime, new Vector2(1.3f, 1.3f));
	                TweenColor.Begin(resOrb.gameObject, animTime, new Color(1f, 1f, 1f));
	                break;

	            default:
	                throw new ArgumentOutOfRangeException("newState");
	        }
	    }
	}
}
