/*
 * Shows one language's flag and name, and marks it as selected while it is the session's current
 * language.
 */
using System;
using UnityEngine;

public class LanguageButton : MonoBehaviour {

    public UISprite flag;
    public UILabel label;
    public GameObject selectedObject;

    Language langauge;
    Action onChange;

    internal void SetLanguage(Language newLangauge, Action onChangeLangauge) {
        this.onChange = onChangeLangauge;
        this.langauge = newLangauge;
        this.flag.spriteName = this.langauge.ToString();
        this.label.text = this.langauge.ToString();
        this.UpdateButton();
    }

    /// <summary>
    /// Applies the stored language, refreshes the marker, and then runs the optional callback.
    /// </summary>
    public void SetLanguage() {
        UIUtils.ChangeLanguage(this.langauge.ToString());
        this.UpdateButton();
	    if (this.onChange != null) {
            onChange();
        }            
    }

    internal void UpdateButton() {
        if (Session.CurrentLanguage == this.langauge) {
            NGUITools.SetActive(this.selectedObject, true);
        } else {
            NGUITools.SetActive(this.selectedObject, false);
        }
    }
}
