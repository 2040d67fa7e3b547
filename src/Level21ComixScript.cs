/*
 * Plays the level's comic as a single sequence of pages, frames and speech bubbles, each step
 * awaited before the next begins. StartLevelComix starts the sequence, which shows page 0 with
 * frames and bubbles, then page 1 with four more frame-and-bubble pairs, waits on the last page
 * and calls Finish.
 */
using System.Collections;
using UnityEngine;

public class Level21ComixScript : Comix
{
	protected override void StartLevelComix ()
	{
		StartCoroutine(StartLevel21Comix());
	}

	IEnumerator StartLevel21Comix ()
	{
		yield return StartCoroutine(ShowPage(0,0.6f,false));
		// Frame 1 is shown before frame 0, and every frame uses the same Vector2 and timing
		// values; only the index changes.
		yield return StartCoroutine(ShowFrame (1, new Vector2(-2000,775), false, 0.0f, 1.0f, 0.6f));
		yield return StartCoroutine(ShowFrame (0, new Vector2(-2000,775), false, 0.0f, 1.0f, 0.6f));
		yield return StartCoroutine(ShowBubble (0, true,0.0f,4.0f,0.6f));			
		yield return StartCoroutine(ShowFrame (2, new Vector2(-2000,775), false, 0.0f, 1.0f, 0.6f));
		yield return StartCoroutine(ShowBubble (1, true,0.0f,4.0f,0.6f));		
		yield return StartCoroutine(ShowFrame (3, new Vector2(-2000,775), false, 0.0f, 1.0f, 0.6f));
		// Bubbles 2, 3 and 4 all belong to frame 3 and appear one after another.
		yield return StartCoroutine(ShowBubble (2, true,0.0f,4.0f,0.6f));	
		yield return StartCoroutine(ShowBubble (3, true,0.0f,4.0f,0.6f));	
		yield return StartCoroutine(ShowBubble (4, true,0.0f,4.0f,0.6f));	
		yield return StartCoroutine(ShowFrame (4, new Vector2(-2000,775), false, 0.0f, 1.0f, 0.6f));
		yield return StartCoroutine(ShowBubble (5, true,0.0f,4.0f,0.6f));		
		yield return StartCoroutine(ShowPage(1,0.6f,false));
		yield return StartCoroutine(ShowFrame (5, new Vector2(-2000,775), false, 0.0f, 1.0f, 0.6f));
		yield return StartCoroutine(ShowBubble (6, true,0.0f,4.0f,0.6f));	
		yield return StartCoroutine(ShowFrame (6, new Vector2(-2000,775), false, 0.0f, 1.0f, 0.6f));
		yield return StartCoroutine(ShowBubble (7, true,0.0f,4.0f,0.6f));	
		yield return StartCoroutine(ShowFrame (7, new Vector2(-2000,775), false, 0.0f, 1.0f, 0.6f));
		yield return StartCoroutine(ShowBubble (8, true,0.0f,4.0f,0.6f));	
		yield return StartCoroutine(ShowFrame (8, new Vector2(-2000,775), false, 0.0f, 1.0f, 0.6f));
		yield return StartCoroutine(ShowBubble (9, true,0.0f,4.0f,0.6f));	
		yield return StartCoroutine( WaitForPage(2f) );
			
		// Finish is reached only after every ShowPage, ShowFrame, ShowBubble and WaitForPage call
		// has completed.
		Finish();
	}
}
