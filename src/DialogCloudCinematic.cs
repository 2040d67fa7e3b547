/*
 * A full-screen cinematic dialog line with a speaker portrait. Configure shows and fades in the
 * panel, slides the next button in and sizes its collider to the bottom panel. It then sets the
 * text and face and starts the SimpleDialog with a doubled timeout and destroy set.
 */
using UnityEngine;

public class DialogCloudCinematic : Script
{
    public UILabel      dialogLabel;
    public UITexture    dialogFaceTexture;
    public UIButton     nextDialog;
    public GameObject   nextDialogButton;
    
    private Monster speaker;
    internal SimpleDialog simpleDialog;

    public void SetSpeaker(Monster monster, Texture2D face)
    {
        speaker = monster;
        // With no explicit face, a portrait is looked up by the monster kind in lower case; if
        // none is found, the previous texture stays.
        if (face == null) { face = PrefabLibrary.GetFace(speaker.MonsterKind.ToString().ToLower() + "-monster-icon300"); }
        if (face != null) { dialogFaceTexture.mainTexture = face; }
    }

    public SimpleDialog Configure(DialogConfig config)
    {
        NGUITools.SetActive(gameObject, true);
        // Slides from 64 to 2 units past the scaled screen width over 0.2 s.
        var tween = TweenPosition.Begin(nextDialogButton.gameObject, 0.2f, new Vector2(GuiBase.screenWidth / GuiBase.resizeKoef + 2, -2)); tween.from = new Vector2(GuiBase.screenWidth / GuiBase.resizeKoef + 64, -64);
        nextDialog.GetComponent<BoxCollider>().size   = new Vector3(GuiBase.screenWidth / GuiBase.resizeKoef, GameUIPanel.GetBottomPanelHeight() / GuiBase.resizeKoef);
        // Centred at half its size, so the collider spans outward from the button's origin.
        nextDialog.GetComponent<BoxCollider>().center = new Vector3(nextDialog.GetComponent<BoxCollider>().size.x / 2, nextDialog.GetComponent<BoxCollider>().size.y / 2);
        dialogLabel.text = Localization.Get(config.Text);
        SetSpeaker(config.Speaker, config.Icon);
        TweenAlpha.Begin(gameObject, 0.2f, 1f).from = 0;
        simpleDialog = GetComponent<SimpleDialog>();
        // This changes the caller's config object as well.
        config.Timeout *= 2f;
        simpleDialog.ManualStart(config);
        simpleDialog.destroy = true;
        // The null check skips the click once the SimpleDialog is gone.
        UIEventListener.Get(nextDialog.gameObject).onClick = a => { if (simpleDialog != null) { simpleDialog.DefaultButtonClick(); } };
        return simpleDialog;
    }
}
