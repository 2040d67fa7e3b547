/*
 * Ruby shop popup that builds one purchase button per available ruby pack by cloning a prefab,
 * then reveals the buttons with staggered slide and fade tweens. ManualAwake builds the buttons
 * once, and only when both the integration and payment services exist. ManualStart hides them and
 * wires animButton to replay the reveal. The reveal runs after the popup's opening animation. When
 * the last fade ends, each button starts a looping hover pulse. Clicking a button starts the
 * purchase for its pack through the payment service.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuyScreenNew : IngamePopup
{
    public BuyScreenButton ButtonPrefab;
    public UISprite MainPanel;
    public List<BuyScreenButton> buyRubyButtonList;
    public UnityEngine.GameObject animButton;
    public System.Action onConvert;

    /// <summary>
    /// Stagger step between buttons in seconds: button i starts its tweens delay * i after the
    /// reveal begins, so the third button (i = 2) waits 0.2 s.
    /// </summary>
    private float delay = 0.1f;
    private float animTime = 0.3f;
    private UITweener.Method moveMethod = UITweener.Method.EaseOut;

    protected override void ManualAwake()
    {
        if (!Session.IntegrationServiceExists())
        {
            return;
        }
        if (!Session.PaymentServiceExists())
        {
            return;
        }
        // Buttons are built only while the list is empty, so a list already filled in the scene or
        // by an earlier call is not rebuilt or duplicated.
        if (buyRubyButtonList.Count == 0)
        {
            var rubieListItemTypes = Session.IntegrationService.paymentService.ListAvailableRubiesPacks();
            int num = 0;
            // Holds the lowest value-to-price ratio over all packs, not a price: packs of 100 for
            // 1.0 and 550 for 5.0 give min(100, 110) = 100, and every button receives this value.
            float minPrice = float.MaxValue;
            foreach (var item in rubieListItemTypes)
            {
                minPrice = Math.Min(minPrice, IntegrationService.GetItemValue(item) / Session.IntegrationService.GetItemPriceFloat(item));
            }
            foreach (var item in rubieListItemTypes)
            {
                // Clones are added next to the prefab under the same parent, so they share its
                // layout container.
                var button = NGUITools.AddChild(ButtonPrefab.transform.parent.gameObject, ButtonPrefab.gameObject).GetComponent<BuyScreenButton>();
                buyRubyButtonList.Add(button);
                NGUITools.SetActive(button.gameObject, true);
                button.Init(item, num, minPrice, rubieListItemTypes.Length);
                button.SetAction(BuyRuby);
                num++;
            }
            // The template itself is hidden so only the clones are visible.
            NGUITools.SetActive(ButtonPrefab.gameObject, false);
            // The panel grows 90 units per button on top of a 90-unit base; four packs give 90 + 4
            // * 90 = 450.
            MainPanel.height = 90 + (num * 90);
        }
    }

    protected override void ManualStart()
    {
        foreach (var item in buyRubyButtonList)
        {
            NGUITools.SetActive(item.gameObject, false);
        }
        if (Application.isPlaying || !Application.isEditor)
        {
            // Assigning onClick replaces any earlier handler, so repeated ManualStart calls from
            // InitButtons do not stack listeners.
            UIEventListener.Get(animButton).onClick = gameObject => { InitButtons(); };
        }
    }

    protected override void AfterStartAnimation()
    {
        InitButtons();
    }

    private void InitButtons()
    {
        // Hides every button again and rewires the click first, so a replay starts from an
        // invisible state.
        this.ManualStart();
        if (Application.isPlaying || !Application.isEditor)
        {
            TweenAlpha last = null;
            var i = 0;
            foreach (var button in this.buyRubyButtonList)
            {
                NGUITools.SetActive(button.gameObject, true);
                // Zero alpha up front keeps delayed buttons from showing before their own fade
                // starts.
                button.GetComponent<UIPanel>().alpha = 0;
                // Each button slides from (0, 0, -10) to the position it already has in the
                // layout.
                var tween = TweenPosition.Begin(button.gameObject, animTime, button.transform.localPosition);
                tween.from = new Vector3(0, 0, -10);
                tween.method = moveMethod;
                tween.delay = delay * i;
                var tween_alpha = TweenAlpha.Begin(button.gameObject, animTime, 1f);
                tween_alpha.from = 0f;
                tween_alpha.delay = delay * i;
                last = tween_alpha;
                i++;
            }
            // Tweens share one duration, so the last created fade also has the largest delay and
            // ends last; the list being empty leaves it null and no pulses start.
            if (last != null)
            {
                EventDelegate.Set(last.onFinished, () =>
                {
                    var j = 0;
                    foreach (var button in this.buyRubyButtonList)
                    {
                        foreach (var button2 in button.GetComponents<UIButton>())
                        {
                            // Buttons whose tween target is named "ButtonLabel" get no hover
                            // pulse.
                            if (button2.tweenTarget.name != "ButtonLabel")
                            {
                                StartCoroutine(HoverAnimation(button2, j));
                            }
                        }
                        j++;
                    }
                }, true);
            }
        }
    }

    /// <summary>
    /// Endless pulse: waits i * 0.07 s to offset buttons from each other, then repeats 0.3 s
    /// hovered and 3 s idle, a 3.3 s cycle that stops only when the coroutine does.
    /// </summary>
    private IEnumerator HoverAnimation(UIButton button2, int i)
    {
        yield return new WaitForSeconds(i * 0.07f);
        while (true)
        {
            button2.OnHover(true);
            yield return new WaitForSeconds(0.3f);
            button2.OnHover(false);
            yield return new WaitForSeconds(3f);
        }
    }

    /// <summary>
    /// Same pulse for a UIButtonScale, with a 0.1 s per-index offset and a 2.3 s cycle.
    /// </summary>
    private IEnumerator HoverAnimation(UIButtonScale button2, int i)
    {
        yield return new WaitForSeconds(i * 0.1f);
        while (true)
        {
            button2.OnHover(true);
            yield return new WaitForSeconds(0.3f);
            button2.OnHover(false);
            yield return new WaitForSeconds(2f);
        }
    }

    private void BuyRuby(ItemType type)
    {
        // Both branches start the purchase; the screen closes only when the partner config does
        // not disable real-money purchases.
        if (PartnerSetup.CurrentPartnerConfig.RealMoneyPurchaseDisabled)
        {
            Session.IntegrationService.PaymentService.Purchase(type);
        }
        else
        {
            Session.IntegrationService.PaymentService.Purchase(type);
            this.Close();
        }
    }
}
