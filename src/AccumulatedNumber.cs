using UnityEngine;

/// <summary>
/// A floating number (damage, experience) that keeps adding new amounts while it is fresh, so a
/// burst of hits shows as one number.
/// </summary>
public class AccumulatedNumber : MonoBehaviour {
    /// <summary>
    /// Seconds after the last addition during which further amounts join this number.
    /// </summary>
    public float accumulateTime = 0.5f;

    private float total;
    private float lastAddTime = float.NegativeInfinity;

    public void Add(float value) {
        total += value;
        lastAddTime = Time.time;
        UILabel label = GetComponentInChildren<UILabel>();
        if (label != null) {
            label.text = Mathf.RoundToInt(total).ToString();
        }
    }

    public bool IsExpired() {
        return Time.time > lastAddTime + accumulateTime;
    }

    /// <summary>
    /// Moves the number over the given world position, as it was placed when spawned.
    /// </summary>
    public void UpdatePosition(Vector3 worldPosition) {
        if (The.camera == null || GuiBase.GuiCamera == null) {
            return;
        }
        Vector3 screen = The.camera.WorldToScreenPoint(worldPosition);
        Vector3 uiPosition = GuiBase.GuiCamera.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
        transform.position = new Vector3(uiPosition.x, uiPosition.y, transform.position.z);
    }
}
