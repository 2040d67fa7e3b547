/*
 * Picks a clip name from a RandomParam and plays the matching clip through a callback or at a
 * point. The first Play call initializes the RandomParam and builds a name-to-clip map from
 * soundClips. It logs an error for each configured name that has no clip. Later calls reuse the
 * map.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SpawnSoundPool
{
    public delegate void PlaySoundDelegate(AudioClip clip);
	
    public RandomParam sounds;
    public List<AudioClip> soundClips;
    public Dictionary<string, AudioClip> clipMap;

    public string GetRandomSound()
    {
        return sounds.GetStringValue();
    }

    public void Play(PlaySoundDelegate play)
    {
        if (clipMap == null)
        {
            sounds.Init();
            clipMap = new Dictionary<string, AudioClip>();
            foreach (var sound in soundClips)
            {
                // When two clips share a name, the last one in the list wins.
                clipMap[sound.name] = sound;
            }

            foreach (var sound in sounds.chances)
            {
                if (!clipMap.ContainsKey(sound.stringValue))
                {
                    Debug.LogError("Wrong audio configuration, audioClip not found: " + sound.stringValue);
                }
            }
        }

        var sound1 = GetRandomSound();
        // Empty names, unmapped names and null clips play nothing.
        if(!string.IsNullOrEmpty(sound1) && clipMap.ContainsKey(sound1) && clipMap[sound1] != null)
        {
            play(clipMap[sound1]);
        }
    }

    public void Play(Vector3 position)
    {
        Play(clip => SoundPool.Play(clip, position));
    }
}
