using UnityEngine;

/// <summary>
/// The icon of one league; the player's league shows Active.
/// </summary>
public class LeagueIcon : MonoBehaviour {
    public League league;
    public TextureStates icon;

    public void SetState(WidgetState newState) {
        if (icon != null) icon.SetState(newState, true);
    }
}
