using UnityEngine;

/// <summary>
/// The cross in a popup's corner: a click closes the IngamePopup it belongs to.
/// </summary>
public class CloseCross : MonoBehaviour {
    void Awake() {
        UIEventListener.Get(gameObject).onClick += go => CloseButton.ClosePopup(transform);
    }
}
