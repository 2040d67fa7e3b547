using UnityEngine;

/// <summary>
/// Text widget of the XML-built HUD: keeps its text, size, colour and layout settings the same way
/// a UILabel does, so the HUD scripts can drive it without NGUI fonts.
/// </summary>
public class XmlLabel : MonoBehaviour {
    public string text = string.Empty;
    public int width = 100;
    public int height = 20;
    public int fontSize = 20;
    public int maxLineCount;
    public Color color = Color.white;
    public UIWidget.Pivot pivot = UIWidget.Pivot.Center;
    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;

    public float alpha {
        get { return color.a; }
        set { color = new Color(color.r, color.g, color.b, value); }
    }

    /// <summary>
    /// Width the text takes when printed, capped by the label width: the longest shown line at
    /// half the font size a character, colour codes like [ff0000] and [-] not counted.
    /// </summary>
    public float GetCurrentWidth() {
        if (string.IsNullOrEmpty(text)) return 0f;
        string[] lines = text.Split('\n');
        int shown = maxLineCount > 0 ? Mathf.Min(maxLineCount, lines.Length) : lines.Length;
        int longest = 0;
        for (int i = 0; i < shown; i++) {
            longest = Mathf.Max(longest, VisibleLength(lines[i]));
        }
        return Mathf.Min(width, longest * fontSize * 0.5f);
    }

    static int VisibleLength(string line) {
        int count = 0;
        for (int i = 0; i < line.Length; i++) {
            if (line[i] == '[') {
                int close = line.IndexOf(']', i);
                if (close > i && close - i <= 7) {
                    i = close;
                    continue;
                }
            }
            count++;
        }
        return count;
    }

    public void SetPosition(Vector2 newPos) {
        transform.localPosition = new Vector3(newPos.x, newPos.y, transform.localPosition.z);
    }
}
