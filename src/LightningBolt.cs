using UnityEngine;

/// <summary>
/// A jagged bolt drawn from a source (a transform plus an offset) to this object, redrawn with new
/// jitter every frame by the LineRenderer on it.
/// </summary>
public class LightningBolt : MonoBehaviour {
    public int segments = 12;
    public float jitter = 0.3f;

    private Transform source;
    private Vector3 sourceOffset;
    private LineRenderer line;

    internal Vector3[] points;

    public void ManualStart(Transform from, Vector3 offset) {
        source = from;
        sourceOffset = offset;
        line = GetComponent<LineRenderer>();
        points = new Vector3[Mathf.Max(2, segments + 1)];
        Redraw();
    }

    private void Update() {
        if (points != null) {
            Redraw();
        }
    }

    private void Redraw() {
        Vector3 start = (source != null ? source.position : transform.position) + sourceOffset;
        Vector3 end = transform.position;
        int last = points.Length - 1;
        for (int i = 0; i <= last; i++) {
            Vector3 point = Vector3.Lerp(start, end, (float)i / last);
            // Both ends stay fixed; the points between are shaken.
            if (i > 0 && i < last) {
                point += Random.insideUnitSphere * jitter;
            }
            points[i] = point;
        }
        if (line != null) {
            line.SetVertexCount(points.Length);
            for (int i = 0; i < points.Length; i++) {
                line.SetPosition(i, points[i]);
            }
        }
    }
}
