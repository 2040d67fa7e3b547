/*
 * Extension helpers for Unity UI Text, Image and RectTransform. SetText and IsEqualText both route
 * through ConvertText, which turns bracketed hex color tags into Unity rich-text color tags using
 * the replacements table. The size setters change one axis of sizeDelta and keep the other, and
 * the pivot setters map a UIWidget.Pivot through NGUIMath.GetPivotOffset.
 */
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

public static class UnityUIUtils
{
	/// <summary>
	/// Both upper- and lowercase forms of some keys are listed because string.Replace matches
	/// case-sensitively.
	/// </summary>
	private static Dictionary<string, string> replacements = new Dictionary<string, string>()
	{
		{ "[FF8800]", "<color=#ff8800ff>" },
		{ "[AAAAAA]", "<color=#aaaaaaff>" },
		{ "[008000]", "<color=#008000ff>" },
		{ "[888888]", "<color=#888888ff>" },
		{ "[4CF8FF]", "<color=#4cf8ffff>" },
		{ "[FFFFFF]", "<color=#ffffffff>" },
		{ "[FF0000]", "<color=#ff0000ff>" },
		{ "[00FF00]", "<color=#00ff00ff>" },
		{ "[FFFF00]", "<color=#ffff00ff>" },
		{ "[ffffff]", "<color=#ffffffff>" },
		{ "[ff0000]", "<color=#ff0000ff>" },
		{ "[00ff00]", "<color=#00ff00ff>" },
		{ "[ffff00]", "<color=#ffff00ff>" },
		{ "[-]", "</color>" },
	};

	/// <summary>
	/// The int is stored directly as the alpha channel, which Color reads on a 0 to 1 scale, so 0
	/// hides the text and 1 shows it fully.
	/// </summary>
	public static void SetAlpha(this Text labelSmall, int i)
	{
		Color labelColor = labelSmall.color;
		labelColor.a = i;
		labelSmall.color = labelColor;
	}

	public static void SetAlpha(this Image labelSmall, int i)
	{
		Color labelColor = labelSmall.color;
		labelColor.a = i;
		labelSmall.color = labelColor;
	}

	public static void SetPivot(this Image resFrame, UIWidget.Pivot right)
	{
		resFrame.rectTransform.pivot = NGUIMath.GetPivotOffset(right);
	}

	public static void SetPivot(this Text labelDetails, UIWidget.Pivot right)
	{
		labelDetails.rectTransform.pivot = NGUIMath.GetPivotOffset(right);
	}

	public static void SetSpriteName(this Image icon, string s)
	{
		icon.sprite = AtlasConverter.GetSpriteFromName(s, null, true);
	}

	/// <summary>
	/// Looks up the Image on the same GameObject and sets its sprite.
	/// </summary>
	public static void SetSpriteName(this Graphic targetGraphic, string s)
	{
		SetSpriteName(targetGraphic.GetComponent<Image>(), s);
	}

	public static void SetWidth(this Image image, int w)
	{
		image.rectTransform.SetWidth(w);
	}
	
	/// <summary>
	/// Keeps the current height and replaces only the width.
	/// </summary>
	public static void SetWidth(this RectTransform rect, float w)
	{
		rect.sizeDelta = new Vector2(w, rect.sizeDelta.y);
	}

	public static void SetHeight(this RectTransform rect, float h)
	{
		rect.sizeDelta = new Vector2(rect.sizeDelta.x, h);
	}

	public static void SetSize(this RectTransform rectTransform, float w, float h)
	{
		rectTransform.sizeDelta = new Vector2(w, h);
	}

	static public void SetText(this Text priceLabelUnity, string message)
	{
		priceLabelUnity.text = ConvertText(message, priceLabelUnity);
	}

	/// <summary>
	/// Compares against the converted form, so it matches text that was previously stored by
	/// SetText with the same message.
	/// </summary>
	public static bool IsEqualText(this Text priceLabelUnity, string message)
	{
		return priceLabelUnity.text == ConvertText(message, priceLabelUnity);
	}

	public static string ConvertText(string text, Text textLabel = null)
	{
		// Null and empty input both return an empty string before any replacements run.
		if(string.IsNullOrEmpty(text))
		{
			return string.Empty;
		}
		int alpha255=255;
		string s = string.Empty;
		if(textLabel == null || textLabel.supportRichText)
		{
			StringBuilder sb = new StringBuilder(text.Length * 2);

			int lastIndex = 0;
            // Copies the plain text up to each '[', then copies the bracketed span whole. An
            // unmatched '[' copies the rest as it is. For "a[FF0000]b[-]" the loop yields the same
            // string, and the replacements then give "a<color=#ff0000ff>b</color>".
            while (true)
			{
				int nextIndex = text.IndexOf('[', lastIndex);

				if(nextIndex == -1)
				{
					sb.Append(text.Substring(lastIndex));
                    break;
				}
				else
				{				
					sb.Append(text.Substring(lastIndex, nextIndex - lastIndex));
					int indexEnd = text.IndexOf(']', nextIndex + 1);

					if(indexEnd == -1)
					{
						sb.Append(text.Substring(nextIndex));
						break;
					}

					string richString = text.Substring(nextIndex, indexEnd - nextIndex + 1);
					sb.Append(richString);
                    lastIndex = indexEnd + 1;
				}
			}
			s = sb.ToString();
		}
		else
		{
			s = text;
		}

		// Applies each table entry to the whole string in turn, so every occurrence of each tag is
		// replaced.
		foreach(var i in replacements)
		{
			s = s.Replace(i.Key, ApplyHexAlpha(i.Value, alpha255));
		}

		return s;
	}


	static string ApplyHexAlpha(string value, int alpha255)
	{
		// For an alpha below 255, writes it as two lowercase hex digits in place of the trailing
		// "ff>". For example, 128 gives "80", turning "<color=#ff0000ff>" into
		// "<color=#ff000080>".
		if(alpha255 < 255)
		{
			string alphaValue = alpha255.ToString("x2");

			value = value.ToLower().Replace("ff>", alphaValue + ">");
		}
		return value;
	}
}
