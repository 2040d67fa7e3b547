/*
 * Plays queued audio clips one at a time, highest priority first, dropping any request not started
 * within three seconds of being added. Add only records a request; Update starts the next one once
 * the last started source has stopped or been destroyed.
 */
using UnityEngine;
using System.Collections.Generic;


class QueueElement
{
    public AudioSource player;
    public AudioClip clip;
    public int priority;
    public float expire;
}

class SoundQueue : MonoBehaviour
{
    private const float Timeout = 3f;

    List<QueueElement> queue = new List<QueueElement>();
    AudioSource lastAudioSource;

    public void Add(SoundPool pool, AudioSource player, int priority)
    {
        this.Add(pool.GetRandomSound(), player, priority);
    }

    public void Add(AudioClip clip, AudioSource player, int priority)
    {
        if (player == null)
        {
            // A null player falls back to the AudioSource on The.gameLogic, so The.Set must have
            // run first.
            player = The.gameLogic.GetComponent<AudioSource>();
        }

        queue.Add(new QueueElement { player = player, priority = priority, clip = clip, expire = Timeout + Time.time });
    }

    
    void Update()
    {
        if (lastAudioSource == null || lastAudioSource.isPlaying == false)
        {
            queue.RemoveAll(x => x.expire < Time.time);
            // Sorts ascending, so the last entry has the highest priority: with priorities 1 and 5
            // queued, 5 plays first.
            queue.Sort((x, y) => x.priority - y.priority);

            while (queue.Count > 0)
            {
                QueueElement el = queue[queue.Count - 1];
                queue.RemoveAt(queue.Count - 1);
                // A destroyed source compares equal to null in Unity, so its entry is dropped and
                // the loop tries the next.
                if (el.player != null)
                {
                    lastAudioSource = el.player;
                    lastAudioSource.clip = el.clip;
                    lastAudioSource.Play();
                    break;
                }
            }
        }
    }

}
