/*
 * Drives an on-screen joystick from touch input. Update claims the first newly begun hero-move
 * touch, records where it started and shows the two sprites at that spot. On later frames it
 * measures the horizontal drag of that same touch and publishes the result through moveDirection
 * and shouldMove. When the touch disappears, the sprites are hidden and movement stops.
 */
using UnityEngine;

public class Joystick : MonoBehaviour {

    
    private UISprite innerSprite;
    private UISprite outerSprite;
    private bool joystickActivated;
    /// <summary>
    /// Screen position where the claimed touch began; both the sprite placement and the drag offset
    /// are measured from it.
    /// </summary>
    private Vector2 touchpos;

    /// <summary>
    /// Only Left or Right is ever assigned here, and the last value stays after shouldMove goes
    /// false, so readers must check shouldMove first.
    /// </summary>
    internal GraphDirection moveDirection;

    internal bool shouldMove;

	// Use this for initialization
	private void Start () {
	    innerSprite = transform.FindChild("InnerSprite").GetComponent<UISprite>();
        outerSprite = transform.FindChild("OuterSprite").GetComponent<UISprite>();
        joystickActivated = false;
        
        Hide();
	}
	
	// Update is called once per frame
	private void Update () {

	    if (!joystickActivated && The.gameLogic.inputManager.Touches.Count > 0)
	    {
	        foreach(var t in The.gameLogic.inputManager.Touches)
	        {
	            if (t.usage == TouchUsage.HeroMove && t.phase == TouchPhase.Began)
	            {
	                // Retagging the touch marks it as owned by the joystick so the later loop can
	                // find it again; the return skips the drag test on the frame the touch began.
	                t.usage = TouchUsage.HeroMoveByJoystick;
	                joystickActivated = true;
	                touchpos = t.position;
	                Show();
                    Debug.Log("Activated Joystick");
	                return;
	            }
	        }
	    }
	    if (joystickActivated)
	    {
	        if (The.gameLogic.inputManager.Touches.Count == 0)
	        {
	            joystickActivated = false;
                Hide();
	        }
            else
	        {
	            bool touchinputFound = false;
                foreach(var t in The.gameLogic.inputManager.Touches)
	            {
	                if (t.usage == TouchUsage.HeroMoveByJoystick && (t.phase != TouchPhase.Began))
	                {
	                    Vector3 touchDiffVector3 = t.position - touchpos;

                        // The dead zone is a fiftieth of screen width: on a 1000-pixel-wide screen
                        // the finger must move more than 20 pixels sideways. Vertical drag is
                        // ignored.
                        if (touchDiffVector3.x > Screen.width / 50f)
                        {
                            moveDirection = GraphDirection.Right;
                            shouldMove = true;
                        }
                        else if (touchDiffVector3.x < -Screen.width / 50f)
                        {
                            moveDirection = GraphDirection.Left;
                            shouldMove = true;
                        }
                        else
                        {
                            shouldMove = false;
                        }
	                    touchinputFound = true;
	                    break;
	                }
	            }
                // The claimed touch is no longer in the list, so the joystick is released.
                if (!touchinputFound)
                {
                    joystickActivated = false;
                    Hide();
                }
	        }
	    }
	    
	}

    private void Show()
    {
        innerSprite.enabled = true;
        outerSprite.enabled = true;


        // Converts the touch point to an offset from screen centre: a touch at (700,300) on a
        // 1000x600 screen gives (200,0). Odd sizes lose the half pixel to integer division.
        transform.localPosition = touchpos - new Vector2(Screen.width / 2, Screen.height / 2);
    }

    private void Hide()
    {
        Debug.Log("Hide");
        innerSprite.enabled = false;
        outerSprite.enabled = false;
        // Clearing shouldMove here stops movement whenever the joystick hides.
        shouldMove = false;
    }
}
