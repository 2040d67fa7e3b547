/*
 * Tints the object's renderer red while the mouse is over it and restores the saved color on exit,
 * playing a hover sound on enter and a click sound on press.
 */
using UnityEngine;

public class MainMenuItem : MonoBehaviour {
    private Color original_color;
    public AudioClip hoverSound;
    public AudioClip clickSound;

    private void OnMouseEnter() {
        original_color = GetComponent<Renderer>().material.color;
        GetComponent<Renderer>().material.color = Color.red;
        SdUtils.PlaySound(hoverSound);
    }

    private void OnMouseExit() {
        GetComponent<Renderer>().material.color = original_color;
    }

    private void OnMouseDown() {
        SdUtils.PlaySound(clickSound);
    }
}
