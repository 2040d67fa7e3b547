using UnityEngine;

/// <summary>
/// A text value (address, port, server name) in an input field, kept in a player pref.
/// </summary>
public class StringValueSelector : MonoBehaviour {
    public UIInput input;

    PrefsString prefsData;

    public void SetPrefsKey(string key, string defaultValue) {
        prefsData = new PrefsString(key, defaultValue);
        if (input != null) input.value = prefsData;
    }

    public string GetValue() {
        if (input != null && prefsData != null && input.value != (string)prefsData) {
            prefsData.SetValue(input.value);
        }
        return prefsData != null ? (string)prefsData : (input != null ? input.value : string.Empty);
    }
}
