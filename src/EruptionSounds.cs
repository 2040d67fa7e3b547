/*
 * Plays a random clip from clips through this object's AudioSource, first after initialDelay
 * seconds and then every period seconds, repeating without end.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EruptionSounds : MonoBehaviour {
    public List<AudioClip> clips;
    public float initialDelay = 1.5f;
    public float period = 0.5f;
    private void Start()
    {
        StartCoroutine(StartSoundCoroutine());
    }

    private IEnumerator StartSoundCoroutine()
    {
        yield return new WaitForSeconds(initialDelay);
        while (true)
        {
            GetComponent<AudioSource>().PlayOneShot(clips[Random.Range(0, clips.Count)]);
            yield return new WaitForSeconds(period);
        }
    }
}
