// Stand-in for the NGUI plug-in (not the plug-in): Localization (the current language and its `key = value` texts,
// read from the language TextAssets it is given or from Resources), UILocalize and LanguageSelection.
using System.Collections.Generic;
using UnityEngine;

public class Localization : MonoBehaviour {
    const string DefaultLanguage = "English";
    static Localization mInstance;
    static bool mMadeHere;

    // The language files; each TextAsset is named after its language.
    public TextAsset[] languages;
    protected string mLanguage;
    readonly Dictionary<string, string> mDictionary = new Dictionary<string, string>();

    // The live instance; a plain one is made (and kept across scenes) when the scene holds none, and gives way to the
    // scene's own Localization when that one wakes up.
    public static Localization instance {
        get {
            if (mInstance == null) {
                mInstance = Object.FindObjectOfType<Localization>();
                if (mInstance == null) {
                    mInstance = new GameObject("_Localization").AddComponent<Localization>();
                    mMadeHere = true;
                }
            }
            return mInstance;
        }
    }

    // The current language; setting it loads that language's texts and tells every UILocalize.
    public static string language {
        get { Localization loc = instance; return loc != null ? loc.mLanguage : null; }
        set { Localization loc = instance; if (loc != null) loc.Load(value); }
    }

    // The text of key in the current language, or the key itself when there is none.
    public static string Get(string key) {
        if (key == null) return null;
        string val;
        if (mInstance != null && mInstance.mDictionary.TryGetValue(key, out val)) return val;
        return key;
    }

    protected virtual bool AllowResourceLoad() { return true; }

    // The saved choice, else the first language file's, else English.
    protected virtual string DetectLanguage() {
        string first = languages != null && languages.Length > 0 && languages[0] != null ? languages[0].name : DefaultLanguage;
        return PlayerPrefs.GetString("Language", first);
    }

    // Called after each language has been loaded.
    protected virtual void AfterLoad() { }

    void Awake() {
        if (mInstance != null && mInstance != this) {
            if (!mMadeHere) {
                Destroy(gameObject);
                return;
            }
            Destroy(mInstance.gameObject);
        }
        mInstance = this;
        mMadeHere = false;
        DontDestroyOnLoad(gameObject);
        Load(DetectLanguage());
    }

    void OnDestroy() { if (mInstance == this) mInstance = null; }

    void Load(string lang) {
        if (string.IsNullOrEmpty(lang)) return;
        TextAsset asset = null;
        if (languages != null) {
            foreach (TextAsset a in languages) {
                if (a != null && a.name == lang) { asset = a; break; }
            }
        }
        if (asset == null && AllowResourceLoad()) asset = Resources.Load<TextAsset>(lang);
        // Without its file the language is still taken; every key then answers itself.
        if (asset == null) Debug.LogWarning("Localization: no texts for language " + lang);
        mDictionary.Clear();
        if (asset != null) Read(asset.text, mDictionary);
        mLanguage = lang;
        PlayerPrefs.SetString("Language", lang);
        AfterLoad();
        foreach (Object o in Object.FindObjectsOfType(typeof(UILocalize))) ((UILocalize)o).OnLocalize();
    }

    // `key = value` lines; blank lines and // comments are skipped, and \n in a value is a line break.
    static void Read(string text, Dictionary<string, string> dict) {
        if (string.IsNullOrEmpty(text)) return;
        foreach (string raw in text.Split('\n')) {
            string line = raw.Trim();
            if (line.Length == 0 || line.StartsWith("//")) continue;
            int eq = line.IndexOf('=');
            if (eq <= 0) continue;
            string key = line.Substring(0, eq).Trim();
            dict[key] = line.Substring(eq + 1).Trim().Replace("\\n", "\n");
        }
    }
}

// Sets its UILabel's text to the text of key, on start and whenever the language changes.
public class UILocalize : MonoBehaviour {
    public string key;
    bool mStarted;

    void Start() {
        mStarted = true;
        OnLocalize();
    }

    void OnEnable() { if (mStarted) OnLocalize(); }

    internal void OnLocalize() {
        UILabel label = GetComponent<UILabel>();
        if (label == null) return;
        // With no key the label's own text is the key.
        if (string.IsNullOrEmpty(key)) key = label.text;
        if (!string.IsNullOrEmpty(key)) label.text = Localization.Get(key);
    }
}

// Fills the popup list on its object with the language files' names, shows the current one, and switches the language
// when another is picked.
public class LanguageSelection : MonoBehaviour {
    protected UIPopupList mList;

    public void UpdateList() {
        if (mList == null) mList = GetComponent<UIPopupList>();
        if (mList == null) return;
        Localization loc = Localization.instance;
        mList.items.Clear();
        if (loc != null && loc.languages != null) {
            foreach (TextAsset asset in loc.languages) {
                if (asset != null) mList.items.Add(asset.name);
            }
        }
        mList.value = Localization.language;
        EventDelegate.Add(mList.onChange, OnChange);
    }

    void OnChange() {
        if (UIPopupList.current != null) Localization.language = UIPopupList.current.value;
    }
}
