/*
 * Animates a scrolling space backdrop. Each frame, two optional UITexture layers are resized to
 * the screen and slide their UV rect horizontally at separate speeds, which gives two scroll
 * rates. StartAlpha fades the whole object in over two seconds.
 */
using UnityEngine;

public class StartBackground : MonoBehaviour
{
	public UITexture space;
	public UITexture space2;
	public float speed = 0.02f;
	public float speed2 = 0.01f;

	void Start ()
	{
		transform.localPosition = new Vector3 (0, 0, 20);
		transform.localScale = new Vector3 (0.5f, 0.5f, 1);
	}

	void updateSpace(UITexture currentSpace, float currentSpeed)
	{
		if (currentSpace != null) {
			Rect currentUVRect = currentSpace.uvRect;
			var width = currentUVRect.width;
			var height = currentUVRect.height;
			// UV size follows the screen against a 768 by 1024 reference; for example, a
			// 1536-pixel-wide screen gets a UV width of 2.
			width = Screen.width / 768f;
			height = Screen.height / 1024f;

			currentSpace.width = (int) (Screen.width / GuiBase.resizeKoef * 2) + 510;
			currentSpace.height = (int) (Screen.height / GuiBase.resizeKoef * 2) + 380;

			// Only x moves, by speed per second, so the scroll runs at the same rate regardless of
			// frame rate.
			currentSpace.uvRect = new Rect(currentUVRect.x + currentSpeed * Time.deltaTime,
			                              currentUVRect.y, width, height);
		}
	}

	void Update ()
	{
		updateSpace(space, speed);
		updateSpace(space2, speed2);
	}

	public void StartAlpha ()
	{
		var ta = TweenAlpha.Begin(gameObject, 2.0f, 1.0f);
		ta.from = 0.0f;
	}
}
