/*
 * Picks a clip by weighted random choice. Each plain clip weighs 1. Each language-tagged clip that
 * Session accepts weighs its Weight, with a minimum of 1; the rest weigh 0. The Play overloads
 * then play the chosen clip at a point, on an object's AudioSource, or on the camera object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LanguageAudioClip
{
    public Language Language;
    public AudioClip Sound;
    public int Weight;
}

[Serializable]
public class SoundPool
{
	public List<AudioClip> sounds;
	
    public List<LanguageAudioClip> SoundsByLanguage;
	
	private int GetTotalWeight()
	{
		int result = 0;
		foreach (var sound in SoundsByLanguage)
		{
		    result += Session.FitLanguage(sound.Language) ? Mathf.Max(1, sound.Weight) : 0;
		}

		return result + sounds.Count;
	}

	public AudioClip GetRandomSound()
	{
		int totalWeight = GetTotalWeight();
		int listCount = sounds.Count;
		foreach (var sound in SoundsByLanguage)
		{
		    if (Session.FitLanguage(sound.Language))
		    {
		    	listCount++;
		    }
		}
		
		if (listCount > 0)
		{
			// Example: two plain clips plus accepted tagged weights 3 and 0 give a total of 6. For
			// x = 4, subtracting the plain count leaves 2, and subtracting 3 gives -1, so the
			// first tagged clip is chosen.
			int x = UnityEngine.Random.Range(0, totalWeight);
			if (x < sounds.Count)
			{
				return sounds[x];
			}
			
			x -= sounds.Count;
			foreach (var sound in SoundsByLanguage)
			{
			    if (Session.FitLanguage(sound.Language))
			    {
			        x -= Mathf.Max(1, sound.Weight);
			        if (x < 0)
			        {
			            return sound.Sound;
			        }
			    }
			}
		}
					
		return null;
	}
	
	public void Play(Vector3 position)
	{
		var sound = GetRandomSound();
	    Play(sound, position);
	}

    public void Play(GameObject audioSource)
	{
		var sound = GetRandomSound();
	    Play(sound, audioSource);
	}

    public void PlayGlobal()
    {
		var sound = GetRandomSound();
        Play(sound, The.camera.gameObject);
    }

    public static void Play(AudioClip sound, Vector3 position)
    {
        if (sound != null)
        {
            AudioSource.PlayClipAtPoint(sound, position);
        }
    }

    public static void Play(AudioClip sound, GameObject audioSource)
    {
        if (sound != null)
        {
			var audio = audioSource.GetComponent<AudioSource>();
			if (audio == null)
			{
				// Adds an AudioSource when the object has none, so later calls reuse it.
				audio = audioSource.AddComponent<AudioSource>();
			}

			audio.PlayOneShot(sound);
		}
    }

    public bool SetLanguages(List<Language> languages)
    {
	    // Entries tagged Language.All are kept. Returns true only when at least one entry was
	    // removed.
	    return SoundsByLanguage != null && SoundsByLanguage.RemoveAll(x => x == null || x.Language != Language.All && !languages.Contains(x.Language)) > 0;
    }
}
