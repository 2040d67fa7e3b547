using UnityEngine;

/// <summary>
/// Tweens a bar's value: a UISlider's value, or the fill amount of a UISprite, an XmlSprite or a
/// uGUI Image on the same object.
/// </summary>
public class TweenSliderValue : UITweener {
    public float from;
    public float to = 1f;

    public float value {
        get {
            UISlider slider = GetComponent<UISlider>();
            if (slider != null) return slider.value;
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null) return sprite.fillAmount;
            XmlSprite xmlSprite = GetComponent<XmlSprite>();
            if (xmlSprite != null) return xmlSprite.fillAmount;
            UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
            if (image != null) return image.fillAmount;
            return 0f;
        }
        set {
            UISlider slider = GetComponent<UISlider>();
            if (slider != null) {
                slider.value = value;
                return;
            }
            UISprite sprite = GetComponent<UISprite>();
            if (sprite != null) {
                sprite.fillAmount = value;
                return;
            }
            XmlSprite xmlSprite = GetComponent<XmlSprite>();
            if (xmlSprite != null) {
                xmlSprite.fillAmount = value;
                return;
            }
            UnityEngine.UI.Image image = GetComponent<UnityEngine.UI.Image>();
            if (image != null) image.fillAmount = value;
        }
    }

    System.Action<float> onValue;

    protected override void OnUpdate(float factor, bool isFinished) {
        value = from * (1f - factor) + to * factor;
        if (onValue != null) onValue(value);
    }

    public static TweenSliderValue Begin(GameObject go, float duration, float newValue) {
        return Begin(go, duration, newValue, null, null);
    }

    /// <summary>
    /// Starts from the current value. onFinished runs when the tween ends; onUpdate gets the value
    /// after every step.
    /// </summary>
    public static TweenSliderValue Begin(GameObject go, float duration, float newValue, System.Action onFinished, System.Action<float> onUpdate) {
        TweenSliderValue comp = UITweener.Begin<TweenSliderValue>(go, duration);
        comp.from = comp.value;
        comp.to = newValue;
        comp.onValue = onUpdate;
        if (onFinished != null) EventDelegate.Set(comp.onFinished, () => onFinished(), true);
        if (duration <= 0f) comp.Sample(1f, true);
        return comp;
    }
}
