/*
 * Serializable containers that pair a GUIStyle with a font size, so the message and window styles
 * can be set in the Inspector.
 */
using UnityEngine;

[System.Serializable]
public class CustomStyle
{
	public GUIStyle Style;
	public int FontSize;
}

[System.Serializable]
public class Style
{
	public CustomStyle MesssageCentredStyle;
	public CustomStyle MesssageSubCentredStyle;
	public CustomStyle MesssageToolStyle;
	public GUIStyle WindowBackground;
}
