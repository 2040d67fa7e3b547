/*
 * Caches one PlayerPrefs string whose key has the client uid appended, or "dev" when no
 * integration service exists. SetValue writes and saves only when the new value differs.
 */
using UnityEngine;

public class PrefsString
{
    private string value;
    private string key;

    public PrefsString(string key, string defaultValue)
    {
        this.key = string.Format("{0}{1}", key, Session.IntegrationServiceExists() ? Session.IntegrationService.GetClientUid() : "dev");
        value = PlayerPrefs.GetString(this.key, defaultValue);
    }

    public static implicit operator string(PrefsString x)
    {
        return x.value;
    }

    public void SetValue(string newValue)
    {
        if (value != newValue)
        {
            value = newValue;
            PlayerPrefs.SetString(key, value);
            PlayerPrefs.Save();
        }
    }

    public override string ToString()
    {
        return value;
    }
}
