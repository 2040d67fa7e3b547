using UnityEngine;

/// <summary>
/// UnityTweenWidth can be attached to any object with a RectTransform to have its width affected by tween animations.
/// </summary>

[RequireComponent(typeof(RectTransform))]
public class UnityTweenWidth : UITweener
{
	private RectTransform mWidget;

	public float from = 100f;
	public float to = 100f;

	/// <summary>
	/// Width version of the height tween: from 100, to 300, factor 0.5 gives 200.
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished) {cachedWidget.SetWidth(Mathf.RoundToInt(from * (1f - factor) + to * factor));}

	public RectTransform cachedWidget
	{
		get
		{
			if (mWidget == null)  mWidget = GetComponent<RectTransform>();
			return mWidget;
		}
	}

	public float width { 
		get { return cachedWidget.sizeDelta.x; } 
		set { cachedWidget.SetWidth(value); } 
	}

	static public UnityTweenWidth Begin (RectTransform widget, float duration, int width)
	{		
		UnityTweenWidth comp = UITweener.Begin<UnityTweenWidth>(widget.gameObject, duration);
		// Starts from the current width rather than the stored from value.
		comp.from = widget.sizeDelta.x;
		comp.to = width;
		// Non-positive durations apply the final width at once.
		if (duration <= 0f) comp.Sample(1f, true);
		return comp;
	}
}
