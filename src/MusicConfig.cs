using System;
using UnityEngine;

/// <summary>
/// One music track of a scene's prefab list.
/// </summary>
[Serializable]
public class MusicConfig
{
    public MusicTrackKind Kind;
    public AudioClip Clip;
}
