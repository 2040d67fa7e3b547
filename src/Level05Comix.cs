/*
 * Plays the level 5 comic with the same awaited steps as the level 4 one: page 0, then four frames
 * with ten bubbles numbered 0 to 9, a three-second wait and Finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Level05Comix : Comix
{

    protected override void StartLevelComix()
    {
        // StartLevelComix does not wait for the sequence; it runs as its own coroutine on this
        // component.
        StartCoroutine(StartLevel05Comix());

    }

    private IEnumerator StartLevel05Comix()
    {
        yield return StartCoroutine(ShowPage(0, 0.6f));
        yield return StartCoroutine(ShowFrame(0, new Vector2(-2000f, 775f)));
        yield return StartCoroutine(ShowBubble(0));
        yield return StartCoroutine(ShowBubble(1));
        yield return StartCoroutine(ShowFrame(1, new Vector2(2263f, 775f)));
        yield return StartCoroutine(ShowBubble(2));
        yield return StartCoroutine(ShowBubble(3));
        yield return StartCoroutine(ShowFrame(2, new Vector2(-1031f, -1882f)));
        yield return StartCoroutine(ShowBubble(4));
        yield return StartCoroutine(ShowBubble(5));
        yield return StartCoroutine(ShowFrame(3, new Vector2(-2000f, 775f)));
        yield return StartCoroutine(ShowBubble(6));
        // Bubble indices run on across frames instead of restarting at each frame, so frame 3
        // carries bubbles 6 to 9.
        yield return StartCoroutine(ShowBubble(7));
        yield return StartCoroutine(ShowBubble(8));
        yield return StartCoroutine(ShowBubble(9));
        yield return StartCoroutine(WaitForPage(3f));
        Finish();
    }
}
