using System;
using UnityEngine;

/// <summary>
/// NGUI helpers: button states, enabling, localised labels, ghost animations, language switching
/// and the sound and music settings.
/// </summary>
public static class UIUtils {
    public enum NguiButtonState {
        Normal,
        Hover,
        Press,
        Disabled,
    }

    // Volumes are kept in PlayerPrefs as thousandths. While muted, a slider shows 0 and setting
    // that leaves the stored volume as it was.
    const string MusicVolumeKey = "MusicVolume";
    const string SoundsVolumeKey = "SoundsVolume";
    const string MusicMutedKey = "MusicMuted";
    const string SoundMutedKey = "SoundMuted";

    /// <summary>
    /// Shows a button in one of its states (sprite and colour of its tween target) without a
    /// pointer being over it; Disabled also switches the button off.
    /// </summary>
    public static void SetState(Transform t, NguiButtonState state) {
        UIButton button = t.GetComponent<UIButton>();
        if (button == null) return;
        GameObject target = button.tweenTarget != null ? button.tweenTarget : button.gameObject;
        UISprite sprite = target.GetComponent<UISprite>();
        switch (state) {
            case NguiButtonState.Normal:
                button.isEnabled = true;
                if (sprite != null) {
                    if (!string.IsNullOrEmpty(button.normalSprite)) sprite.spriteName = button.normalSprite;
                    sprite.color = button.defaultColor;
                }
                break;
            case NguiButtonState.Hover:
                button.isEnabled = true;
                if (sprite != null) {
                    if (!string.IsNullOrEmpty(button.hoverSprite)) sprite.spriteName = button.hoverSprite;
                    sprite.color = button.hover;
                }
                break;
            case NguiButtonState.Press:
                button.isEnabled = true;
                if (sprite != null) sprite.color = button.pressed;
                break;
            case NguiButtonState.Disabled:
                button.isEnabled = false;
                break;
        }
    }

    /// <summary>
    /// Turns every button on the object and below it on or off.
    /// </summary>
    public static void SetEnabled(this Transform t, bool enabled) {
        if (t == null) return;
        foreach (UIButton button in t.GetComponentsInChildren<UIButton>(true)) {
            button.isEnabled = enabled;
        }
    }

    public static void SetEnabled(UIButton button, bool enabled) {
        if (button == null) return;
        SetEnabled(button.transform, enabled);
    }

    /// <summary>
    /// Sets the first label on or below the object to the text of key.
    /// </summary>
    public static void Localize(Transform t, string key) {
        UILabel label = t.GetComponentInChildren<UILabel>();
        if (label != null) Utils.Localize(label, key);
    }

    /// <summary>
    /// A copy of the object grows to twice its size and fades out over 0.5 s, then is destroyed.
    /// </summary>
    public static void AnimateGhost(GameObject original) {
        if (original == null || original.transform.parent == null) return;
        GameObject ghost = NGUITools.AddChild(original.transform.parent.gameObject, original);
        foreach (UIButton button in ghost.GetComponentsInChildren<UIButton>(true)) {
            button.enabled = false;
        }
        AnimateGhost(original, ghost, 0.5f);
        TweenAlpha fade = ghost.GetComponent<TweenAlpha>();
        EventDelegate.Set(fade.onFinished, () => NGUITools.Destroy(ghost), true);
    }

    /// <summary>
    /// The ghost is put over the original at full alpha and grows and fades out over time.
    /// </summary>
    public static void AnimateGhost(GameObject original, GameObject ghost, float time) {
        NGUITools.SetActive(ghost, true);
        ghost.transform.localPosition = original.transform.localPosition;
        ghost.transform.localScale = original.transform.localScale;
        TweenScale scale = TweenScale.Begin(ghost, time, original.transform.localScale * 2f);
        scale.from = original.transform.localScale;
        TweenAlpha alpha = TweenAlpha.Begin(ghost, time, 0f);
        alpha.from = 1f;
    }

    /// <summary>
    /// Switches to the named language, or with null to the next allowed one after the current;
    /// the choice is saved and every language listener is told.
    /// </summary>
    public static void ChangeLanguage(string language) {
        if (language == null) {
            Language next = Session.CurrentLanguage;
            Array values = Enum.GetValues(typeof(Language));
            int index = Array.IndexOf(values, Session.CurrentLanguage);
            for (int i = 1; i <= values.Length; i++) {
                Language candidate = (Language)values.GetValue((index + i) % values.Length);
                if (candidate != Language.None && candidate != Language.All && GlobalSetup.IsLanguageAllowed(candidate)) {
                    next = candidate;
                    break;
                }
            }
            language = next.ToString();
        }
        PlayerPrefs.SetString("Language", language);
        Localization.language = language;
        Session.SetLanguage((Language)Enum.Parse(typeof(Language), language));
        if (GuiBase.GuiPrefabs != null) {
            GuiBase.GuiPrefabs.UpdateLanguage();
        } else if (GuiBase.onLanguageChange != null) {
            GuiBase.onLanguageChange();
        }
    }

    public static float GetMusicVolume() {
        if (IsMusicMuted()) return 0f;
        return PlayerPrefs.GetInt(MusicVolumeKey, 1000) / 1000f;
    }

    public static void SetMusicVolume(float volume) {
        if (IsMusicMuted() && volume == 0f) return;
        PlayerPrefs.SetInt(MusicVolumeKey, Mathf.RoundToInt(Mathf.Clamp01(volume) * 1000f));
        Music.SetVolume(GetMusicVolume());
    }

    /// <summary>
    /// The effects volume, 0 while sound is muted.
    /// </summary>
    public static float GetSoundsVolume() {
        if (IsSoundMuted()) return 0f;
        return PlayerPrefs.GetInt(SoundsVolumeKey, 1000) / 1000f;
    }

    public static void SetSoundsVolume(float volume) {
        if (IsSoundMuted() && volume == 0f) return;
        PlayerPrefs.SetInt(SoundsVolumeKey, Mathf.RoundToInt(Mathf.Clamp01(volume) * 1000f));
        AudioListener.volume = NGUITools.soundVolume = GetSoundsVolume();
    }

    public static bool IsMusicMuted() {
        return PlayerPrefs.GetInt(MusicMutedKey, 0) != 0;
    }

    public static bool IsSoundMuted() {
        return PlayerPrefs.GetInt(SoundMutedKey, 0) != 0;
    }

    public static void ToggleMusic() {
        PlayerPrefs.SetInt(MusicMutedKey, IsMusicMuted() ? 0 : 1);
        Music.SetVolume(GetMusicVolume());
    }

    public static void ToggleSound() {
        PlayerPrefs.SetInt(SoundMutedKey, IsSoundMuted() ? 0 : 1);
        AudioListener.volume = NGUITools.soundVolume = GetSoundsVolume();
    }
}
