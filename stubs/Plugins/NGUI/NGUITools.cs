// Stand-in for the NGUI plug-in (not the plug-in): NGUITools, NGUIMath and NGUIText, the helpers the scripts call,
// working on the engine stand-in's objects.
using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

public static class NGUITools {
    static AudioSource mSource;
    static string mClipboard = "";

    // Effects volume, kept in the player's preferences as NGUI does.
    public static float soundVolume {
        get { return PlayerPrefs.GetFloat("Sound", 1f); }
        set { PlayerPrefs.SetFloat("Sound", value); }
    }

    // There is no system clipboard here: the text is kept for the program to read back.
    public static string clipboard {
        get { return mClipboard; }
        set { mClipboard = value ?? ""; }
    }

    // One-shot sound on the scene's listener (or a kept host object), scaled by soundVolume.
    public static AudioSource PlaySound(AudioClip clip, float volume) {
        volume *= soundVolume;
        if (clip == null || volume <= 0.01f) return null;
        if (mSource == null) {
            AudioListener listener = Object.FindObjectOfType<AudioListener>();
            GameObject host = listener != null ? listener.gameObject : null;
            if (host == null) {
                host = new GameObject("_NGUI sound");
                Object.DontDestroyOnLoad(host);
            }
            mSource = host.GetComponent<AudioSource>();
            if (mSource == null) mSource = host.AddComponent<AudioSource>();
        }
        mSource.PlayOneShot(clip, volume);
        return mSource;
    }

    // A new empty child of parent, at the parent's origin and on its layer.
    public static GameObject AddChild(GameObject parent) {
        return Attach(parent, new GameObject());
    }

    // A copy of the prefab, made a child of parent at its origin and on its layer.
    public static GameObject AddChild(GameObject parent, GameObject prefab) {
        return Attach(parent, (GameObject)Object.Instantiate(prefab));
    }

    public static T AddChild<T>(GameObject parent) where T : Component {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    static GameObject Attach(GameObject parent, GameObject go) {
        if (parent != null) {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    public static T FindInParents<T>(GameObject go) where T : Component {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent) {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    // A GameObject is taken out of its parent at once, so its siblings no longer see it; it dies at the end of the frame.
    public static void Destroy(Object obj) {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static void DestroyImmediate(Object obj) {
        if (obj != null) Object.DestroyImmediate(obj);
    }

    // Activating also switches on the children when all of them are off (the old nested-active scheme NGUI keeps).
    public static void SetActive(GameObject go, bool state) {
        if (go == null) return;
        if (state) Activate(go.transform);
        else SetActiveSelf(go, false);
    }

    static void Activate(Transform t) {
        SetActiveSelf(t.gameObject, true);
        for (int i = 0; i < t.childCount; i++) {
            if (t.GetChild(i).gameObject.activeSelf) return;
        }
        for (int i = 0; i < t.childCount; i++) Activate(t.GetChild(i));
    }

    public static void SetActiveSelf(GameObject go, bool state) {
        if (go != null && go.activeSelf != state) go.SetActive(state);
    }
}

public static class NGUIMath {
    // The pivot as a fraction of the widget's size, (0,0) bottom-left to (1,1) top-right.
    public static Vector2 GetPivotOffset(UIWidget.Pivot pv) {
        Vector2 v = Vector2.zero;
        if (pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Bottom) v.x = 0.5f;
        else if (pv == UIWidget.Pivot.TopRight || pv == UIWidget.Pivot.Right || pv == UIWidget.Pivot.BottomRight) v.x = 1f;
        if (pv == UIWidget.Pivot.Left || pv == UIWidget.Pivot.Center || pv == UIWidget.Pivot.Right) v.y = 0.5f;
        else if (pv == UIWidget.Pivot.TopLeft || pv == UIWidget.Pivot.Top || pv == UIWidget.Pivot.TopRight) v.y = 1f;
        return v;
    }
}

public static class NGUIText {
    public enum Alignment { Automatic, Left, Center, Right, Justified }

    // NGUI's inline markup: [RRGGBB], [RRGGBBAA], [-], [b] [i] [u] [s] [c] [sub] [sup] and their closers, [url=...] [/url].
    internal static readonly Regex Symbol = new Regex(
        @"\[(?:[0-9a-fA-F]{6}|[0-9a-fA-F]{8}|-|/?[biusc]|/?sub|/?sup|url=[^\]]*|/url)\]", RegexOptions.Compiled);

    public static string StripSymbols(string text) {
        return text == null ? null : Symbol.Replace(text, "");
    }

    // Six hex digits at offset as an opaque colour, e.g. "F7C41A".
    public static Color ParseColor(string text, int offset = 0) {
        return new Color(Hex(text, offset) / 255f, Hex(text, offset + 2) / 255f, Hex(text, offset + 4) / 255f, 1f);
    }

    static int Hex(string text, int offset) {
        int v;
        if (text != null && offset + 2 <= text.Length
            && int.TryParse(text.Substring(offset, 2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out v)) return v;
        return 255;
    }
}
