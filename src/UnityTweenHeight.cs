using UnityEngine;

/// <summary>
/// UnityTweenHeight can be attached to any object with a RectTransform to have its height affected by tween animations.
/// </summary>

[RequireComponent(typeof(RectTransform))]
public class UnityTweenHeight : UITweener
{
	private RectTransform mWidget;

	public float from = 100f;
	public float to = 100f;

	/// <summary>
	/// Linear interpolation rounded to whole units: from 100, to 200, factor 0.25 gives 125.
	/// </summary>
	protected override void OnUpdate (float factor, bool isFinished) {cachedWidget.SetHeight(Mathf.RoundToInt(from * (1f - factor) + to * factor));}

	public RectTransform cachedWidget
	{
		get
		{
			// Lazily caches the RectTransform; RequireComponent guarantees one exists.
			if (mWidget == null)  mWidget = GetComponent<RectTransform>();
			return mWidget;
		}
	}

	public float height { 
		get { return cachedWidget.sizeDelta.y; } 
		set { cachedWidget.SetHeight(value); } 
	}

	static public UnityTweenHeight Begin (RectTransform widget, float duration, int height)
	{		
		UnityTweenHeight comp = UITweener.Begin<UnityTweenHeight>(widget.gameObject, duration);
		// Starts from the current height, so the tween continues from wherever the element is.
		comp.from = widget.sizeDelta.y;
		comp.to = height;
		// A zero or negative duration jumps straight to the end value.
		if (duration <= 0f) comp.Sample(1f, true);
		return comp;
	}
}
