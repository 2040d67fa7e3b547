/*
 * Popup that converts an amount of rubies into gold at RubySetup.RubiesToGoldRatio. Callers set
 * the amount with SetRubies or SetGold, which also refresh the labels, and may set a description
 * key. Clicking the exchange button asks the integration service to convert. On success it either
 * confirms and closes, or runs onConvert; on failure it opens the payment window.
 */
using UnityEngine;
using System;

public class BuyGoldScreenNew : IngamePopup
{
    public GameObject exchangeButton;
    public UILabel rubyCount;
    public UILabel goldCount;
    public UISprite window;
    public UILabel descr;
	public UILabel ButtonLabel;
	public UISprite ButtonBack;
    public System.Action onConvert;
	int rubiesExchange;
	int goldExchange;
	
	protected override void ManualStart()
	{
        InitButtons();
	}

	void SetLabels()
	{
		rubyCount.text = rubiesExchange + " [ruby]";
		goldCount.text = goldExchange + " [gold]";
        // Labels are only written here, so onConvert must already be set when SetRubies or SetGold
        // runs for the button text to match.
        if (onConvert == null)
        {
            Utils.Localize(ButtonLabel, "ExchangeRubies");
            LabelSizeListener.SetButtonSize(ButtonBack, ButtonLabel, 40, 16);
        }
        else
        {
            Utils.Localize(ButtonLabel, "ExchangeRubiesAndBuy");
            LabelSizeListener.SetButtonSize(ButtonBack, ButtonLabel, 40, 16);
        }
	}

	public void SetRubies(int rubies)
	{
		rubiesExchange = rubies;
		goldExchange = rubiesExchange * RubySetup.RubiesToGoldRatio;
		SetLabels();
	}

    internal void SetDescrKey(string descrKey)
    {
        if (string.IsNullOrEmpty(descrKey))
        {
            NGUITools.SetActive(descr.gameObject, false);
            window.height = 280;
        }
        else
        {
            NGUITools.SetActive(descr.gameObject, true);
            Utils.Localize(descr, descrKey);
            window.height = 352;
        }
    }

    public void SetGold(int goldPrice)
	{
		// Buys only the shortfall, at least 1 gold, rounded up to whole rubies: with a ratio of
		// 10, a price of 255 and 100 gold on hand, 155 gold gives 15.5, so 16 rubies.
		int gold = Math.Max(1,goldPrice - Session.Save.CurrentGold);
		SetRubies((int)Mathf.Ceil(gold / (float)RubySetup.RubiesToGoldRatio));
	}

	void InitButtons(System.Action action = null)
	{
        // The handler reads rubiesExchange at click time, so amounts set after ManualStart are the
        // ones converted.
        UIEventListener.Get(exchangeButton).onClick = (go) =>
        {
            if (Session.IntegrationService.ConvertRubies(rubiesExchange))
            {
                if (onConvert == null)
                {
                    GuiBase.ShowSmallItemPopup("gold-icon", string.Format(Localization.Get("GotGold"), rubiesExchange * RubySetup.RubiesToGoldRatio),  () =>
                   {
                       Close();
                       if (action != null)
                       {
                           action();
                       }
                   });
                }
                else
                {
                    onConvert();
                    Close();
                    if (action != null)
                    {
                        action();
                    }
                }
            }
            else
            {
                GuiBase.OpenPaymentWindow(null);
            }
        };
	}
}
