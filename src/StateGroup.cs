using UnityEngine;

/// <summary>
/// Sets one widget state on every label and texture with states below this object.
/// </summary>
public class StateGroup : MonoBehaviour {
    public WidgetState state;

    public void SetState(WidgetState newState) {
        state = newState;
        foreach (LabelStates labelStates in GetComponentsInChildren<LabelStates>(true)) {
            labelStates.SetState(newState);
        }
        foreach (TextureStates textureStates in GetComponentsInChildren<TextureStates>(true)) {
            textureStates.SetState(newState, true);
        }
    }

    /// <summary>
    /// Switches to the other of the two states (to first from any third state); answers the new
    /// state.
    /// </summary>
    public WidgetState ToggleState(WidgetState first, WidgetState second) {
        SetState(state == first ? second : first);
        return state;
    }
}
