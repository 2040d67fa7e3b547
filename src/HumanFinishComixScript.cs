/*
 * Plays a two-page finishing comic strictly in order, starting each page, frame and speech bubble
 * as a nested coroutine and waiting for it to finish before the next one begins. After a final
 * page wait it calls Finish.
 */
using UnityEngine;
using System.Collections;

public class HumanFinishComixScript : Comix 
{
    protected override void StartLevelComix()
    {
        StartCoroutine(StartHumanFinishComix());
    }

    /// <summary>
    /// Frame and bubble indices keep counting across the whole comic instead of restarting per
    /// page, so page 1 opens with frame 4 and bubble 6.
    /// </summary>
    IEnumerator StartHumanFinishComix() {
        yield return StartCoroutine(ShowPage(0));
        yield return StartCoroutine(ShowFrame(0));
        yield return StartCoroutine(ShowBubble(0));
        yield return StartCoroutine(ShowBubble(1));
        yield return StartCoroutine(ShowFrame(1));
        yield return StartCoroutine(ShowBubble(2));
        yield return StartCoroutine(ShowBubble(3));
        yield return StartCoroutine(ShowFrame(2));
        yield return StartCoroutine(ShowBubble(4));
        yield return StartCoroutine(ShowFrame(3));
        yield return StartCoroutine(ShowBubble(5));
        yield return StartCoroutine(ShowPage(1));
        yield return StartCoroutine(ShowFrame(4));
        yield return StartCoroutine(ShowBubble(6));
        yield return StartCoroutine(ShowFrame(5));
        yield return StartCoroutine(ShowBubble(7));
        yield return StartCoroutine(ShowBubble(8));
        yield return StartCoroutine(ShowFrame(6));
        yield return StartCoroutine(ShowBubble(9));
        yield return StartCoroutine(WaitForPage(2f));

        Finish();
    }
}
