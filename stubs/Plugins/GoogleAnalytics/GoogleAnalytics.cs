// Stand-in for the Google Analytics plug-in (not the plug-in): `instance` is null until the component is created;
// nothing is sent anywhere.
using UnityEngine;

public class GoogleAnalytics : MonoBehaviour
{
    public static GoogleAnalytics instance;

    void Awake() {
        instance = this;
    }

    void OnDestroy() {
        if (instance == this) instance = null;
    }

    // Analytics is a service not rebuilt: the screen view goes nowhere.
    public void LogScreen(string screen) {
    }
}
