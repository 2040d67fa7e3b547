using UnityEngine;

/// <summary>
/// The one music player, kept across scenes. A track comes from the loaded scenes' prefab lists,
/// or else from Resources under Music/. Short jingles (win, loss, level up) play once; the player
/// can go back to the track before them.
/// </summary>
public static class Music
{
    private static AudioSource source;
    private static MusicTrackKind current = MusicTrackKind.None;
    private static MusicTrackKind previous = MusicTrackKind.None;

    public static void Play(MusicTrackKind kind, bool restart = false) {
        var player = GetSource();
        if (kind == current && !restart && player.isPlaying) {
            return;
        }
        previous = current;
        current = kind;
        player.Stop();
        player.clip = FindClip(kind);
        player.loop = kind != MusicTrackKind.Winner && kind != MusicTrackKind.Loser && kind != MusicTrackKind.LevelUp;
        player.volume = UIUtils.GetMusicVolume();
        if (player.clip != null) {
            player.Play();
        }
    }

    public static void SetVolume(float volume) {
        GetSource().volume = volume;
    }

    public static void RestorePrevious() {
        if (previous != MusicTrackKind.None) {
            Play(previous, true);
        }
    }

    private static AudioClip FindClip(MusicTrackKind kind) {
        foreach (PrefabConfig prefabs in Object.FindObjectsOfType(typeof(PrefabConfig))) {
            if (prefabs.MusicTracks == null) continue;
            foreach (var track in prefabs.MusicTracks) {
                if (track != null && track.Kind == kind && track.Clip != null) {
                    return track.Clip;
                }
            }
        }
        return Resources.Load("Music/" + kind, typeof(AudioClip)) as AudioClip;
    }

    private static AudioSource GetSource() {
        if (source == null) {
            var holder = new GameObject("Music");
            Object.DontDestroyOnLoad(holder);
            source = holder.AddComponent<AudioSource>();
            source.playOnAwake = false;
            // The listener's volume is the effects' (sound) setting; the music has its own.
            source.ignoreListenerVolume = true;
        }
        return source;
    }
}
