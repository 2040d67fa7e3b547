using UnityEngine;

/// <summary>
/// A unit's blob shadow: it stays on the ground under the unit while the unit jumps, flies or
/// falls, and shrinks with the height.
/// </summary>
public class MonsterShadow : MonoBehaviour {
    private Vector3 initialScale;
    private bool started;

    /// <summary>
    /// groundY is the height of the unit's place on the graph.
    /// </summary>
    public void ManualUpdate(float groundY) {
        if (!started) {
            started = true;
            initialScale = transform.localScale;
        }
        Vector3 position = transform.position;
        float height = Mathf.Max(0, (transform.parent != null ? transform.parent.position.y : position.y) - groundY);
        transform.position = new Vector3(position.x, groundY, position.z);
        // The shadow is half its size at 5 units of height.
        transform.localScale = initialScale / (1 + height / 5);
    }
}
