using System;
using UnityEngine;

/// <summary>
/// One ruby pack of the ruby shop: amount, price and how much better a deal it is than the worst
/// pack; a click buys the pack.
/// </summary>
public class BuyScreenButton : MonoBehaviour {
    public UILabel valueLabel;
    public UILabel priceLabel;
    public UILabel bonusLabel;
    public int rowHeight = 90;

    ItemType item;
    Action<ItemType> action;

    /// <summary>
    /// Fills the button for pack item, number index of count; minValuePerPrice is the worst
    /// rubies-per-price of all packs. Packs stack downwards from the top of the list.
    /// </summary>
    public void Init(ItemType newItem, int index, float minValuePerPrice, int count) {
        item = newItem;
        int value = IntegrationService.GetItemValue(item);
        float price = Session.IntegrationService.GetItemPriceFloat(item);
        if (valueLabel != null) valueLabel.text = value + " [ruby]";
        if (priceLabel != null) priceLabel.text = Session.IntegrationService.GetItemPrice(item);
        if (bonusLabel != null) {
            int bonusPercent = price > 0f && minValuePerPrice > 0f ? Mathf.RoundToInt((value / price / minValuePerPrice - 1f) * 100f) : 0;
            bonusLabel.text = bonusPercent > 0 ? "+" + bonusPercent + "%" : string.Empty;
        }
        transform.localPosition = new Vector3(transform.localPosition.x, rowHeight * ((count - 1) / 2f - index), transform.localPosition.z);
        UIEventListener.Get(gameObject).onClick = go => {
            if (action != null) action(item);
        };
    }

    public void SetAction(Action<ItemType> newAction) {
        action = newAction;
    }
}
