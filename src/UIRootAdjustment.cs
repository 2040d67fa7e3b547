using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the UIRoot it sits on as high, in UI units, as the screen at the current resize factor,
/// so its widgets keep their pixel size. All of them adjust on OnResize.
/// </summary>
public class UIRootAdjustment : MonoBehaviour {
    static readonly List<UIRootAdjustment> all = new List<UIRootAdjustment>();

    void OnEnable() {
        all.Add(this);
        Adjust();
    }

    void OnDisable() {
        all.Remove(this);
    }

    void Adjust() {
        UIRoot root = GetComponent<UIRoot>();
        if (root != null && Screen.height > 0) {
            root.manualHeight = Mathf.RoundToInt(Screen.height / GuiBase.resizeKoef);
        }
    }

    public static void OnResize() {
        foreach (UIRootAdjustment adjustment in all.ToArray()) {
            adjustment.Adjust();
        }
    }
}
