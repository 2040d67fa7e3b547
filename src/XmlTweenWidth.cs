/*
 * A UITweener component that sets an XmlSprite's width on each update, blending from and to by the
 * tweener's factor and rounding to whole units. Begin starts a tween from the sprite's current
 * width.
 */
using UnityEngine;

/// <summary>
/// Tweens the width of an XmlSprite.
/// </summary>
public class XmlTweenWidth : UITweener {
    public float from = 100f;
    public float to = 100f;

    XmlSprite mSprite;

    public XmlSprite cachedSprite {
        get {
            // GetComponent runs on first use and its result is kept. If no XmlSprite is found, the
            // cache stays null and the lookup runs again on the next access.
            if (mSprite == null) mSprite = GetComponent<XmlSprite>();
            return mSprite;
        }
    }

    protected override void OnUpdate(float factor, bool isFinished) {
        // This is a linear blend: with from 100, to 200 and factor 0.25, the width becomes 125.
        cachedSprite.width = Mathf.RoundToInt(from * (1f - factor) + to * factor);
    }

    public static XmlTweenWidth Begin(XmlSprite sprite, float duration, int width) {
        XmlTweenWidth comp = UITweener.Begin<XmlTweenWidth>(sprite.gameObject, duration);
        comp.from = sprite.width;
        comp.to = width;
        // A zero or negative duration jumps straight to the end width.
        if (duration <= 0f) comp.Sample(1f, true);
        return comp;
    }
}
