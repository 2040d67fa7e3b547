using UnityEngine;

/// <summary>
/// The player's name in an input field, kept in a player pref (the device name at first).
/// </summary>
public class NameSelector : MonoBehaviour {
    public UIInput input;

    PrefsString prefsData;

    public void SetPrefsKey(string key) {
        prefsData = new PrefsString(key, Utils.GetDeviceName());
        if (input != null) input.value = prefsData;
    }

    public string GetName() {
        if (input != null && prefsData != null && input.value != (string)prefsData) {
            prefsData.SetValue(input.value);
        }
        return prefsData != null ? (string)prefsData : (input != null ? input.value : string.Empty);
    }
}
