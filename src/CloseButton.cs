using UnityEngine;

/// <summary>
/// The close button of a popup: a click closes the IngamePopup it belongs to.
/// </summary>
public class CloseButton : MonoBehaviour {
    void Awake() {
        UIEventListener.Get(gameObject).onClick += go => ClosePopup(transform);
    }

    internal static void ClosePopup(Transform t) {
        for (Transform p = t; p != null; p = p.parent) {
            IngamePopup popup = p.GetComponent<IngamePopup>();
            if (popup != null) {
                popup.Close();
                return;
            }
        }
    }
}
