/*
 * A slot that offers a purchase through the buy-slot popup. The popup opens either from
 * BuyBackpackSlot or when an ArtifactItemSlot is dropped here, in which case it is handed that
 * slot's artifact. Mouse-wheel input is forwarded to the paging actions of the ArtifactItemSlot
 * linked by SetArtifactItemSlot.
 */
using UnityEngine;

public class BuyArtifactItemSlot : MonoBehaviour
{
	public void SetPrice(int newPrice)
	{
		// Showing the price, such as "40 [ruby]", lifts the icon 14 units. HidePrice moves it back
		// to the origin.
		NGUITools.SetActive(this.price.gameObject, true);
		this.price.text = newPrice + " [ruby]";
		this.icon.localPosition = new Vector3(0f, 14f, 0f);
	}

	public void HidePrice()
	{
		NGUITools.SetActive(this.price.gameObject, false);
		this.icon.localPosition = new Vector3(0f, 0f, 0f);
	}

	public void BuyBackpackSlot()
	{
		// Opens the popup with no artifact, unlike a drop, which passes the dropped artifact.
		GuiBase.OpenBuySlotPopup(null, null);
	}

	private void OnDrop(GameObject go)
	{
		UICursor.Set(null);
		Debug.Log(base.name + ": Brosili!! OnDrop:" + go.name);
		ArtifactItemSlot component = go.GetComponent<ArtifactItemSlot>();
		if (component != null)
		{
			this.MyArtifactWasDropped(component);
		}
	}

	private void MyArtifactWasDropped(ArtifactItemSlot artifactItemSlot)
	{
		// The dropped slot's artifact is passed as it is, null included.
		GuiBase.OpenBuySlotPopup(artifactItemSlot.artifact, null);
	}

	private void OnScroll(float delta)
	{
		// Nothing happens until SetArtifactItemSlot links a slot. A positive delta calls that
		// slot's previous-page action; a zero or negative delta calls its next-page action.
		if (this.artifactItemSlot != null)
		{
			if (delta > 0f)
			{
				if (this.artifactItemSlot.prevScrollAction != null)
				{
					this.artifactItemSlot.prevScrollAction();
				}
			}
			else if (this.artifactItemSlot.nextScrollAction != null)
			{
				this.artifactItemSlot.nextScrollAction();
			}
		}
	}

	public void SetArtifactItemSlot(ArtifactItemSlot newArtifactItemSlot)
	{
		this.artifactItemSlot = newArtifactItemSlot;
	}

	public UILabel price;

	public Transform icon;

	private ArtifactItemSlot artifactItemSlot;
}
