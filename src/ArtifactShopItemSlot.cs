/*
 * Shows one artifact offered in the shop as a clickable slot and opens the buy popup for it on
 * click. The slot registers itself with ArtifactItemSlots for its lifetime. The shop sets the
 * offered item through SetArtifactInShop, which redraws the name, price, level and icon via
 * UpdateArtifact. Hovering, pressing and dragging are forwarded to ArtifactItemSlots so that
 * related slots light up, and StartHighlight and StopHighlight animate this slot in turn. Dropping
 * a filled backpack ArtifactItemSlot here opens the sell popup, and mouse-wheel input goes to the
 * paging actions given to SetScrollActions.
 */
using System;
using UnityEngine;

public class ArtifactShopItemSlot : MonoBehaviour
{
	private void Awake()
	{
		// The player is cached once here for the tooltip's stat text. Registering in Awake is
		// paired with the removal in OnDestroy.
		this.currentPlayer = Session.GetPlayer();
		ArtifactItemSlots.AddShopItemSlot(this);
	}

	private void OnDestroy()
	{
		ArtifactItemSlots.RemoveShopItemSlot(this);
	}

	private void OnTooltip(bool show)
	{
		// Passing false forces the null branch, which clears the tooltip even when an artifact is
		// present. When shown, the text is the localized name, then stats computed for the cached
		// player with 0 as the second argument, then the description, each on its own line.
		ArtifactInShop artifactInShop = (!show) ? null : this.artifactInShop;
		if (artifactInShop != null)
		{
			UITooltip.ShowText(Localization.Get(this.artifactInShop.ArtifactKind.ToString()) + "\n" + artifactInShop.GetStatsDescription(this.currentPlayer, 0) + "\n" + artifactInShop.GetDescription());
		}
		else
		{
			UITooltip.ShowText(null);
		}
	}

	private void OnHover(bool isOver)
	{
		// Passes the current artifact, null for an empty slot, together with the hover state, so
		// ArtifactItemSlots can highlight or unhighlight related slots.
		ArtifactItemSlots.HighlightSlotsFromShop(this.artifactInShop, isOver);
	}

	private void OnClick()
	{
		// An empty slot ignores clicks.
		if (this.artifactInShop != null)
		{
			GuiBase.ShowArtifactBuyPopup(this.artifactInShop, this, ArtifactSlot.None, 0);
		}
	}

	private void OnSubmit()
	{
	}

	private void OnDoubleClick()
	{
	}

	private void OnPress(bool isPressed)
	{
		// A press keeps the highlight on. On release the highlight is cleared and OnDrop runs with
		// this slot's own object, which resets the drag cursor. Because the object is this slot,
		// the re-highlight step in OnDrop is skipped.
		if (isPressed)
		{
			this.OnHover(true);
		}
		else
		{
			this.OnHover(false);
			this.OnDrop(base.gameObject);
		}
	}

	private void OnSelect(bool selected)
	{
	}

	/// <summary>
	/// Stores the backpack paging callbacks. Either may be null, and OnScroll then ignores that
	/// direction.
	/// </summary>
	public void SetScrollActions(Action prevBackpackPage, Action nextBackpackPage)
	{
		this.prevScrollAction = prevBackpackPage;
		this.nextScrollAction = nextBackpackPage;
	}

	private void OnScroll(float delta)
	{
		// The tooltip is cleared before paging. A positive delta pages back, while a zero or
		// negative delta pages forward.
		this.OnTooltip(false);
		if (delta > 0f)
		{
			if (this.prevScrollAction != null)
			{
				this.prevScrollAction();
			}
		}
		else if (this.nextScrollAction != null)
		{
			this.nextScrollAction();
		}
	}

	private void OnDrag(Vector2 delta)
	{
		// Dragging keeps related slots highlighted and sets the cursor to the artifact's kind
		// name. OnDrop, including the one run on release in OnPress, sets the cursor back to null.
		this.OnHover(true);
		if (this.artifactInShop != null)
		{
			UICursor.Set(this.artifactInShop.ArtifactKind.ToString());
		}
	}

	private void OnDrop(GameObject go)
	{
		// A drop only acts when the dropped object carries an ArtifactItemSlot. Afterwards, the
		// highlight is turned back on for drops that come from any other object.
		UICursor.Set(null);
		Debug.Log(base.name + ": Brosili!! OnDrop:" + go.name);
		ArtifactItemSlot component = go.GetComponent<ArtifactItemSlot>();
		if (component != null)
		{
			this.MyArtifactWasDropped(component);
		}
		if (go != base.gameObject)
		{
			this.OnHover(true);
		}
	}

	private void MyArtifactWasDropped(ArtifactItemSlot artifactItemSlot)
	{
		// Dropping an empty backpack slot does nothing. A filled one opens the sell popup for its
		// artifact.
		if (artifactItemSlot.artifact != null)
		{
			GuiBase.OpenSellPopup(artifactItemSlot.artifact, null);
		}
	}

	private void OnInput(string text)
	{
	}

	private void OnKey(KeyCode key)
	{
	}

	/// <summary>
	/// Redraws when the item changes, and always when the item is null. So calling
	/// SetArtifactInShop() with no argument both empties and refreshes the slot, even if it was
	/// already empty.
	/// </summary>
	internal void SetArtifactInShop(ArtifactInShop item = null)
	{
		if (this.artifactInShop != item || item == null)
		{
			this.artifactInShop = item;
			this.UpdateArtifact();
		}
	}

	public void UpdateArtifact()
	{
		// With no artifact the kind is None, and every widget takes its empty form: the name shows
		// the "ArtifactNone" text, the price and level labels are hidden and the icon is disabled.
		// Each widget is optional and skipped when unassigned.
		ArtifactKind kind = (this.artifactInShop == null) ? ArtifactKind.None : this.artifactInShop.ArtifactKind;
		if (this.artifactName != null)
		{
			this.artifactName.text = ((this.artifactInShop == null) ? Localization.Get("ArtifactNone") : Localization.Get(this.artifactInShop.ArtifactKind.ToString()));
		}
		if (this.priceLabel != null)
		{
			if (this.artifactInShop != null)
			{
				NGUITools.SetActive(this.priceLabel.gameObject, true);
				// The price is shown as, for example, "250 [gold]", with the bracket tag passed to
				// the label unchanged.
				this.priceLabel.text = this.artifactInShop.GetPrice() + " [gold]";
			}
			else
			{
				NGUITools.SetActive(this.priceLabel.gameObject, false);
			}
		}
		if (kind != ArtifactKind.None)
		{
			if (this.lvlLabel != null)
			{
				// Level display is handed to the artifact, which receives both the label and its
				// object.
				this.artifactInShop.SetLevelLabel(this.lvlLabel, this.lvlLabel.gameObject);
			}
		}
		else if (this.lvlLabel != null)
		{
			NGUITools.SetActive(this.lvlLabel.gameObject, false);
		}
		if (this.icon != null)
		{
			if (kind == ArtifactKind.None)
			{
				this.icon.enabled = false;
			}
			else
			{
				this.icon.spriteName = kind.ToString();
				this.icon.enabled = true;
			}
		}
	}

	public void SetSlotState(ArtifactShopItemSlot.ArtifactItemSlotState newSlotState)
	{
	}

	/// <summary>
	/// Lays slots out in one row 115 units apart, so index 3 sits at x = 345.
	/// </summary>
	public void SetPosition(int i)
	{
		base.transform.localPosition = new Vector3((float)(115 * i), 0f, 0f);
	}

	public void StartHighlight()
	{
		TweenScale tweenScale = base.GetComponent<TweenScale>();
		// An enabled TweenScale means a highlight is already running, so repeated calls don't
		// restart it. Otherwise the slot pulses between scale 1.2 and 1 in ping-pong over one
		// second, and the overlay takes the shared highlight color.
		if (tweenScale == null || !tweenScale.enabled)
		{
			tweenScale = TweenScale.Begin(base.gameObject, 1f, Vector3.one);
			tweenScale.from = new Vector3(1.2f, 1.2f, 1.2f);
			tweenScale.method = UITweener.Method.EaseIn;
			tweenScale.style = UITweener.Style.PingPong;
			if (this.artifactColor != null)
			{
				this.artifactColor.color = ArtifactItemSlots.HighlightColor;
			}
		}
	}

	public void StopHighlight()
	{
		// Disabling the tween leaves the scale wherever it stopped, so the scale is reset to one.
		// The overlay color is given zero alpha.
		TweenScale component = base.GetComponent<TweenScale>();
		if (component != null)
		{
			component.enabled = false;
			base.transform.localScale = Vector3.one;
		}
		if (this.artifactColor != null)
		{
			this.artifactColor.color = new Color(255f, 255f, 255f, 0f);
		}
	}

	public void SetShopBase(ShopBase newshopBase)
	{
		this.shopBase = newshopBase;
	}

	/// <summary>
	/// The offered artifact, or null for an empty slot. It is not serialized, so it is assigned at
	/// runtime rather than from the scene.
	/// </summary>
	[NonSerialized]
	internal ArtifactInShop artifactInShop;

	public UISprite icon;

	public UISprite artifactColor;

	public UILabel artifactName;

	public UILabel priceLabel;

	public UILabel lvlLabel;

	private SessionPlayer currentPlayer;

	/// <summary>
	/// Paging callbacks from SetScrollActions; either may stay null.
	/// </summary>
	private Action prevScrollAction;

	private Action nextScrollAction;

	[NonSerialized]
	internal ShopBase shopBase;

	public enum ArtifactItemSlotState
	{
		Empty,
		Full,
		Dragged,
		Locked,
		Closed
	}
}
