/*
 * Chooses the startup language and keeps the session in step with the loaded one. DetectLanguage
 * first drops language assets whose Language is not allowed. It then takes the saved preference,
 * else the web argument, with an allowed system language replacing that when nothing is saved, and
 * finally falls back to the first allowed entry of ProjectConfig.Languages. AfterLoad parses the
 * loaded name back into a Language for Session.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CustomLocalization : Localization
{
    public ProjectConfig ProjectConfig;

    protected override string DetectLanguage()
    {
        // The config is set before any IsLanguageAllowed check in this method.
        GlobalSetup.SetProjectConfig(ProjectConfig);

        var language = string.Empty;
        var startingLanguage = string.Empty;

        // Remove forbidden languages
        var tmp = new List<TextAsset>();
        var langs = new List<TextAsset>(languages);
        foreach (var textAsset in langs)
        {
            // Each asset name must match a Language member exactly, or Enum.Parse throws and
            // detection stops.
            var textLang = (Language) Enum.Parse(typeof(Language), textAsset.name);
            if (GlobalSetup.IsLanguageAllowed(textLang))
            {
                tmp.Add(textAsset);
            }
        }

        // Used only as the default for the saved "Language" key, so a stored preference wins over
        // it.
        var str = Utils.GetWebArgument("language");
        if (str != null)
        {
            language = startingLanguage = str;
            Debug.Log("Starting language from arguments = " + startingLanguage);
        }

        // The array is replaced only after the loop, which iterates over a copy.
        languages = tmp.ToArray();

        var set = PlayerPrefs.HasKey("Language");

        language = PlayerPrefs.GetString("Language", startingLanguage);
        Debug.Log("Detected 1: " + language);
        // With no saved key, an allowed system language replaces even the web argument. A system
        // language with no Language member throws, is logged and leaves the earlier value.
        if (!set)
        {
            try
            {
                var systemLanguage = (Language) Enum.Parse(typeof(Language), Application.systemLanguage.ToString());
                Debug.Log("Current system language: " + systemLanguage);
                if (GlobalSetup.IsLanguageAllowed(systemLanguage))
                {
                    language = systemLanguage.ToString();
                    Debug.Log("Language is set to " + language);
                }
            }
            catch (Exception ex)
            {
                Debug.LogError("Exception while parsing Application.systemLanguage: " + Application.systemLanguage + " Exception: " + ex);
            }
        }

        // Applies when the name is empty, not an exact member name, or not allowed. If no
        // configured language is allowed, the invalid name is returned unchanged.
        if (language == string.Empty || !Enum.IsDefined(typeof(Language), language) || !GlobalSetup.IsLanguageAllowed((Language) Enum.Parse(typeof(Language), language)))
        {
            foreach (var lang in ProjectConfig.Languages)
            {
                if (GlobalSetup.IsLanguageAllowed(lang))
                {
                    language = lang.ToString();
                    break;
                }
            }
        }

        Debug.Log("DetectLanguage:" + language + "/" + startingLanguage);

        return language;
    }

    protected override bool AllowResourceLoad()
    {
        return SdUtils.AllowResourceLoad();
    }

    protected override void AfterLoad()
    {
        try
        {
            // A parse failure is logged through Session, and the session language is left as it
            // was.
            var lang = (Language) Enum.Parse(typeof(Language), mLanguage);
            Session.SetLanguage(lang);
        }
        catch (Exception ex)
        {
            Session.LogError(ex.ToString());
        }
    }
}
