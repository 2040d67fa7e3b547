// Stand-in for the NGUI plug-in (not the plug-in): the controls (buttons, toggles, sliders, inputs, popup lists, text
// lists, scroll views, tables, tooltip, cursor) and UICamera's selection. A click is the OnClick message sent to the
// button's GameObject; value changes call the control's onChange handlers with `current` set.
using System.Collections.Generic;
using UnityEngine;

public class UIWidgetContainer : MonoBehaviour {
}

public class UIButtonColor : UIWidgetContainer {
    public enum State { Normal, Hover, Pressed, Disabled }

    [SerializeField] GameObject mTweenTarget;
    public Color hover = new Color(225f / 255f, 200f / 255f, 150f / 255f, 1f);
    public Color pressed = new Color(183f / 255f, 163f / 255f, 123f / 255f, 1f);
    public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
    public float duration = 0.2f;

    protected State mState = State.Normal;
    protected bool mInitDone;
    Color mDefaultColor;

    // The object whose widget changes colour; the button's own object unless set.
    public GameObject tweenTarget {
        get { return mTweenTarget != null ? mTweenTarget : gameObject; }
        set { mTweenTarget = value; }
    }

    // The colour of the normal state, read from the target's widget the first time it is needed.
    public Color defaultColor {
        get { if (!mInitDone) OnInit(); return mDefaultColor; }
        set {
            if (!mInitDone) OnInit();
            mDefaultColor = value;
            if (mState == State.Normal) SetState(State.Normal, true);
        }
    }

    public virtual bool isEnabled { get { return enabled; } set { enabled = value; } }

    protected virtual void OnInit() {
        mInitDone = true;
        UIWidget w = tweenTarget.GetComponent<UIWidget>();
        mDefaultColor = w != null ? w.color : Color.white;
    }

    public virtual void OnHover(bool isOver) {
        if (isEnabled) SetState(isOver ? State.Hover : State.Normal, false);
    }

    // Fades the target's widget to the colour of the state (at once when instant).
    public virtual void SetState(State state, bool instant) {
        if (!mInitDone) OnInit();
        mState = state;
        GameObject target = tweenTarget;
        if (target.GetComponent<UIWidget>() == null) return;
        Color c = state == State.Hover ? hover : state == State.Pressed ? pressed : state == State.Disabled ? disabledColor : mDefaultColor;
        TweenColor tc = TweenColor.Begin(target, instant ? 0f : duration, c);
        if (instant) tc.enabled = false;
    }
}

public class UIButton : UIButtonColor {
    public List<EventDelegate> onClick = new List<EventDelegate>();
    public string hoverSprite;
    [SerializeField] string mNormalSprite;
    [SerializeField] bool mIsEnabled = true;
    UISprite mSprite;

    public override bool isEnabled {
        get { return enabled && mIsEnabled; }
        set {
            if (isEnabled == value) return;
            mIsEnabled = value;
            SetState(value ? State.Normal : State.Disabled, false);
        }
    }

    public void SetEnabled(bool value) { isEnabled = value; }

    // The sprite shown in the normal state (by default the target sprite's own).
    public string normalSprite {
        get { if (!mInitDone) OnInit(); return mNormalSprite; }
        set {
            if (!mInitDone) OnInit();
            mNormalSprite = value;
            if (mState == State.Normal) SetSprite(value);
        }
    }

    protected override void OnInit() {
        base.OnInit();
        mSprite = tweenTarget.GetComponent<UISprite>();
        if (mSprite != null && string.IsNullOrEmpty(mNormalSprite)) mNormalSprite = mSprite.spriteName;
    }

    public override void SetState(State state, bool instant) {
        base.SetState(state, instant);
        SetSprite(state == State.Hover && !string.IsNullOrEmpty(hoverSprite) ? hoverSprite : mNormalSprite);
    }

    void SetSprite(string sp) {
        if (mSprite != null && !string.IsNullOrEmpty(sp)) mSprite.spriteName = sp;
    }

    void OnClick() {
        if (isEnabled) EventDelegate.Execute(onClick);
    }
}

// Grows its target while hovered.
public class UIButtonScale : MonoBehaviour {
    public Transform tweenTarget;
    public Vector3 hover = new Vector3(1.1f, 1.1f, 1.1f);
    public float duration = 0.2f;
    Vector3 mScale;
    bool mStarted;

    public void OnHover(bool isOver) {
        if (!enabled) return;
        if (tweenTarget == null) tweenTarget = transform;
        if (!mStarted) {
            mStarted = true;
            mScale = tweenTarget.localScale;
        }
        TweenScale.Begin(tweenTarget.gameObject, duration, isOver ? Vector3.Scale(mScale, hover) : mScale).method = UITweener.Method.EaseInOut;
    }
}

// On a click, sends its function to the target's scripts (its own object's unless set) with the clicked object.
public class UIButtonMessage : MonoBehaviour {
    public GameObject target;
    public string functionName;

    void OnClick() {
        (target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
    }
}

// Swaps its sprite with the pointer's state; with no pointer here it only keeps its enabled state.
public class UIImageButton : MonoBehaviour {
}

public class UIToggle : UIWidgetContainer {
    public static UIToggle current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] bool mIsActive;

    public bool value {
        get { return mIsActive; }
        set {
            if (mIsActive == value) return;
            mIsActive = value;
            UIToggle before = current;
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = before; }
        }
    }

    // A click flips the value.
    void OnClick() {
        if (enabled) value = !value;
    }
}

public class UIProgressBar : UIWidgetContainer {
    public static UIProgressBar current;
    public List<EventDelegate> onChange = new List<EventDelegate>();
    // More than 1: the value snaps to that many evenly spaced steps.
    public int numberOfSteps;
    [SerializeField] float mValue = 1f;

    public float value {
        get { return numberOfSteps > 1 ? Mathf.Round(mValue * (numberOfSteps - 1)) / (numberOfSteps - 1) : mValue; }
        set {
            float before = this.value;
            mValue = Mathf.Clamp01(value);
            if (before == this.value || current == this) return;
            UIProgressBar old = current;
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = old; }
        }
    }
}

public class UISlider : UIProgressBar {
}

public class UIScrollBar : UISlider {
}

[RequireComponent(typeof(UIPanel))]
public class UIScrollView : MonoBehaviour {
    public UIProgressBar verticalScrollBar;

    // Back to the top of the contents.
    public void ResetPosition() {
        if (verticalScrollBar != null) verticalScrollBar.value = 0f;
    }

    // Moves the contents to where the scroll bar points; placing them on screen is drawing work, not done here.
    public void OnScrollBar() { }
}

public class UIDragScrollView : MonoBehaviour {
    public UIScrollView scrollView;
}

// Lays its active children out in one column, top down, each as tall as its widget.
public class UITable : UIWidgetContainer {
    public void Reposition() {
        float y = 0f;
        foreach (Transform child in transform) {
            if (!child.gameObject.activeSelf) continue;
            child.localPosition = new Vector3(0f, -y, child.localPosition.z);
            UIWidget w = child.GetComponentInChildren<UIWidget>();
            y += w != null ? w.height : 0f;
        }
    }
}

public class UIInput : MonoBehaviour {
    public static UIInput current;
    public UILabel label;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mValue = "";

    void Awake() {
        if (label == null) label = GetComponentInChildren<UILabel>();
    }

    public string value {
        get { return mValue; }
        set {
            value = value ?? "";
            if (mValue == value) return;
            mValue = value;
            if (label != null) label.text = value;
            Notify(onChange);
        }
    }

    // Selected = the object UICamera has selected (typing goes there).
    public bool isSelected {
        get { return UICamera.selectedObject == gameObject; }
        set {
            if (value) UICamera.selectedObject = gameObject;
            else if (isSelected) UICamera.selectedObject = null;
        }
    }

    // Enter, pressed while it is selected, submits the text.
    void Update() {
        if (isSelected && Input.GetKeyDown(KeyCode.Return)) Submit();
    }

    // The player confirmed the text (Enter): the onSubmit handlers run.
    public void Submit() { Notify(onSubmit); }

    void Notify(List<EventDelegate> list) {
        UIInput before = current;
        current = this;
        try { EventDelegate.Execute(list); } finally { current = before; }
    }
}

public class UIPopupList : UIWidgetContainer {
    public static UIPopupList current;
    public List<string> items = new List<string>();
    public List<EventDelegate> onChange = new List<EventDelegate>();
    [SerializeField] string mSelectedItem;

    public string value {
        get { return mSelectedItem; }
        set {
            if (mSelectedItem == value) return;
            mSelectedItem = value;
            if (value == null) return;
            UIPopupList before = current;
            current = this;
            try { EventDelegate.Execute(onChange); } finally { current = before; }
        }
    }
}

// Keeps the last paragraphHistory paragraphs and shows them, one a line, on its label.
public class UITextList : MonoBehaviour {
    public UILabel textLabel;
    public int paragraphHistory = 100;
    readonly List<string> mParagraphs = new List<string>();

    public void Add(string text) {
        mParagraphs.Add(text ?? "");
        while (mParagraphs.Count > paragraphHistory && mParagraphs.Count > 0) mParagraphs.RemoveAt(0);
        if (textLabel == null) textLabel = GetComponent<UILabel>();
        if (textLabel != null) textLabel.text = string.Join("\n", mParagraphs.ToArray());
    }
}

public class UITooltip : MonoBehaviour {
    static UITooltip mInstance;
    public UILabel text;

    void Awake() { mInstance = this; }
    void OnDestroy() { if (mInstance == this) mInstance = null; }

    // Shows the text, or hides the tooltip for null/empty.
    public static void ShowText(string tooltipText) {
        if (mInstance == null || mInstance.text == null) return;
        bool show = !string.IsNullOrEmpty(tooltipText);
        mInstance.text.text = show ? tooltipText : "";
        mInstance.text.alpha = show ? 1f : 0f;
    }
}

public class UICursor : MonoBehaviour {
    static UICursor mInstance;
    UISprite mSprite;

    void Awake() {
        mInstance = this;
        mSprite = GetComponentInChildren<UISprite>();
    }

    void OnDestroy() { if (mInstance == this) mInstance = null; }

    // Shows the named sprite at the pointer, or nothing for null.
    public static void Set(string sprite) {
        if (mInstance == null || mInstance.mSprite == null) return;
        mInstance.mSprite.spriteName = sprite;
        mInstance.mSprite.enabled = !string.IsNullOrEmpty(sprite);
    }
}

public class UICamera : MonoBehaviour {
    static GameObject mSelected;

    // The object that has the keyboard focus; it and the one losing it get the OnSelect message.
    public static GameObject selectedObject {
        get { return mSelected; }
        set {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) old.SendMessage("OnSelect", false, SendMessageOptions.DontRequireReceiver);
            if (value != null) value.SendMessage("OnSelect", true, SendMessageOptions.DontRequireReceiver);
        }
    }
}
