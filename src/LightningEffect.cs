using UnityEngine;

/// <summary>
/// A cheap bolt between two transforms: a straight LineRenderer line kept on both ends (the end
/// shifted by an offset) while the effect lasts.
/// </summary>
public class LightningEffect : MonoBehaviour {
    private Transform from;
    private Transform to;
    private Vector3 offset;
    private Timer timer;
    private LineRenderer line;

    public void ManualStart(Transform from, Transform to, Vector3 offset, float duration) {
        this.from = from;
        this.to = to;
        this.offset = offset;
        timer = new Timer(duration);
        line = GetComponent<LineRenderer>();
        if (line != null) {
            line.SetVertexCount(2);
        }
        UpdateLine();
    }

    private void Update() {
        if (timer == null) {
            return;
        }
        if (timer.IsEnded()) {
            Destroy(gameObject);
            return;
        }
        UpdateLine();
    }

    private void UpdateLine() {
        if (from == null || to == null) {
            return;
        }
        transform.position = from.position;
        if (line != null) {
            line.SetPosition(0, from.position);
            line.SetPosition(1, to.position + offset);
        }
    }
}
