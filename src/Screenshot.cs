using System;
using UnityEngine;

/// <summary>
/// Screenshot flash: a white flash over the screen and a note with the file the shot is saved
/// to, which fade out.
/// </summary>
public class Screenshot : MonoBehaviour {
    const float FlashTime = 0.5f;

    internal string lastPath;

    UISprite flash;
    UILabel note;

    void Awake() {
        flash = gameObject.GetComponent<UISprite>();
        if (flash == null) flash = gameObject.AddComponent<UISprite>();
        flash.color = Color.white;
        GameObject noteObject = NGUITools.AddChild(gameObject);
        note = noteObject.AddComponent<UILabel>();
    }

    public void StartScreenshot() {
        lastPath = Application.persistentDataPath + "/screenshot-" + DateTime.Now.ToString("yyyyMMdd-HHmmss") + ".png";
        Debug.Log("Screenshot " + lastPath);
        note.text = lastPath;
        NGUITools.SetActive(gameObject, true);
        TweenAlpha.Begin(gameObject, FlashTime, 0f).from = 1f;
        TweenAlpha.Begin(note.gameObject, FlashTime * 4, 0f).from = 1f;
    }
}
