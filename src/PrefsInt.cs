/*
 * Caches one integer stored in PlayerPrefs under the given key with the client uid appended.
 * SetValue writes and saves only when the new value differs.
 */
using UnityEngine;

public class PrefsInt
{
    private int value;
    private string key;

    public PrefsInt(string key, int defaultValue)
    {
        this.key = string.Format("{0}{1}", key, Session.IntegrationService.GetClientUid());
        value = PlayerPrefs.GetInt(this.key, defaultValue);
    }

    public static implicit operator int(PrefsInt x)
    {
        return x.value;
    }

    public void SetValue(int newValue)
    {
        if (value != newValue)
        {
            value = newValue;
            PlayerPrefs.SetInt(key, value);
            PlayerPrefs.Save();
        }
    }
}
