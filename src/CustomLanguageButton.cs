/*
 * Shows the current language as an icon sprite and changes the language on click. It hides itself
 * when at most one language asset is loaded. Every click path ends in UpdateLanguage, which
 * refreshes the icon and fires the optional action callback.
 */
using System;
using UnityEngine;

public class CustomLanguageButton : Script
{
    public UISprite             icon;
    public LanguagePickerPopup  LanguagePickerPrefab;
    internal Action             action;

    private void Start()
    {
        // A null languages array skips the hide and still sets the icon.
        if (Localization.instance.languages != null && Localization.instance.languages.Length <= 1)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        icon.spriteName = Session.CurrentLanguage.ToString();
    }

    private void OnClick()
    {
        // The picker popup is tried only with more than two allowed languages. If
        // ShowLanguagesPopup returns false, the code calls ChangeLanguage(null) directly, as it
        // does when there are fewer languages.
        if (LanguageUtils.GetAllowedLanguagesCount() > 2)
        {
            if (!GuiBase.ShowLanguagesPopup(
                () =>
                {
                    UpdateLanguage();
                }, LanguagePickerPrefab))
            {
                UIUtils.ChangeLanguage(null);
                UpdateLanguage();
            }

            return;
        }

        UIUtils.ChangeLanguage(null);
        UpdateLanguage();
    }

    private void UpdateLanguage()
    {
        icon.spriteName = Session.CurrentLanguage.ToString();
        action?.Invoke();
    }
}
