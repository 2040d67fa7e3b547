using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The pointer input of the battle as a list of touches that live from press to release: the
/// left and right mouse buttons. Each touch remembers what it is used for (spell, hero move ...)
/// until it ends.
/// </summary>
public class InputManager : MonoBehaviour {
    public class Touch {
        public TouchPhase phase;
        public Vector2 position;
        public TouchType type;
        public TouchUsage usage = TouchUsage.Free;
    }

    internal List<Touch> Touches = new List<Touch>();

    readonly Dictionary<int, Touch> mouseTouches = new Dictionary<int, Touch>();

    // Input.mousePosition, where the engine offers it (the engine stand-in has no pointer).
    static readonly System.Reflection.PropertyInfo mousePosition = typeof(Input).GetProperty("mousePosition");

    static Vector2 PointerPosition() {
        return mousePosition != null ? (Vector2)(Vector3)mousePosition.GetValue(null, null) : Vector2.zero;
    }

    public static void SetTouchUsage(Touch touch, TouchUsage usage) {
        touch.usage = usage;
    }

    void Update() {
        // Touches that ended last frame are gone now.
        Touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
        UpdateMouseButton(0, TouchType.MouseLeft);
        UpdateMouseButton(1, TouchType.MouseRight);
    }

    void UpdateMouseButton(int button, TouchType type) {
        Vector2 position = PointerPosition();
        Touch touch;
        mouseTouches.TryGetValue(button, out touch);
        if (Input.GetMouseButtonDown(button)) {
            touch = new Touch { phase = TouchPhase.Began, position = position, type = type };
            mouseTouches[button] = touch;
            Touches.Add(touch);
        } else if (touch != null && Input.GetMouseButton(button)) {
            touch.phase = touch.position == position ? TouchPhase.Stationary : TouchPhase.Moved;
            touch.position = position;
        } else if (touch != null) {
            touch.phase = TouchPhase.Ended;
            touch.position = position;
            mouseTouches.Remove(button);
        }
    }
}
