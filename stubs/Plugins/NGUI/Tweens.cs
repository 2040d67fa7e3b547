// Stand-in for the NGUI plug-in (not the plug-in): UITweener and the Tween* components, which move a value from `from`
// to `to` over `duration` seconds after `delay` in the player loop (on the loop's unscaled time, as NGUI tweens ignore
// the time scale) and then call
// their onFinished handlers; plus TypewriterEffect and IgnoreTimeScale.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour {
    public enum Method { Linear, EaseIn, EaseOut, EaseInOut, BounceIn, BounceOut }
    public enum Style { Once, Loop, PingPong }

    // The tween whose onFinished handlers are running.
    public static UITweener current;

    public Method method = Method.Linear;
    public Style style = Style.Once;
    public float delay;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    bool mStarted;
    float mDelayLeft;
    float mDuration;
    float mAmountPerDelta = 1000f;
    float mFactor;

    // Change of the factor per second; its sign is the direction.
    public float amountPerDelta {
        get {
            if (mDuration != duration) {
                mDuration = duration;
                mAmountPerDelta = Mathf.Abs(duration > 0f ? 1f / duration : 1000f) * Mathf.Sign(mAmountPerDelta);
            }
            return mAmountPerDelta;
        }
    }

    // Where the tween is between from (0) and to (1).
    public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

    void Update() {
        float delta = Time.unscaledDeltaTime;
        if (!mStarted) {
            mStarted = true;
            mDelayLeft = delay;
        }
        if (mDelayLeft > 0f) {
            mDelayLeft -= delta;
            if (mDelayLeft > 0f) return;
            delta = -mDelayLeft;
        }

        mFactor += amountPerDelta * delta;
        if (style == Style.Loop) {
            if (mFactor > 1f) mFactor -= Mathf.Floor(mFactor);
        } else if (style == Style.PingPong) {
            if (mFactor > 1f) {
                mFactor = 1f - (mFactor - Mathf.Floor(mFactor));
                mAmountPerDelta = -mAmountPerDelta;
            } else if (mFactor < 0f) {
                mFactor = -mFactor;
                mFactor -= Mathf.Floor(mFactor);
                mAmountPerDelta = -mAmountPerDelta;
            }
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f || mFactor < 0f)) {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            Finish();
        } else {
            Sample(mFactor, false);
        }
    }

    // Runs the onFinished handlers once; handlers that set new ones (or start this tween again) go to a fresh list,
    // and the handlers that are not one-shot stay.
    void Finish() {
        if (current == this) return;
        UITweener before = current;
        current = this;
        List<EventDelegate> running = onFinished;
        onFinished = new List<EventDelegate>();
        try {
            EventDelegate.Execute(running);
        } finally {
            if (running != null) {
                foreach (EventDelegate d in running) {
                    if (!d.oneShot && !onFinished.Contains(d)) onFinished.Add(d);
                }
            }
            current = before;
        }
    }

    // Applies the eased factor through OnUpdate.
    public void Sample(float factor, bool isFinished) {
        float val = Mathf.Clamp01(factor);
        switch (method) {
            case Method.EaseIn: val = 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - val)); break;
            case Method.EaseOut: val = Mathf.Sin(0.5f * Mathf.PI * val); break;
            case Method.EaseInOut: val = val - Mathf.Sin(val * 2f * Mathf.PI) / (2f * Mathf.PI); break;
            case Method.BounceIn: val = Bounce(val); break;
            case Method.BounceOut: val = 1f - Bounce(1f - val); break;
        }
        OnUpdate(val, isFinished);
    }

    // Three shrinking bounces that land at 1.
    static float Bounce(float t) {
        if (t < 1f / 2.75f) return 7.5625f * t * t;
        if (t < 2f / 2.75f) { t -= 1.5f / 2.75f; return 7.5625f * t * t + 0.75f; }
        if (t < 2.5f / 2.75f) { t -= 2.25f / 2.75f; return 7.5625f * t * t + 0.9375f; }
        t -= 2.625f / 2.75f;
        return 7.5625f * t * t + 0.984375f;
    }

    // Plays towards `to` (forward) or back towards `from`, from where the tween is now.
    public void Play(bool forward) {
        mAmountPerDelta = Mathf.Abs(amountPerDelta);
        if (!forward) mAmountPerDelta = -mAmountPerDelta;
        enabled = true;
        Update();
    }

    public void PlayForward() { Play(true); }

    // Back to the start of its direction, waiting for its delay again.
    public void Reset() {
        mStarted = false;
        mFactor = amountPerDelta < 0f ? 1f : 0f;
        Sample(mFactor, false);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    // The tween of type T on go (added when missing), restarted from its beginning to run once over duration.
    public static T Begin<T>(GameObject go, float duration) where T : UITweener {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        comp.mStarted = false;
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.mAmountPerDelta = Mathf.Abs(comp.amountPerDelta);
        comp.style = Style.Once;
        if (comp.onFinished == null) comp.onFinished = new List<EventDelegate>();
        comp.enabled = true;
        return comp;
    }

    // Shared end of each Tween*.Begin: with no duration the end value is applied at once.
    protected static T Started<T>(T comp, float duration) where T : UITweener {
        if (duration <= 0f) {
            comp.Sample(1f, true);
            comp.enabled = false;
        }
        return comp;
    }
}

public class TweenPosition : UITweener {
    public Vector3 from;
    public Vector3 to;

    public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos) {
        TweenPosition comp = Begin<TweenPosition>(go, duration);
        comp.from = comp.value;
        comp.to = pos;
        return Started(comp, duration);
    }
}

public class TweenScale : UITweener {
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

    protected override void OnUpdate(float factor, bool isFinished) { value = from * (1f - factor) + to * factor; }

    public static TweenScale Begin(GameObject go, float duration, Vector3 scale) {
        TweenScale comp = Begin<TweenScale>(go, duration);
        comp.from = comp.value;
        comp.to = scale;
        return Started(comp, duration);
    }
}

public class TweenRotation : UITweener {
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished) {
        transform.localRotation = Quaternion.Euler(new Vector3(
            Mathf.Lerp(from.x, to.x, factor), Mathf.Lerp(from.y, to.y, factor), Mathf.Lerp(from.z, to.z, factor)));
    }
}

// Fades the UIRect (panel or widget) on the object, or the first one below it.
public class TweenAlpha : UITweener {
    public float from = 1f;
    public float to = 1f;
    UIRect mRect;

    UIRect rect {
        get {
            if (mRect == null) {
                mRect = GetComponent<UIRect>();
                if (mRect == null) mRect = GetComponentInChildren<UIRect>();
            }
            return mRect;
        }
    }

    public float value {
        get { return rect != null ? rect.alpha : 1f; }
        set { if (rect != null) rect.alpha = value; }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Mathf.Lerp(from, to, factor); }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha) {
        TweenAlpha comp = Begin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        return Started(comp, duration);
    }
}

public class TweenColor : UITweener {
    public Color from = Color.white;
    public Color to = Color.white;
    UIWidget mWidget;

    public Color value {
        get {
            if (mWidget == null) mWidget = GetComponent<UIWidget>();
            return mWidget != null ? mWidget.color : Color.white;
        }
        set {
            if (mWidget == null) mWidget = GetComponent<UIWidget>();
            if (mWidget != null) mWidget.color = value;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) { value = Color.Lerp(from, to, factor); }

    public static TweenColor Begin(GameObject go, float duration, Color color) {
        TweenColor comp = Begin<TweenColor>(go, duration);
        comp.from = comp.value;
        comp.to = color;
        return Started(comp, duration);
    }
}

public class TweenWidth : UITweener {
    public int from = 100;
    public int to = 100;
    UIWidget mWidget;

    UIWidget widget { get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget; } }

    protected override void OnUpdate(float factor, bool isFinished) {
        if (widget != null) widget.width = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }

    public static TweenWidth Begin(UIWidget widget, float duration, int width) {
        TweenWidth comp = Begin<TweenWidth>(widget.gameObject, duration);
        comp.from = widget.width;
        comp.to = width;
        return Started(comp, duration);
    }
}

public class TweenHeight : UITweener {
    public int from = 100;
    public int to = 100;
    UIWidget mWidget;

    UIWidget widget { get { if (mWidget == null) mWidget = GetComponent<UIWidget>(); return mWidget; } }

    protected override void OnUpdate(float factor, bool isFinished) {
        if (widget != null) widget.height = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }

    public static TweenHeight Begin(UIWidget widget, float duration, int height) {
        TweenHeight comp = Begin<TweenHeight>(widget.gameObject, duration);
        comp.from = widget.height;
        comp.to = height;
        return Started(comp, duration);
    }
}

// Shows its label's text a few characters at a time (markup such as [ff0000] takes no time), then removes itself.
public class TypewriterEffect : MonoBehaviour {
    public int charsPerSecond = 40;
    UILabel mLabel;
    string mFullText;
    string mShown;
    int mOffset;
    int mTyped;
    float mTime;

    // The whole text the label will show once typed.
    public string GetText() {
        if (mFullText != null) return mFullText;
        UILabel label = GetComponent<UILabel>();
        return label != null ? label.text : "";
    }

    void Update() {
        if (mLabel == null) {
            mLabel = GetComponent<UILabel>();
            if (mLabel == null) { Destroy(this); return; }
        }
        // A text set from outside starts the typing over.
        if (mFullText == null || mLabel.text != mShown) {
            mFullText = mLabel.text;
            mOffset = 0;
            mTyped = 0;
            mTime = 0f;
        } else {
            mTime += Time.unscaledDeltaTime;
        }
        // One character at once, then charsPerSecond.
        int due = Mathf.FloorToInt(mTime * Mathf.Max(1, charsPerSecond)) + 1;
        while (mOffset < mFullText.Length) {
            System.Text.RegularExpressions.Match m = NGUIText.Symbol.Match(mFullText, mOffset);
            if (m.Success && m.Index == mOffset) {
                mOffset += m.Length;
            } else if (mTyped < due) {
                mOffset++;
                mTyped++;
            } else {
                break;
            }
        }
        mShown = mFullText.Substring(0, mOffset);
        mLabel.text = mShown;
        if (mOffset >= mFullText.Length) Destroy(this);
    }
}

// A behaviour that measures time unaffected by Time.timeScale (e.g. a countdown shown during a pause).
public class IgnoreTimeScale : MonoBehaviour {
    int mFrame = -1;
    bool mStarted;

    protected void OnEnable() { mStarted = false; }

    // Unscaled seconds of this frame (0 on the first call after enabling, and on a second call in the same frame).
    protected float UpdateRealTimeDelta() {
        float delta = mStarted && mFrame != Time.frameCount ? Time.unscaledDeltaTime : 0f;
        mStarted = true;
        mFrame = Time.frameCount;
        return delta;
    }
}
