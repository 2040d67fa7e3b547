using System;

/// <summary>
/// Language helpers for the language buttons.
/// </summary>
public static class LanguageUtils {
    /// <summary>
    /// How many real languages (not None or All) the project allows.
    /// </summary>
    public static int GetAllowedLanguagesCount() {
        int count = 0;
        foreach (Language language in Enum.GetValues(typeof(Language))) {
            if (language == Language.None || language == Language.All) continue;
            if (GlobalSetup.IsLanguageAllowed(language)) count++;
        }
        return count;
    }
}
