/*
 * Plays the level-one comic as one scripted sequence of three pages, ten frames and nine bubbles.
 * Each step is awaited before the next starts, and Finish is called at the end.
 */
using System.Collections;
using UnityEngine;

public class Level01Comixx : Comix
{
/// <summary>
/// Starts the script as a coroutine on this component and returns at once, while the script keeps
/// running over later frames.
/// </summary>
protected override void StartLevelComix()
{
	base.StartCoroutine(StartLevel01Comix());
}

private IEnumerator StartLevel01Comix()
{
	// Each yield return on a nested StartCoroutine waits until that step's coroutine ends, so
	// reordering these lines changes what the reader sees and when.
	yield return base.StartCoroutine(ShowPage(0, 0.6f, false));
	yield return base.StartCoroutine(ShowFrame(0, new Vector2(-2000f, 775f), false, 0f, 1f, 0.6f));
	yield return base.StartCoroutine(ShowFrame(1, new Vector2(2263f, 775f), false, 0f, 1f, 0.6f));
	yield return base.StartCoroutine(ShowFrame(2, new Vector2(-1031f, -1882f), false, 0f, 1f, 0.6f));
	yield return base.StartCoroutine(ShowFrame(3, new Vector2(1031f, 768f), false, 0f, 1f, 0.6f));
	yield return base.StartCoroutine(ShowFrame(4, new Vector2(-1031f, -1882f), false, 0f, 1f, 0.6f));
	yield return base.StartCoroutine(ShowBubble(0, true, 0f, 4f, 0.6f));
	yield return base.StartCoroutine(WaitForPage(3f, string.Empty));
	yield return base.StartCoroutine(ShowPage(1, 0.6f, false));
	yield return base.StartCoroutine(ShowFrame(5, new Vector2(-2000f, 775f), false, 0f, 1f, 0.6f));
	yield return base.StartCoroutine(ShowBubble(1, true, 0f, 4f, 0.6f));
	yield return base.StartCoroutine(ShowBubble(2, true, 0f, 4f, 0.6f));
	yield return base.StartCoroutine(ShowFrame(6, new Vector2(-1024f, -1670f), false, 0f, 1f, 0.6f));
	// Bubble indices do not follow display order: bubble 9 appears here, between bubbles 2 and 3.
	yield return base.StartCoroutine(ShowBubble(9, true, 0f, 4f, 0.6f));
	yield return base.StartCoroutine(ShowFrame(7, new Vector2(2263f, 775f), false, 0f, 1f, 0.6f));
	yield return base.StartCoroutine(ShowBubble(3, true, 0f, 4f, 0.6f));
	yield return base.StartCoroutine(ShowBubble(4, true, 0f, 4f, 0.6f));
	yield return base.StartCoroutine(ShowFrame(8, new Vector2(-1031f, -1882f), false, 0f, 1f, 0.6f));
	yield return base.StartCoroutine(ShowBubble(5, true, 0f, 4f, 0.6f));
	yield return base.StartCoroutine(ShowBubble(6, true, 0f, 4f, 0.6f));
	yield return base.StartCoroutine(ShowPage(2, 0.6f, false));
	yield return base.StartCoroutine(ShowFrame(9, new Vector2(-1600f, -17f), false, 0f, 1f, 0.6f));
	yield return base.StartCoroutine(ShowBubble(8, true, 0f, 4f, 0.6f));
	// Finish runs only after this last page wait completes.
	yield return base.StartCoroutine(WaitForPage(0f, string.Empty));
	this.Finish();
	yield break;
}
}
