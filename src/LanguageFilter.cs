/*
 * Keeps this object active only while the current language is listed in EnabledForLanguages.
 */
using System.Collections.Generic;
using UnityEngine;

public class LanguageFilter : MonoBehaviour {

    public List<Language> EnabledForLanguages;

    /// <summary>
    /// Subscribing in Awake rather than OnEnable keeps the handler registered while the object is
    /// inactive, so a language change can reactivate it.
    /// </summary>
    void Awake() {
        GuiBase.onLanguageChange += this.UpdateLanguage;
    }

    void OnDestroy() {
        GuiBase.onLanguageChange -= this.UpdateLanguage;
    }

    void OnEnable() {
        this.UpdateLanguage();
    }

    void Start() {
        this.UpdateLanguage();
    }

    public void UpdateLanguage() {
        if (this.EnabledForLanguages.Contains(Session.CurrentLanguage)) {
            NGUITools.SetActive(this.gameObject, true);
        } else {
            NGUITools.SetActive(this.gameObject, false);            
        }
    }
}
