/*
 * Holds the slot mode and the mode action shared by every item slot, and pushes changes to all
 * artifact slots.
 */
using System;
using UnityEngine;

public abstract class StandartItemSlot : MonoBehaviour
{
	public enum ItemSlotMode
	{
		Menu,
		Sharpen,
		Repair,
		Sell,
		Equip,
		Delete
	}
	private static StandartItemSlot.ItemSlotMode _SlotMode = StandartItemSlot.ItemSlotMode.Menu;
	public static Action modeAction;

	internal static StandartItemSlot.ItemSlotMode SlotMode
	{
		get
		{
			return StandartItemSlot._SlotMode;
		}
		set
		{
			Debug.Log("Setting slot:" + StandartItemSlot._SlotMode + " " + value);
			// Setting the current mode again only logs; all artifact slots are resynced only on a
			// real change.
			if (StandartItemSlot._SlotMode != value)
			{
				StandartItemSlot._SlotMode = value;
				ArtifactItemSlots.SyncAllArtifacts();
			}
		}
	}

	public static void SetDraggedArtifact(Artifact artifact)
	{
		ArtifactItemSlots.draggedArtifact = artifact;
		ArtifactItemSlots.SyncAllArtifacts();
	}
}
