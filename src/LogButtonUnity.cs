/*
 * Shows console log text in a Unity UI Text that toggles between an expanded and a collapsed
 * placement. Only the pivot and position change; there is no line limit and the background does
 * not move. Start applies the console visibility flag, caches the label and the optional NGUI
 * background, then toggles once; since showing starts true, it begins collapsed. No click handler
 * is hooked here, so ToggleLogVisibility is public for outside callers. SetLogText resizes the
 * background and the parent collider, skipping the collider when there is none.
 */
using UnityEngine;
using UnityEngine.UI;

public class LogButtonUnity : MonoBehaviour
{
    private Text logLabel;
    private Transform logLabelBackground;
    const int LabelPadding = 10;
    const int ShowLabelWidth = 90;
    UISprite logLabelBackgroundSprite;
    bool showing = true;
    public void ToggleLogVisibility()
    {
        if (logLabel != null)
        {
            if (!showing)
            {
                UnityUIUtils.SetPivot(logLabel, UIWidget.Pivot.BottomRight);

                logLabel.transform.localPosition = new Vector3(-LabelPadding, -LabelPadding, 0);
                showing = true;
            }
            else
            {
                UnityUIUtils.SetPivot(logLabel, UIWidget.Pivot.BottomLeft);

                logLabel.transform.localPosition = new Vector3(-ShowLabelWidth + LabelPadding, -LabelPadding, 0);
                showing = false;
            }
        }
    }

    public void SetLogText(string message)
    {
        if (logLabel != null)
        {
            if (logLabel.text != message)
            {
                logLabel.text = message;
                // Size comes from the RectTransform's sizeDelta, not from measured text: a 200x40
                // rect gives a 220x60 box.
                float w = logLabel.rectTransform.sizeDelta.x + LabelPadding * 2;
                float h = logLabel.rectTransform.sizeDelta.y + LabelPadding * 2;
                if (logLabelBackgroundSprite != null)
                {
                    logLabelBackgroundSprite.width = (int)w;
                    logLabelBackgroundSprite.height = (int)h;
                }
                BoxCollider bc = logLabel.transform.parent.transform.GetComponent<BoxCollider>();
                if (bc != null)
                {
                    if (!showing)
                    {
                        // Collapsed centre for w = 220 and h = 60 is (20,-30); expanded is
                        // (-110,-30).
                        bc.center = new Vector2(w / 2 - ShowLabelWidth, -h / 2);
                    }
                    else
                    {
                        bc.center = new Vector2(-w / 2, -h / 2);
                    }
                    bc.size = new Vector2(w, h);
                }
            }
        }
    }

    private void Start()
    {
        UpdateVisibility();

        logLabel = transform.FindChild("Label").GetComponent<Text>();
        logLabelBackground = transform.FindChild("Background");
        if (logLabelBackground != null)
        {
            logLabelBackgroundSprite = logLabelBackground.GetComponent<UISprite>();
        }
        ToggleLogVisibility();
    }
    public void UpdateVisibility()
    {
        NGUITools.SetActive(this.gameObject, GameLogic.NeedConsole);
    }
}
