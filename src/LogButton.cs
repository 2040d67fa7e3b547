/*
 * Shows console log text in a label inside a clickable box that toggles between an expanded and a
 * collapsed layout. Start applies the console visibility flag, caches the label and the optional
 * background, hooks clicks to ToggleLogVisibility and registers itself on the game GUI. Because
 * showing starts true, the toggle at the end of Start leaves the log collapsed. SetLogText sizes
 * the background and the parent collider to the text plus padding, centring the collider by the
 * current layout.
 */
using UnityEngine;

public class LogButton : MonoBehaviour
{
    private XmlLabel logLabel;
    private Transform logLabelBackground;
    const int LabelPadding = 10;
    const int ShowLabelWidth = 90;
    UISprite logLabelBackgroundSprite;
    bool showing = true;
    /// <summary>
    /// Expanded: bottom-right pivot, label 10 units in from the corner, and a line limit of 0,
    /// which NGUI treats as unlimited. Collapsed: bottom-left pivot, shifted 90 units left, with
    /// the label held to LabelPadding lines.
    /// </summary>
    private void ToggleLogVisibility(GameObject go)
    {
        if (logLabel != null)
        {
            if (!showing)
            {
                logLabel.pivot = UIWidget.Pivot.BottomRight;
                if (logLabelBackgroundSprite != null)
                {
                    logLabelBackgroundSprite.pivot = UIWidget.Pivot.BottomRight;
                }
                logLabel.transform.localPosition = new Vector3(-LabelPadding, -LabelPadding, 0);
                if (logLabelBackground != null)
                {
                    logLabelBackground.localPosition = new Vector3(0, 0, 0);
                }
                logLabel.maxLineCount = 0;
                showing = true;
            }
            else
            {
                logLabel.pivot = UIWidget.Pivot.BottomLeft;
                if (logLabelBackgroundSprite != null)
                {
                    logLabelBackgroundSprite.pivot = UIWidget.Pivot.BottomLeft;
                }
                logLabel.transform.localPosition = new Vector3(-ShowLabelWidth + LabelPadding, -LabelPadding, 0);
                if (logLabelBackground != null)
                {
                    logLabelBackground.localPosition = new Vector3(-ShowLabelWidth, 0, 0);
                }
                logLabel.maxLineCount = LabelPadding;
                showing = false;
            }
        }
    }

    public void SetLogText(string message)
    {
        if (logLabel != null)
        {
            // Returning early on unchanged text skips the resize work.
            if (logLabel.text != message)
            {
                logLabel.text = message;
                // Padding goes on both sides: a 200x40 label gives a 220x60 box.
                float w = logLabel.width + LabelPadding * 2;
                float h = logLabel.height + LabelPadding * 2;
                if (logLabelBackgroundSprite != null)
                {
                    logLabelBackgroundSprite.width = (int)w;
                    logLabelBackgroundSprite.height = (int)h;
                }
                BoxCollider bc = logLabel.transform.parent.transform.GetComponent<BoxCollider>();
                if (!showing)
                {
                    // For w = 220 and h = 60, the collapsed centre is (20,-30) and the expanded
                    // centre is (-110,-30), so the box grows left from the anchor when expanded.
                    bc.center = new Vector2(w / 2 - ShowLabelWidth, -h/2);
                }
                else
                {
                    bc.center = new Vector2(-w/2, -h/2);
                }
                bc.size = new Vector2(w, h);
            }
        }
    }

    private void Start ()
    {
        // UpdateVisibility is public so callers can reapply GameLogic.NeedConsole later.
        UpdateVisibility();

        logLabel = transform.FindChild("Label").GetComponent<XmlLabel>();
        logLabelBackground = transform.FindChild("Background");
        if (logLabelBackground != null)
        {
            logLabelBackgroundSprite = logLabelBackground.GetComponent<UISprite>();
        }
        UIEventListener.Get(transform.gameObject).onClick = ToggleLogVisibility;
        The.gameLogic.gui.logButton = this;
        ToggleLogVisibility(this.gameObject);
    }
    public void UpdateVisibility()
    {
        NGUITools.SetActive(this.gameObject, GameLogic.NeedConsole);
    }
}
