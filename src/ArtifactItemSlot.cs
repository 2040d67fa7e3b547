using System;
using UnityEngine;

/// <summary>
/// One place for an artifact on the equipment screen: an equipment slot or a backpack place
/// (artifactSlot None). It shows the player's artifact there (icon, level, wear), can be dragged
/// onto another place to swap, and a click opens the artifact menu or, in a slot mode (sell,
/// repair ...), picks the artifact for that action.
/// </summary>
public class ArtifactItemSlot : StandartItemSlot {
    public enum ArtifactItemSlotState {
        Empty,
        Full,
        Dragged,
        Locked,
        Closed,
    }

    /// <summary>
    /// Backpack places have no artifact slot of their own.
    /// </summary>
    public static class ArtifactKind {
        public const ArtifactSlot ArtifactSlot_Backpack = ArtifactSlot.None;
    }

    const int BackpackSpacing = 115;

    public UISprite icon;
    public UISprite highlight;
    public UILabel levelLabel;
    public UISprite durability;

    public ArtifactSlot artifactSlot;
    public int artifactSlotPos;

    [NonSerialized]
    internal Artifact artifact;
    internal Action prevScrollAction;
    internal Action nextScrollAction;

    ArtifactItemSlotState slotState = ArtifactItemSlotState.Empty;

    void Awake() {
        ArtifactItemSlots.AddSlot(this);
    }

    void OnDestroy() {
        ArtifactItemSlots.RemoveSlot(this);
    }

    /// <summary>
    /// The cursor shows the artifact picked for an action, or nothing (reset = true also drops
    /// the pick).
    /// </summary>
    public static void UpdateCursor(bool reset) {
        if (reset) ArtifactItemSlots.draggedArtifact = null;
        Artifact picked = ArtifactItemSlots.draggedArtifact;
        UICursor.Set(picked != null ? picked.ArtifactKind.ToString() : null);
    }

    public void SetSlotState(ArtifactItemSlotState newState) {
        slotState = newState;
        NGUITools.SetActive(gameObject, newState != ArtifactItemSlotState.Closed);
        UIUtils.SetEnabled(transform, newState != ArtifactItemSlotState.Locked);
    }

    /// <summary>
    /// Backpack places stand in a row.
    /// </summary>
    public void SetPosition(int index) {
        transform.localPosition = new Vector3(BackpackSpacing * index, 0f, 0f);
    }

    public void SetScrollActions(Action prev, Action next) {
        prevScrollAction = prev;
        nextScrollAction = next;
    }

    public void SetSlotInfo(ArtifactSlot newSlot, int newPos) {
        artifactSlot = newSlot;
        artifactSlotPos = newPos;
        Sync();
    }

    /// <summary>
    /// Shows the artifact the session player has at this place now.
    /// </summary>
    public void Sync() {
        if (artifact != null && artifact.CurrentStandartItemSlot == this) artifact.CurrentStandartItemSlot = null;
        SessionPlayer player = Session.sessionPlayer;
        artifact = player != null ? player.GetArtifactInSlot(artifactSlot, artifactSlotPos) : null;
        if (artifact != null) artifact.CurrentStandartItemSlot = this;
        if (slotState != ArtifactItemSlotState.Closed && slotState != ArtifactItemSlotState.Locked) {
            slotState = artifact != null ? ArtifactItemSlotState.Full : ArtifactItemSlotState.Empty;
        }
        if (artifact != null) {
            icon.spriteName = artifact.ArtifactKind.ToString();
            icon.enabled = true;
            // Picked for the current slot mode: dimmed like a dragged one.
            icon.alpha = artifact == ArtifactItemSlots.draggedArtifact ? 0.5f : 1f;
        } else {
            icon.enabled = false;
        }
        if (levelLabel != null) levelLabel.text = artifact != null ? artifact.Level.ToString() : string.Empty;
        if (durability != null) durability.fillAmount = artifact != null ? artifact.Durability : 0f;
    }

    public void StartHighlight() {
        if (highlight != null) highlight.color = ArtifactItemSlots.HighlightColor;
        TweenScale tween = GetComponent<TweenScale>();
        if (tween == null || !tween.enabled) {
            tween = TweenScale.Begin(gameObject, 1f, Vector3.one);
            tween.from = new Vector3(1.2f, 1.2f, 1.2f);
            tween.style = UITweener.Style.PingPong;
        }
    }

    public void StopHighlight() {
        if (highlight != null) highlight.color = new Color(1f, 1f, 1f, 0f);
        TweenScale tween = GetComponent<TweenScale>();
        if (tween != null) {
            tween.enabled = false;
            transform.localScale = Vector3.one;
        }
    }

    void OnClick() {
        if (artifact == null) return;
        if (SlotMode == ItemSlotMode.Menu) {
            GuiBase.ShowArtifactMenuPopup(artifact);
            return;
        }
        ArtifactItemSlots.draggedArtifact = artifact;
        if (modeAction != null) modeAction();
        ArtifactItemSlots.SyncAllArtifacts();
    }

    void OnDrag(Vector2 delta) {
        if (artifact == null || ArtifactItemSlots.draggedArtifact == artifact) return;
        ArtifactItemSlots.draggedArtifact = artifact;
        slotState = ArtifactItemSlotState.Dragged;
        UpdateCursor(false);
    }

    /// <summary>
    /// An artifact dragged from another place swaps with this one.
    /// </summary>
    void OnDrop(GameObject go) {
        ArtifactItemSlot from = go != null ? go.GetComponent<ArtifactItemSlot>() : null;
        UpdateCursor(true);
        if (from == null || from == this || Session.sessionPlayer == null) return;
        if (Session.sessionPlayer.SwitchArtifactSlots(this, from)) {
            ArtifactItemSlots.SyncAllArtifacts();
        } else {
            from.Sync();
            Sync();
        }
    }

    void OnScroll(float delta) {
        if (delta > 0f) {
            if (prevScrollAction != null) prevScrollAction();
        } else if (nextScrollAction != null) {
            nextScrollAction();
        }
    }

    void OnTooltip(bool show) {
        SessionPlayer player = Session.sessionPlayer;
        if (show && artifact != null && player != null) {
            UITooltip.ShowText(Localization.Get(artifact.ArtifactKind.ToString()) + "\n" + artifact.GetStatsDescription(player, artifact.Level));
        } else {
            UITooltip.ShowText(null);
        }
    }
}
