/*
 * Builds one button per allowed language, leaving out None and All, and lays them out in a single
 * row centred on zero. The window widens with the button count, and picking a language closes the
 * popup.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LanguagePickerPopup : IngamePopup
{
    public GameObject LanguageParentPanel;
    public LanguageButton LangaugeButtonPrefab;
    public UISprite WindowPanel;
    List<LanguageButton> languageButtonList;

    protected override void ManualAwake()
    {
        var array = Enum.GetValues(typeof(Language));
        var list = new List<Language>();
        foreach (Language item in array)
        {
            if (GlobalSetup.IsLanguageAllowed(item) && item != Language.None && item != Language.All)
            {
                list.Add(item);
            }
        }
        int i = 0;
        int j = list.Count - 1;
        languageButtonList = new List<LanguageButton>();
        foreach (Language item in list)
        {
            var langButton = NGUITools.AddChild(LanguageParentPanel, LangaugeButtonPrefab.gameObject).GetComponent<LanguageButton>();
            NGUITools.SetActive(langButton.gameObject, true);
            this.languageButtonList.Add(langButton);
            langButton.SetLanguage(item, ChangeLanguage);
            // Centres the row with 93-unit spacing: four languages give j = 3 and x = 93 * (i -
            // 1.5), that is -139.5, -46.5, 46.5, 139.5.
            langButton.transform.localPosition = new Vector2(93 * (i - j / 2.0f), 0);
            i++;
        }
        // Four languages give 330 + 3 * 93 = 609.
        WindowPanel.width = 330 + j * 93;
    }

    private void ChangeLanguage()
    {
        this.Close();
    }
}
