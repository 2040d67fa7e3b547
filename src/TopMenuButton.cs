/*
 * Switches one top menu button between its normal and active colours by recolouring an icon sprite
 * and its shadow sprite. NormalDesign paints the icon blue over a black shadow, while ActiveDesign
 * paints it white over a blue shadow.
 */
using UnityEngine;

public class TopMenuButton : MonoBehaviour
{
    public UIButton IconColor;
    public UIButtonColor IconShadowColor;

    internal Color32 disabledColor = new Color(0f, 0f, 0f, .3f);
    internal Color32 blueColor = NGUIText.ParseColor("56d1ff", 0);

    void Start()
	{

    }
			
	void Update()
	{
    }

    /// <summary>
    /// Any running TweenColor is disabled before it is destroyed, so it stops before the
    /// destruction takes effect and cannot overwrite the colour set below. Both the sprite colour
    /// and the button's defaultColor are then updated, so later hover or press tweens return to the
    /// new colour.
    /// </summary>
    public void NormalDesign()
    {
        var tweenColor1 = IconShadowColor.tweenTarget.GetComponent<TweenColor>();
        var tweenColor2 = IconColor.tweenTarget.GetComponent<TweenColor>();
        
        if (tweenColor1 != null)
        {
            tweenColor1.enabled = false;
            NGUITools.Destroy(tweenColor1);
        }
        if (tweenColor2 != null)
        {
            tweenColor2.enabled = false;
            NGUITools.Destroy(tweenColor2);
        }

        IconColor.tweenTarget.GetComponent<UISprite>().color = blueColor;
        IconColor.defaultColor = blueColor;
        
        IconShadowColor.tweenTarget.GetComponent<UISprite>().color = Color.black;
        IconShadowColor.defaultColor = Color.black;
    }

    /// <summary>
    /// Uses the same tween teardown as NormalDesign, with the two colours swapped.
    /// </summary>
    public void ActiveDesign()
    {
        var tweenColor1 = IconShadowColor.tweenTarget.GetComponent<TweenColor>();
        var tweenColor2 = IconColor.tweenTarget.GetComponent<TweenColor>();
        
        if (tweenColor1 != null)
        {
            tweenColor1.enabled = false;
            NGUITools.Destroy(tweenColor1);
        }
        if (tweenColor2 != null)
        {
            tweenColor2.enabled = false;
            NGUITools.Destroy(tweenColor2);
        }

        IconColor.tweenTarget.GetComponent<UISprite>().color = Color.white;
        IconColor.defaultColor = Color.white;

        IconShadowColor.tweenTarget.GetComponent<UISprite>().color = blueColor ;
        IconShadowColor.defaultColor = blueColor;
    }
}
