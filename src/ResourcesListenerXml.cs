/*
 * A HUD widget shows one resource type as an orb with a count, and clicking it switches between a
 * compact closed view and a wider opened view with more detail. Start caches the child sprites and
 * labels, mirrors the layout for the chosen side, applies the starting state and then registers
 * the widget. UpdateResources reads the value from the local players, the session player or the
 * integration service, depending on the type, and writes it to whichever label the current state
 * shows. SetState plays the open or close animation and then refreshes the text. AnimateListener
 * plays a pulse when income rises or when the lives timer fires.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class ResourcesListenerXml : IResourcesListener
{
    /// <summary>
    /// Picks the icon sprite, the object name, the branch UpdateResources runs and the key this
    /// widget is registered under in the GUI's per-type listener lists.
    /// </summary>
    public ResourceType ListenerResourceType;
    /// <summary>
    /// Right mirrors the layout: the frame, background and detail label are anchored on their right
    /// edge, so the opened panel grows to the left.
    /// </summary>
    public ResourcesListener.ResourceListenerSide ListenerSide;
    /// <summary>
    /// None means no state has been chosen yet; Start turns it into Closed. SetState compares
    /// against this field to decide whether anything changes.
    /// </summary>
    public ResourcesListener.ResourceListenerState ListenerState;
    /// <summary>
    /// These widgets are assigned only in Start, so UpdateResources and SetState rely on Start
    /// having run first.
    /// </summary>
    private XmlSprite resOrb;
    private XmlSprite resBg;
    private XmlSprite resFrame;
    private XmlSprite icon;
    /// <summary>
    /// A copy of the icon, created on the first AnimateListener call and reused for every later
    /// pulse.
    /// </summary>
    private XmlSprite iconGhost;
    private XmlLabel labelSmall;
    private XmlLabel labelDetails;

    /// <summary>
    /// Optional child holding the lives countdown; it stays null when the prefab has no AddInfo
    /// child, and every use checks for that.
    /// </summary>
    private GameObject addInfo;

    /// <summary>
    /// Converts a per-second rate into the per-minute figure shown, e.g. 0.25 per second is shown
    /// as +15.
    /// </summary>
    private const float ResourceGenerationInfoPeriod = 60; // in seconds

    private void OnDestroy()
    {
        // Pairs with the GuiBase.AddResourceListener call made at the end of AddResourceListener.
        RemoveResourceListener();
    }

    void Start()
    {
        // Unity's FindChild returns null for a missing child, so each of these names must exist
        // under this transform or GetComponent throws here.
        resOrb = transform.FindChild("Resources-Orb").GetComponent<XmlSprite>();
        resBg = transform.FindChild("Resources-Bg").GetComponent<XmlSprite>();
        resFrame = transform.FindChild("Resources-Frame").GetComponent<XmlSprite>();
        icon = transform.FindChild("Icon").GetComponent<XmlSprite>();
        labelSmall = transform.FindChild("Label").GetComponent<XmlLabel>();
        labelDetails = transform.FindChild("LabelFull").GetComponent<XmlLabel>();

        if (transform.FindChild("AddInfo"))
        {
            addInfo = transform.FindChild("AddInfo").gameObject;
        }

        //Update timer for lives
        if (addInfo != null && ListenerResourceType == ResourceType.Life)
        {
            addInfo = transform.FindChild("AddInfo").gameObject;
            // For lives, the countdown is set to the service's delay until the next life. When it
            // reaches zero the action refreshes and pulses the widget, then re-arms itself with a
            // fresh delay, so it keeps cycling. Without an integration service the timer is left
            // unset.
            CountDown timer = addInfo.GetComponentInChildren<CountDown>();
            if (Session.IntegrationServiceExists())
            {
                timer.SetTimer(Session.IntegrationService.GetNextWealthUpdateDelay(WealthType.LIVES), RubySetup.WealthUpdateTimeout, false);
                Debug.Log("Setting lives timer to: "+timer.myTimer);
                //Update GUI when timer has reached zero
                timer.action = () =>
                {
                    UpdateResources();
                    AnimateListener();

                    timer.SetTimer(Session.IntegrationService.GetNextWealthUpdateDelay(WealthType.LIVES), RubySetup.WealthUpdateTimeout,false);
                };
            }
            else //if integration service is null, cannot do this
            {
                Debug.Log("Integration service is null for timer");
            }
        }


        // The enum name gives both strings, e.g. Gold yields the object name
        // "ResourceListenerGold" and the sprite "gold-icon".
        name = "ResourceListener" + ListenerResourceType;
        icon.spriteName = ListenerResourceType.ToString().ToLower() + "-icon";
        // The right-side and left-side branches use mirrored offsets (+30/+20/-30 against
        // -30/-20/+30), so the frame and background lie just outside the orb and the detail label
        // sits over them.
        if (ListenerSide == ResourcesListener.ResourceListenerSide.Right)
        {
            resFrame.pivot = UIWidget.Pivot.Right;
            resBg.pivot = UIWidget.Pivot.Right;
            labelDetails.pivot = UIWidget.Pivot.Right;
            resFrame.SetPosition(new Vector2(30,0));
            resBg.SetPosition(new Vector2(20,0));
            labelDetails.SetPosition(new Vector2(-30,0));
            if (addInfo != null)
            {
                addInfo.SetPosition(new Vector2(-119, -1));
            }
        }
        else
        {
            resFrame.pivot = UIWidget.Pivot.Left;
            resBg.pivot = UIWidget.Pivot.Left;
            labelDetails.pivot = UIWidget.Pivot.Left;
            resFrame.SetPosition(new Vector2(-30, 0));
            resBg.SetPosition(new Vector2(-20, 0));
            labelDetails.SetPosition(new Vector2(30, 0));
            if (addInfo != null)
            {
                addInfo.SetPosition(new Vector2(75, -1));
            }
        }
        // SetState does nothing when the new state equals ListenerState. A state preset in the
        // inspector is therefore cleared to None first, so SetState sees a change and applies that
        // layout.
        if (ListenerState == ResourcesListener.ResourceListenerState.None)
        {
            SetState(ResourcesListener.ResourceListenerState.Closed, true);
        }
        else
        {
            var tmp = ListenerState;
            ListenerState = ResourcesListener.ResourceListenerState.None;
            SetState(tmp, true);
        }

        // Registration comes last because it calls UpdateResources, which needs the cached widgets
        // and the resolved state.
        AddResourceListener();
    }

    /// <summary>
    /// One-shot latch: the first positive income opens Crystal automatically, only once. Wood sets
    /// the latch but stays closed.
    /// </summary>
    private bool wasFirstIncome;
    /// <summary>
    /// The last income rate seen, compared on each update to detect a rise.
    /// </summary>
    private float oldIncome;

    public override void UpdateResources()
    {
        // The four in-game types read from The.Players, and the account types read from the
        // session or the integration service. Any other enum value throws.
        switch (ListenerResourceType)
        {
            case ResourceType.Wood:
            case ResourceType.Crystal:
            case ResourceType.Energy:
            case ResourceType.Gold:

                if (The.Players != null)
                {
                    // Only Crystal and Wood show income. Gold and Energy are set further down.
                    if (ListenerResourceType == ResourceType.Crystal || ListenerResourceType == ResourceType.Wood)
                    {
                        float income = The.Players.Local.GetResourceGenerationSpeedPerSecond(ListenerResourceType);
                        string income_s = string.Format("{0:0}", income * ResourceGenerationInfoPeriod);
                        string amount = The.Players.Local[ListenerResourceType].ToString();

                        // The 0.0001 tolerance ignores float jitter. Only a rise of more than 1
                        // per second pulses the widget: 2.0 to 3.5 animates, while 2.0 to 2.5 or
                        // any drop just stores the new rate.
                        if (System.Math.Abs(oldIncome - income) > 0.0001f)
                        {
                            if (income - oldIncome > 1 && income > 0)
                            {
                                AnimateListener();
                            }

                            oldIncome = income;
                        }

                        if (income > 0 && !wasFirstIncome)
                        {
                            if (ListenerResourceType != ResourceType.Wood)
                            {
                                SetState(ResourcesListener.ResourceListenerState.Opened);
                            }

                            wasFirstIncome = true;
                        }

                        // Closed shows only the amount. Opened shows the amount with an NGUI
                        // colour-tagged per-minute suffix, e.g. amount 120 and 0.25/s give "120
                        // [4CF8FF](+15/min)[-]" with "min" localized.
                        if (ListenerState != ResourcesListener.ResourceListenerState.Opened)
                        {
                            labelSmall.text = amount;
                        }
                        else
                        {
                            if (System.Math.Abs(income) > 0.0001f)
                            {
                                labelDetails.text = amount + " [4CF8FF](+"+ income_s + "/" + Localization.Get("min") + ")[-]";
                            }
                            else
                            {
                                labelDetails.text = amount + " [4CF8FF](+"+income_s + "/" + Localization.Get("min") + ")[-]";
                            }
                        }
                    }
                }
                // Gold falls back from the match players to the session player's stored gold, and
                // then to a placeholder when neither exists.
                if (ListenerResourceType == ResourceType.Gold)
                {
                    if (ListenerState != ResourcesListener.ResourceListenerState.Opened)
                    {
                        if (The.Players != null)
                        {
                            labelSmall.text = The.Players.Local[ListenerResourceType].ToString();
                        }
                        else if(Session.sessionPlayer!=null)
                        {
                            labelSmall.text = Session.sessionPlayer.CurrentGold.ToString();
                        }else{
                            labelSmall.text = "?";
                        }
                    }
                    else
                    {
                        if (The.Players != null)
                        {
                            labelDetails.text = The.Players.Local[ListenerResourceType].ToString();
                        }
                        else if (Session.sessionPlayer != null)
                        {
                            labelDetails.text = Session.sessionPlayer.CurrentGold.ToString();
                        }
                        else
                        {
                            labelDetails.text = "???";
                        }
                    }
                }
            
                // The hero's energy is rounded to a whole percent, e.g. 73.6 shows "74%". It stays
                // "0%" when there are no players or no hero.
                if (ListenerResourceType == ResourceType.Energy)
                {
                    string energy = "0%";
                    if (The.Players != null && The.Players.Human.Hero != null)
                    {
                        energy = string.Format("{0:0}%", The.Players.Human.Hero.attackable.Energy);
                    }

                    if (ListenerState != ResourcesListener.ResourceListenerState.Opened)
                    {
                        labelSmall.text = energy;
                    }
                    else
                    {
                        labelDetails.text = energy;
                    }
                }
                break;

            case ResourceType.Ruby:
            case ResourceType.Life:
            case ResourceType.Star:
            case ResourceType.PremiumAccount:
            case ResourceType.Gift:

                // This whole block is skipped without an integration service, or in the editor
                // when not playing; the labels then keep their previous text. Star is handled
                // after the block, so it does not need the service.
                if (Session.IntegrationServiceExists())
                {
                    if (!Application.isEditor || Application.isPlaying)
                    {
                        if (ListenerResourceType == ResourceType.Life)
                        {
                            // Life and PremiumAccount have opposite visibility: a premium account
                            // hides the lives widget and shows the premium one.
                            if (Session.IntegrationService.IsPremiumAccount()) //if player has VIP, lives are not shown
                            {
                                NGUITools.SetActive(this.gameObject, false);
                            }
                            else
                            {
                                NGUITools.SetActive(this.gameObject, true);
                            }
                            int lives = Session.IntegrationService.Get(WealthType.LIVES);
                            // Below the cap, both labels show the count and the countdown is
                            // visible. At or above RubySetup.MaxLives, the detail label shows the
                            // localized MaxLives text and the countdown is hidden.
                            if (lives < RubySetup.MaxLives)
                            {
                                labelSmall.text = lives.ToString();
                                labelDetails.text = lives.ToString();


                                if (addInfo != null) NGUITools.SetActive(addInfo.gameObject, true);

                            }
                            else
                            {
                                labelSmall.text = lives.ToString();
                                labelDetails.text = Localization.Get("MaxLives");

                                if (addInfo != null) NGUITools.SetActive(addInfo.gameObject, false);
                            }
                        }

                        if (ListenerResourceType == ResourceType.PremiumAccount)
                        {
                            if (Session.IntegrationService.IsPremiumAccount())
                            {
                                NGUITools.SetActive(this.gameObject, true);
                            }
                            else
                            {
                                NGUITools.SetActive(this.gameObject, false);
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

                if (ListenerResourceType == ResourceType.Star)
                {
                    if (Session.sessionPlayer != null)
                    {
                        // Shows earned-and-bought stars out of the campaign total, e.g. "12/30",
                        // or a placeholder when there is no session player.
                        int totalStars = Session.sessionPlayer.GetTotalStars(Session.sessionPlayer.CurrentCampaign);
                        int earnedStars = Session.sessionPlayer.GetTotalStarsEarnedAndBought(Session.sessionPlayer.CurrentCampaign);

                        labelSmall.text = earnedStars + "/" + totalStars;
                        labelDetails.text = earnedStars + "/" + totalStars;
                    }
                    else
                    {
                        labelSmall.text = "?/??";
                        labelDetails.text = "?/??"; 
                    }
                }
                break;
            default:
                throw new System.ArgumentOutOfRangeException();
        }
    }

    public override void RemoveResourceListener()
    {
        GuiBase.RemoveResourceListener(this);
    }

    public override void AddResourceListener()
    {
        // Game-logic registration happens only when game logic exists. The first listener of a
        // type creates that type's list, and the widget's screen position is stored per type, so
        // the last widget registered for a type sets it.
        if (The.gameLogic != null)
        {
            if (!The.gameLogic.gui.resourceListeners.ContainsKey(ListenerResourceType))
            {
                The.gameLogic.gui.resourceListeners[ListenerResourceType] = new List<IResourcesListener>();
            }
            The.gameLogic.gui.resourceListeners[ListenerResourceType].Add(this);
            The.gameLogic.gui.resourcePositions[ListenerResourceType] = GuiBase.GuiCamera.WorldToScreenPoint(transform.position);
        }
        
        // Refreshes once right away so the labels are correct before any later update reaches this
        // widget.
        UpdateResources();
        GuiBase.AddResourceListener(this);
    }

    public override void AnimateListener()
    {
        // The widget jumps to 1.2x and bounces back to normal size over one second.
        transform.localScale = new Vector3(1.2f,1.2f,1.2f);
        TweenScale.Begin(gameObject, 1.0f, Vector3.one).method = UITweener.Method.BounceIn;
        // Only in the closed state, the orb flashes white and fades back to its current colour.
        if (ListenerState == ResourcesListener.ResourceListenerState.Closed)
        {
            var tTween = TweenColor.Begin(resOrb.gameObject, 1f, resOrb.color);
            tTween.from = new Color(1,1,1);
        }

        if (iconGhost == null)
        {

            // The ghost is added as a sibling copy of the icon. Each pulse resets it onto the
            // icon, then doubles its scale while fading it from opaque to transparent over one
            // second.
            iconGhost =
                NGUITools.AddChild(icon.transform.parent.gameObject, icon.gameObject).GetComponent<XmlSprite>();
        }
        if (iconGhost != null)
        {
            iconGhost.transform.localPosition = icon.transform.localPosition;
            iconGhost.transform.localScale = icon.transform.localScale;
            TweenScale.Begin(iconGhost.gameObject, 1f, iconGhost.transform.localScale * 2f);
            var alphaTween = TweenAlpha.Begin(iconGhost.gameObject, 1f, 0);
            alphaTween.from = 1f;
        }

        if (ListenerState == ResourcesListener.ResourceListenerState.Opened)
        {
            // When opened, the detail text flashes green and returns to white over half a second.
            var tween = TweenColor.Begin(labelDetails.gameObject, 0.5f, Color.white);
            tween.from = new Color(0.0f, 1f, 0.0f);
        }
    }

    public override GameObject GetGameObject()
    {
        return gameObject;
    }

    internal void Activate(GameObject go)
    {
        // Click handler that toggles between opened and closed; any state other than Opened,
        // including None, opens the widget.
        if (ListenerState == ResourcesListener.ResourceListenerState.Opened)
        {
            SetState(ResourcesListener.ResourceListenerState.Closed);
        }
        else
        {
            SetState(ResourcesListener.ResourceListenerState.Opened);
        }
    }

    private void SetState(ResourcesListener.ResourceListenerState newState, bool instant = false)
    {
        // In the editor outside play mode, the final sizes, alphas and colours are set directly.
        // Because ListenerState then already equals newState, the animated path below is skipped
        // and UpdateResources is not called from here.
        if (Application.isEditor && !Application.isPlaying)
        {
            ListenerState = newState;
            switch (newState)
            {
                case ResourcesListener.ResourceListenerState.Closed:
                    transform.GetComponent<BoxCollider>().center = new Vector2(0, 0);
                    transform.GetComponent<BoxCollider>().size = new Vector3(120, 92);
                    labelSmall.alpha = 1;
                    icon.SetPosition(0,6);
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
                case ResourcesListener.ResourceListenerState.Opened:
                    transform.GetComponent<BoxCollider>().center = new Vector2(55, 0);
                    transform.GetComponent<BoxCollider>().size = new Vector2(170, 46);
                    if (ListenerSide == ResourcesListener.ResourceListenerSide.Right)
                    {
                        transform.GetComponent<BoxCollider>().center = new Vector2(-55, 0);
                    }
                    labelSmall.alpha = 0;
                    icon.SetPosition(0, 0);
                    icon.transform.localScale = new Vector2(1.3f, 1.3f);
                    resOrb.color = new Color(1, 1, 1);
                    labelDetails.alpha = 1;
                    resBg.width = 150;
                    resFrame.width = 170;
                    if (addInfo != null)
                    {
                        addInfo.GetComponent<UIPanel>().alpha = 1;
                    }
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("newState");
            }
        }

        // The animated path runs only on a real change. "instant" shortens the tweens to 0.001s
        // instead of skipping them, so the same completion callbacks still fire.
        if (newState != ListenerState)
        {
            ListenerState = newState;
            var animTime = 0.1f;
            if (instant)
            {
                animTime = 0.001f;
            }

            switch (newState)
            {
                // Closing runs in sequence: the detail label fades out first, and the background
                // and frame shrink to 40/60 only after that fade finishes.
                case ResourcesListener.ResourceListenerState.Closed:
                    transform.GetComponent<BoxCollider>().center = new Vector2(0, 0);
                    transform.GetComponent<BoxCollider>().size = new Vector2(ResourceGenerationInfoPeriod, 46);
                    TweenAlpha.Begin(labelSmall.gameObject, animTime, 1);
                    if (addInfo != null)
                    {
                        TweenAlpha.Begin(addInfo.gameObject, animTime, 0);
                    }
                    
                    TweenPosition.Begin(icon.gameObject, animTime, new Vector3(0f, 6f, icon.transform.localPosition.z));
                    TweenScale.Begin(icon.gameObject, animTime, new Vector2(1f, 1f));
                    TweenColor.Begin(resOrb.gameObject, animTime, new Color(00.6f, 0.6f, 0.6f));
                    var alphaTween = TweenAlpha.Begin(labelDetails.gameObject, animTime, 0);
                    EventDelegate.Set(alphaTween.onFinished, () =>
                    {

                        XmlTweenWidth.Begin(resBg, animTime, 40);
                        XmlTweenWidth.Begin(resFrame, animTime, 60);
                    }, true);
                    break;
                // Opening reverses the order: the background widens to 150 first, and the detail
                // label and countdown fade in only when it finishes. The frame widens at the same
                // time. The collider's centre moves 55 units toward the side the panel grows on.
                case ResourcesListener.ResourceListenerState.Opened:
                    transform.GetComponent<BoxCollider>().center = new Vector2(55, 0);
                    transform.GetComponent<BoxCollider>().size = new Vector2(170, 46);
                    if (ListenerSide == ResourcesListener.ResourceListenerSide.Right)
                    {
                        transform.GetComponent<BoxCollider>().center = new Vector2(-55, 0);
                    }
                    TweenAlpha.Begin(labelSmall.gameObject, animTime, 0);
                    var resTween = XmlTweenWidth.Begin(resBg, animTime, 150);
                    EventDelegate.Set(resTween.onFinished, () =>
                    {
                        TweenAlpha.Begin(labelDetails.gameObject, animTime, 1);
                        if (addInfo != null)
                        {
                            TweenAlpha.Begin(addInfo.gameObject, animTime, 1);
                        }
                    }, true);
                    XmlTweenWidth.Begin(resFrame, animTime, 170);
                    TweenPosition.Begin(icon.gameObject, animTime, new Vector3(0f, 0f, icon.transform.localPosition.z));
                    TweenScale.Begin(icon.gameObject, animTime, new Vector2(1.3f, 1.3f));
                    
                    TweenColor.Begin(resOrb.gameObject, animTime, new Color(1, 1, 1));
                    break;
                default:
                    throw new System.ArgumentOutOfRangeException("newState");
            }
            // Refreshes the text so the label that just became visible holds the current value.
            UpdateResources();
        }
    }
}
