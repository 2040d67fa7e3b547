/*
 * Plays the level 4 comic as one strict sequence: page 0, then four frames with six speech bubbles
 * between them, a pause and Finish. Each step is awaited through StartCoroutine, so a frame or
 * bubble starts only after the one before it has completed.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class Level04Comix : Comix
{ 

    protected override void StartLevelComix()
    {
        StartCoroutine(StartLevel04Comix());
    
    }

    private IEnumerator StartLevel04Comix()
    {
        yield return StartCoroutine(ShowPage(0, 0.6f));
        yield return StartCoroutine(ShowFrame(0, new Vector2(-2000f, 775f)));
        yield return StartCoroutine(ShowBubble(0));
        yield return StartCoroutine(ShowBubble(1));
        yield return StartCoroutine(ShowFrame(1, new Vector2(2263f, 775f)));
        yield return StartCoroutine(ShowBubble(2));
        yield return StartCoroutine(ShowBubble(3));
        yield return StartCoroutine(ShowFrame(2, new Vector2(-1031f, -1882f) ));
        yield return StartCoroutine(ShowBubble(4));
        yield return StartCoroutine(ShowFrame(3, new Vector2(-2000f, 775f)));
        yield return StartCoroutine(ShowBubble(5));
        // Finish runs only after this three-second wait on the last frame.
        yield return StartCoroutine(WaitForPage(3f));
        Finish();
    }

}
