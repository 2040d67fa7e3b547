using UnityEngine;

/// <summary>
/// Keeps a background sprite fitted around the text of the label on the same object.
/// </summary>
public class LabelSizeListener : MonoBehaviour {
    public UISprite background;
    public int paddingX = 20;
    public int paddingY = 8;

    /// <summary>
    /// Fits the background to the label's current text.
    /// </summary>
    public void SetSize() {
        UILabel label = GetComponent<UILabel>();
        if (label == null || background == null) return;
        SetButtonSize(background, label, paddingX, paddingY);
    }

    /// <summary>
    /// The back sprite becomes the printed text's size plus the paddings.
    /// </summary>
    public static void SetButtonSize(UISprite back, UILabel label, int paddingX, int paddingY) {
        int textWidth = PrintedWidth(label);
        back.width = textWidth + paddingX;
        back.height = label.height + paddingY;
    }

    /// <summary>
    /// Width of the text when printed, at about half the line height a character (colour codes
    /// like [ff0000] and [-] not counted), at most the label's width.
    /// </summary>
    static int PrintedWidth(UILabel label) {
        string text = label.text ?? string.Empty;
        int longest = 0;
        foreach (string line in text.Split('\n')) {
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
            longest = Mathf.Max(longest, count);
        }
        int lineHeight = label.height / Mathf.Max(1, text.Split('\n').Length);
        return Mathf.Min(label.width, Mathf.RoundToInt(longest * lineHeight * 0.5f));
    }
}
