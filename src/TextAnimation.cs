using UnityEngine;

/// <summary>
/// Floating text over the battle: rises and fades out over its lifetime, then removes itself.
/// </summary>
public class TextAnimation : MonoBehaviour {
    public float lifeTime = 1.5f;
    public float riseSpeed = 40f;

    float age;

    internal void SetText(string text) {
        UILabel label = GetComponentInChildren<UILabel>();
        if (label != null) label.text = text;
    }

    void Update() {
        age += Time.deltaTime;
        transform.localPosition += new Vector3(0f, riseSpeed * Time.deltaTime, 0f);
        UILabel label = GetComponentInChildren<UILabel>();
        if (label != null) label.alpha = Mathf.Clamp01(1f - age / lifeTime);
        if (age >= lifeTime) Destroy(gameObject);
    }
}
