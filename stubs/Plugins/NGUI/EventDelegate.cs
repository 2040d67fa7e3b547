// Stand-in for the NGUI plug-in (not the plug-in): EventDelegate (handler lists of buttons, tweens, toggles ...) and
// UIEventListener (per-GameObject handlers fed by the OnClick/OnPress/OnHover/OnScroll messages).
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class EventDelegate {
    public delegate void Callback();

    // A callback is code, not data: like the engine's serializer, a copy of the list drops it.
    [NonSerialized] Callback mCallback;
    // A prefab's handler is data, a public method of a script by name: a copy of the prefab calls its own copy of the script.
    [SerializeField] MonoBehaviour mTarget;
    [SerializeField] string mMethodName;
    public bool oneShot;

    public EventDelegate(Callback call) { mCallback = call; }

    public EventDelegate(MonoBehaviour target, string methodName) { mTarget = target; mMethodName = methodName; }

    public bool isValid { get { return mCallback != null || mTarget != null; } }

    public bool Execute() {
        if (mCallback != null) mCallback();
        else if (mTarget != null) ((Callback)Delegate.CreateDelegate(typeof(Callback), mTarget, mMethodName))();
        else return false;
        return true;
    }

    // Replaces whatever the list held by this one callback.
    public static EventDelegate Set(List<EventDelegate> list, Callback callback, bool oneShot = false) {
        if (list == null) return null;
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Clear();
        list.Add(del);
        return del;
    }

    // Adds the callback unless the list already holds it.
    public static EventDelegate Add(List<EventDelegate> list, Callback callback, bool oneShot = false) {
        if (list == null) return null;
        foreach (EventDelegate d in list) {
            if (d.mCallback == callback) return d;
        }
        EventDelegate del = new EventDelegate(callback);
        del.oneShot = oneShot;
        list.Add(del);
        return del;
    }

    // Calls each handler in order; a one-shot handler is removed once called. A handler may change the list.
    public static void Execute(List<EventDelegate> list) {
        if (list == null) return;
        for (int i = 0; i < list.Count; ) {
            EventDelegate del = list[i];
            if (del == null) { list.RemoveAt(i); continue; }
            del.Execute();
            if (i >= list.Count || list[i] != del) continue;
            if (del.oneShot) list.RemoveAt(i);
            else i++;
        }
    }
}

public class UIEventListener : MonoBehaviour {
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void FloatDelegate(GameObject go, float delta);

    public VoidDelegate onClick;
    public BoolDelegate onHover;
    public BoolDelegate onPress;
    public FloatDelegate onScroll;

    void OnClick() { if (onClick != null) onClick(gameObject); }
    void OnHover(bool isOver) { if (onHover != null) onHover(gameObject, isOver); }
    void OnPress(bool isPressed) { if (onPress != null) onPress(gameObject, isPressed); }
    void OnScroll(float delta) { if (onScroll != null) onScroll(gameObject, delta); }

    // The listener of that GameObject, added on first use.
    public static UIEventListener Get(GameObject go) {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null) listener = go.AddComponent<UIEventListener>();
        return listener;
    }
}
