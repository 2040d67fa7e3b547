/*
 * Plays the chat window's send or receive clip through SdUtils. Any type other than Send uses
 * receiveSound, and a missing clip plays nothing.
 */
using UnityEngine;

/// <summary>
/// The chat window's sounds.
/// </summary>
public class ChatWindow : MonoBehaviour {
    public enum SoundType {
        Send,
        Receive,
    }

    public AudioClip sendSound;
    public AudioClip receiveSound;

    public void PlaySound(SoundType type) {
        AudioClip clip = type == SoundType.Send ? sendSound : receiveSound;
        if (clip != null) SdUtils.PlaySound(clip);
    }
}
