/*
 * Unity component that polls the screen size and fullscreen state every frame and, on any change,
 * notifies the onScreenSizeChanged delegate and the UI scaling helpers. It registers itself in
 * GuiBase.screenManager on Awake.
 */
using UnityEngine;
using System.Collections;

public class ScreenManager : MonoBehaviour 
{
	public OnScreenSizeChange onScreenSizeChanged;
	
	private Vector2 lastScreenSize;
	/// <summary>
	/// Last seen fullscreen flag, compared in Update alongside the size.
	/// </summary>
	private bool lastScreenState;
	
	void Awake()
	{
		GuiBase.screenManager = this;
	    lastScreenSize = new Vector2(Screen.width, Screen.height);
        lastScreenState = Screen.fullScreen;

        // Sends the starting size once, if a handler is assigned by then.
        if (onScreenSizeChanged != null)
        {
            onScreenSizeChanged(lastScreenSize, Screen.fullScreen);
        }
	}
	
	void Update()
	{
        Vector2 newScreenSize = new Vector2(Screen.width, Screen.height);
	    if (lastScreenSize != newScreenSize || lastScreenState != Screen.fullScreen)
	    {
	        ResizeScreen();
	    }
	}

   public void ResizeScreen()
    {
        Vector2 newScreenSize = new Vector2(Screen.width, Screen.height);
        // Stored before notifying, so Update does not detect the same change again on the next
        // frame.
        lastScreenSize = newScreenSize;
        lastScreenState = Screen.fullScreen;
        if (onScreenSizeChanged != null)
        {
            onScreenSizeChanged(newScreenSize, Screen.fullScreen);
        }
        UI.RecalculateDpi();
        UIRootAdjustment.OnResize();
        UIOptimizedAnchor.OnResize();
        // A second anchor pass runs 0.1 s later; WaitForSeconds uses scaled time.
        StartCoroutine(ResizeOnceMore());
    }

    private IEnumerator ResizeOnceMore()
    {
        yield return new WaitForSeconds(0.1f);
        UIOptimizedAnchor.OnResize();
    }
}
