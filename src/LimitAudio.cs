/*
 * Cancels a play-on-awake AudioSource when any instance started the same clip less than 0.1
 * seconds earlier, using a static table of start times per clip shared by all instances.
 */
using System.Collections.Generic;
using UnityEngine;

public class LimitAudio : MonoBehaviour
{

    private const float MinOverlapSec = 0.1f;
    private static Dictionary<AudioClip, float> lastPlayTime = new Dictionary<AudioClip, float>();

    void Awake()
    {
        if (!GetComponent<AudioSource>().playOnAwake)
            return;
        AudioClip clip = GetComponent<AudioSource>().clip;
        float t;
        // A cancelled play leaves the stored time unchanged.
        if (lastPlayTime.TryGetValue(clip, out t) && t + MinOverlapSec > Time.time)
        {
            GetComponent<AudioSource>().playOnAwake = false;
            GetComponent<AudioSource>().Stop();
        }
        else
            lastPlayTime[clip] = Time.time;
    }
}
