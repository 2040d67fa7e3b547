/*
 * Shows a popup of gold packs, one button per entry in RubySetup.GoldExchangeRates, each labelled
 * with its gold, bonus gold and ruby price. ManualStart fills the labels and hides the buttons.
 * After the opening animation, InitButtons fades and slides the buttons in one by one. Only when
 * the last tween ends does it bind each button to its pack and start looping hover pulses.
 * Clicking animButton replays that sequence.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BuyGoldBigScreenNew : IngamePopup
{
    public List<BuyGoldButton> buyGold;
    public GameObject animButton;
    public System.Action onConvert;
	float delay = 0.1f;
	float animTime = 0.3f;
	UITweener.Method moveMethod = UITweener.Method.EaseOut;
	
	protected override void ManualStart()
	{
		// i walks buyGold in step with the exchange rates, so buyGold must hold at least as many
		// buttons as there are rates, or the index throws.
		int i = 0;
		foreach (GoldPackConfig goldPackConfig in RubySetup.GoldExchangeRates)
		{
			BuyGoldButton goldButton = buyGold[i];
			
			NGUITools.SetActive(goldButton.gameObject, false);
			goldButton.transform.FindChild("Money").GetComponent<UILabel>().text = goldPackConfig.Gold + " [gold]";
			
			int gold = goldPackConfig.GetBonusGold();
			
			 if (gold > 0)
			 {
				goldButton.transform.FindChild("BonusButton").FindChild("BonusLabel").GetComponent<UILabel>().text = "+" + gold + " [gold]";
			 }
			
			goldButton.transform.FindChild("PriceButton").FindChild("ButtonLabel").
				GetComponent<UILabel>().text = goldPackConfig.Ruby + " [ruby]";
			
			++i;
		}
		
        // True in play mode and in builds, and false only in the editor outside play mode, so no
        // click handler is bound while editing.
        if (Application.isPlaying || !Application.isEditor)
		    UIEventListener.Get(animButton).onClick = (a) => { InitButtons(); };
	}

    protected override void AfterStartAnimation()
    {
		InitButtons();		
    }

    protected override void BeforeClose()
    {
        foreach (BuyGoldButton goldButton in buyGold)
        {
            panels.Add(goldButton.GetComponent<UIPanel>());
        }
    }

    void InitButtons()
	{
        if (Application.isPlaying || !Application.isEditor)
        {
			TweenAlpha lastTween = null;

            int i = 0;
            foreach (BuyGoldButton goldButton in buyGold)
            {
                goldButton.GetComponent<UIPanel>().alpha = 0;
                NGUITools.SetActive(goldButton.gameObject, true);
                // Each button tweens from (0,0,-10) to its laid-out position, and its delay grows
                // by 0.1 s per index, so with 0.3 s tweens button 2 runs from 0.2 s to 0.5 s.
                var tweenPosition = TweenPosition.Begin(goldButton.gameObject, animTime, goldButton.transform.localPosition);
                tweenPosition.from = new Vector3(0, 0, -10);
                tweenPosition.method = moveMethod;
                tweenPosition.delay = delay * i;
                var tweenAlpha = TweenAlpha.Begin(goldButton.gameObject, animTime, 1f);
                tweenAlpha.from = 0;
                tweenAlpha.delay = delay * i;
                // The last button starts latest and every tween has the same duration, so its
                // alpha tween ends last.
                lastTween = tweenAlpha;
                
                ++i;
            }

			if(lastTween != null)
			{
				EventDelegate.Set(lastTween.onFinished, delegate
				{
					int ii = 0;
					AddActions();
					foreach (BuyGoldButton goldButton in buyGold)
					{
						foreach (var component in goldButton.GetComponents<UIButton>())
						{
							if (component.tweenTarget.name == "ButtonLabel")
								continue;
							// Buttons whose tween target is named ButtonLabel are skipped; the
							// rest pulse hover on for 0.3 s and off for 3 s forever, each starting
							// 0.07 s after the one before.
							StartCoroutine(HoverAnimation(component, ii));
						}

						++ii;
					}
				}, true);
			}
        }
	}

	void AddActions()
    {
        Debug.Log("AddActions");
        int i = 0;
        foreach (GoldPackConfig goldPackConfig in RubySetup.GoldExchangeRates)
        {

            buyGold[i].SetPack(this, goldPackConfig);
            ++i;
        }
    }

    IEnumerator HoverAnimation(UIButton button2, int i)
    {
        yield return new WaitForSeconds(i * 0.07f);
        while (true)
        {
            button2.OnHover(true);
            yield return new WaitForSeconds(0.3f);
            button2.OnHover(false);
            yield return new WaitForSeconds(3);
        }
    }
    IEnumerator HoverAnimation(UIButtonScale button2, int i)
    {
        yield return new WaitForSeconds(i * 0.1f);
        while (true)
        {
            button2.OnHover(true);
            yield return new WaitForSeconds(0.3f);
            button2.OnHover(false);
            yield return new WaitForSeconds(2);
        }
    }    
}
