using UnityEngine;

/// <summary>
/// Counts a number on a label (UILabel, XmlLabel or uGUI Text) from its current value to a target,
/// printed with the format ("{0}" by default).
/// </summary>
public class TweenLabelText : UITweener {
    public float from;
    public float to;
    public string format;

    protected override void OnUpdate(float factor, bool isFinished) {
        int shown = Mathf.RoundToInt(from * (1f - factor) + to * factor);
        string text = string.IsNullOrEmpty(format) ? shown.ToString() : string.Format(format, shown);
        UILabel label = GetComponent<UILabel>();
        if (label != null) {
            label.text = text;
            return;
        }
        XmlLabel xmlLabel = GetComponent<XmlLabel>();
        if (xmlLabel != null) {
            xmlLabel.text = text;
            return;
        }
        UnityEngine.UI.Text uText = GetComponent<UnityEngine.UI.Text>();
        if (uText != null) uText.text = text;
    }

    /// <summary>
    /// The start is the number the label shows now (digits only, so "1,250" starts at 1250); a
    /// label without digits starts at 0.
    /// </summary>
    public static TweenLabelText Begin(GameObject go, float duration, int newValue) {
        TweenLabelText comp = UITweener.Begin<TweenLabelText>(go, duration);
        comp.from = ParseShown(go);
        comp.to = newValue;
        if (duration <= 0f) comp.Sample(1f, true);
        return comp;
    }

    static float ParseShown(GameObject go) {
        string text = null;
        UILabel label = go.GetComponent<UILabel>();
        if (label != null) text = label.text;
        else {
            XmlLabel xmlLabel = go.GetComponent<XmlLabel>();
            if (xmlLabel != null) text = xmlLabel.text;
            else {
                UnityEngine.UI.Text uText = go.GetComponent<UnityEngine.UI.Text>();
                if (uText != null) text = uText.text;
            }
        }
        if (string.IsNullOrEmpty(text)) return 0f;
        long number = 0;
        bool any = false;
        foreach (char c in text) {
            if (c >= '0' && c <= '9') {
                number = number * 10 + (c - '0');
                any = true;
            } else if (any && c != ',' && c != ' ' && c != '.') {
                break;
            }
        }
        if (text.TrimStart().StartsWith("-")) number = -number;
        return number;
    }
}
