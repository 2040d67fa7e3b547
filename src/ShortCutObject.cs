/*
 * Shows the key currently bound to an input action as a small caption on whichever NGUI, Xml or
 * Unity UI labels are assigned, and stretches the matching background to fit. Sync decides
 * visibility from two global shortcut flags and this object's own active flag. It then re-applies
 * the stored key name through SetKey, which looks up the binding in cInput. SetText writes the
 * text, or hides the object when nothing is bound. Start calls Sync(true), so the object is active
 * unless the global flags say otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShortCutObject : MonoBehaviour
{
	private void Start()
	{
		this.Sync(true);
	}

	private void UpdateBackground()
	{
		if (this.backSprite != null)
		{
			// The background is the label width plus 14, with a floor of 28. A 40-wide label gives
			// 54, and a 10-wide label gives 28.
			int width = (int)this.labelXml.GetCurrentWidth();
			this.backSprite.width = Mathf.Max(28, width + 14);
		}
		if (this.backSpriteUnity != null)
		{
			int width = (int)this.labelUnity.rectTransform.sizeDelta.x;
			UnityUIUtils.SetWidth(this.backSpriteUnity, Mathf.Max(28, width + 14));
		}
	}

	private void OnEnable()
	{
		this.UpdateBackground();
	}

	private void SetText(string keyString)
	{
		// An empty key clears every assigned label and hides the object. The background is only
		// resized in the non-empty branch.
		if (!(keyString != string.Empty))
		{
			if (this.labelXml != null)
			{
				this.labelXml.text = string.Empty;
			}
			if (this.labelUnity != null)
			{
				this.labelUnity.text = string.Empty;
			}
			if (this.label != null)
			{
				this.label.text = string.Empty;
			}
			NGUITools.SetActive(base.gameObject, false);
		}
		else
		{
			if (this.labelXml != null)
			{
				this.labelXml.text = keyString;
				this.UpdateBackground();
			}
			if (this.labelUnity != null)
			{
				this.labelUnity.text = keyString;
				this.UpdateBackground();
			}
			if (this.label != null)
			{
				this.label.text = keyString;
			}
			NGUITools.SetActive(base.gameObject, true);
		}
	}

	public void Sync()
	{
		// Unity's overloaded null comparison makes this false for a destroyed component, so calls
		// that arrive after destruction do nothing.
		if (this != null)
		{
			// All three flags must hold for the caption to show. Otherwise the object is hidden
			// and the label text is left untouched.
			if (GuiBase.ShowShortcuts && this.isActiveNow && GlobalSetup.allowShortCuts)
			{
				NGUITools.SetActive(base.gameObject, true);
				this.SetKey(this.keyName);
			}
			else
			{
				NGUITools.SetActive(base.gameObject, false);
			}
		}
	}

	public void Sync(bool b)
	{
		// Records whether this shortcut should be visible before re-checking the global flags.
		this.isActiveNow = b;
		this.Sync();
	}

	public void SetKey(string newKeyName)
	{
		this.keyName = newKeyName;
		// A key whose code text is empty or "None" counts as unbound and hides the caption.
		// Otherwise cInput's display text is shown.
		if (cInput.GetTextKeyCode(newKeyName) != string.Empty && cInput.GetTextKeyCode(newKeyName) != "None")
		{
			this.SetText(cInput.GetText(newKeyName));
		}
		else
		{
			this.SetText(string.Empty);
		}
	}

	public UILabel label;

	public XmlLabel labelXml;

	public XmlSprite backSprite;

	public Text labelUnity;

	public Image backSpriteUnity;

	private bool isActiveNow;

	private string keyName;

	private KeyCode keyCode;
}
