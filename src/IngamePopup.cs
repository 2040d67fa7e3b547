using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every popup window: opening with a short grow-and-fade animation in front of the popups
/// already open, closing (hidden when persistent, destroyed otherwise), the back key, and the
/// hooks the popups override. The popups shown at any time are tracked, so the menus and the
/// battle know when a popup is up.
/// </summary>
public class IngamePopup : MonoBehaviour {
    static readonly List<IngamePopup> shownPopups = new List<IngamePopup>();

    const float OpenTime = 0.2f;
    const float CloseTime = 0.2f;
    const float SlowHideTime = 0.5f;
    // Each open popup draws 10 panel depths above the one opened before it.
    const int DepthStep = 10;
    const int BaseDepth = 100;

    public CloseButton CloseButton;
    public CloseCross CloseCross;

    /// <summary>
    /// A persistent popup is only hidden by Close, so it can be opened again.
    /// </summary>
    public bool persistent;

    /// <summary>
    /// Runs once each time the popup closes.
    /// </summary>
    public Action onClose;

    /// <summary>
    /// The back key clicks this object instead of closing the popup.
    /// </summary>
    [NonSerialized]
    internal GameObject onEscButton;

    /// <summary>
    /// Panels below the popup that fade with it (NGUI panels don't take their parent's alpha).
    /// </summary>
    internal List<UIPanel> panels = new List<UIPanel>();

    internal SessionPlayer currentPlayer;

    bool manualStartDone;
    bool closed = true;
    int depth;

    /// <summary>
    /// The height the popup slides to while closing, relative to where it stands.
    /// </summary>
    public virtual float ShowHidePositionClose {
        get { return 0f; }
    }

    public static bool PopupsShown() {
        shownPopups.RemoveAll(p => p == null);
        return shownPopups.Count > 0;
    }

    protected virtual void ManualAwake() {
    }

    protected virtual void ManualStart() {
    }

    protected virtual void ManualUpdate() {
    }

    protected virtual void ManualOnDestroy() {
    }

    protected virtual void BeforeStartAnimation() {
    }

    protected virtual void AfterStartAnimation() {
    }

    protected virtual void BeforeClose() {
    }

    void Awake() {
        currentPlayer = Session.sessionPlayer;
        ManualAwake();
    }

    void Start() {
        RunManualStart();
    }

    void RunManualStart() {
        if (manualStartDone) return;
        manualStartDone = true;
        ManualStart();
    }

    void Update() {
        // A closing popup only finishes its fade.
        if (closed) return;
        if (IsTopPopup() && Utils.BackButtonWasPressed()) {
            if (onEscButton != null) {
                UIEventListener listener = onEscButton.GetComponent<UIEventListener>();
                if (listener != null && listener.onClick != null) listener.onClick(onEscButton);
                else onEscButton.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
            } else {
                Close();
            }
        }
        ManualUpdate();
    }

    void OnDestroy() {
        shownPopups.Remove(this);
        ManualOnDestroy();
    }

    bool IsTopPopup() {
        PopupsShown();
        return shownPopups.Count > 0 && shownPopups[shownPopups.Count - 1] == this;
    }

    public bool IsActive() {
        return !closed && gameObject.activeSelf;
    }

    /// <summary>
    /// Opens the popup: ManualStart on the first opening, then in front of the open popups with the
    /// default animation.
    /// </summary>
    public void StartAnimation() {
        PrepareDepth(false);
        StartDefaultAnimation();
    }

    /// <summary>
    /// Shows the popup in front of the popups already open. The popup is moved to the centre unless
    /// it places itself (customPosition).
    /// </summary>
    public void PrepareDepth(bool customPosition) {
        NGUITools.SetActive(gameObject, true);
        RunManualStart();
        closed = false;
        shownPopups.Remove(this);
        shownPopups.Add(this);
        depth = BaseDepth + DepthStep * shownPopups.Count;
        if (!customPosition) {
            transform.localPosition = new Vector3(0f, 0f, transform.localPosition.z);
        }
        ApplyDepth(transform);
        foreach (UIPanel panel in panels) {
            if (panel != null) panel.alpha = 1f;
        }
    }

    /// <summary>
    /// Puts the panels of a part of the popup (added after it opened) at the popup's depth, in
    /// their order below it.
    /// </summary>
    public void ApplyDepth(Transform part) {
        int i = 0;
        foreach (UIPanel panel in part.GetComponentsInChildren<UIPanel>(true)) {
            panel.depth = depth + i;
            i++;
        }
    }

    /// <summary>
    /// The popup grows from 80% and fades in; AfterStartAnimation runs when it stands.
    /// </summary>
    public void StartDefaultAnimation() {
        BeforeStartAnimation();
        Vector3 fullSize = Vector3.one;
        TweenScale scale = TweenScale.Begin(gameObject, OpenTime, fullSize);
        scale.from = fullSize * 0.8f;
        scale.method = UITweener.Method.EaseOut;
        TweenAlpha alpha = TweenAlpha.Begin(gameObject, OpenTime, 1f);
        alpha.from = 0f;
        foreach (UIPanel panel in panels) {
            if (panel != null) TweenAlpha.Begin(panel.gameObject, OpenTime, 1f).from = 0f;
        }
        EventDelegate.Set(scale.onFinished, () => {
            if (!closed) AfterStartAnimation();
        }, true);
    }

    /// <summary>
    /// Closes the popup; a second call does nothing. onClose runs at once, and the popup slides by
    /// ShowHidePositionClose and fades before it is hidden (persistent) or destroyed.
    /// </summary>
    public void Close() {
        if (closed) return;
        closed = true;
        BeforeClose();
        shownPopups.Remove(this);
        if (onClose != null) onClose();
        if (!gameObject.activeInHierarchy) {
            Finish();
            return;
        }
        Vector3 position = transform.localPosition;
        TweenPosition.Begin(gameObject, CloseTime, position + new Vector3(0f, ShowHidePositionClose, 0f)).from = position;
        TweenAlpha fade = FadeOut(CloseTime);
        EventDelegate.Set(fade.onFinished, () => {
            transform.localPosition = position;
            Finish();
        }, true);
    }

    void Finish() {
        // Reopened meanwhile: stays.
        if (!closed) return;
        if (persistent) {
            NGUITools.SetActive(gameObject, false);
        } else {
            NGUITools.Destroy(gameObject);
        }
    }

    /// <summary>
    /// Fades the popup out and blocks its buttons without closing it; a later Close or
    /// StartAnimation ends that state.
    /// </summary>
    public void SlowHide() {
        DisableButtons();
        FadeOut(SlowHideTime);
    }

    TweenAlpha FadeOut(float time) {
        foreach (UIPanel panel in panels) {
            if (panel != null) TweenAlpha.Begin(panel.gameObject, time, 0f);
        }
        return TweenAlpha.Begin(gameObject, time, 0f);
    }

    public void DisableButtons() {
        UIUtils.SetEnabled(transform, false);
    }

    public void EnableButtons() {
        UIUtils.SetEnabled(transform, true);
    }
}
