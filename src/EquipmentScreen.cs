/*
 * Connects an EquipmentBase to the session player and forwards backpack paging to it. Awake sets
 * the player before Start calls ManualStart. It also subscribes SyncBackpackSlots to backpack
 * resizes, and OnDestroy removes that handler.
 */
using UnityEngine;

public class EquipmentScreen : MonoBehaviour
{
	public EquipmentBase equipmentScreenBase;
	public UITexture heroTexture;
	private SessionPlayer currentPlayer;
	
	
	private void Awake()
	{
		this.currentPlayer = Session.GetPlayer();
		this.equipmentScreenBase.currentPlayer = this.currentPlayer;
		ArtifactItemSlots.onBackpackResize += this.equipmentScreenBase.SyncBackpackSlots;
		if (this.heroTexture != null)
		{
			VersusImages.SetSingleTexture(this.heroTexture, this.currentPlayer.HeroMonster, this.heroTexture.gameObject, VersusImageKind.Small);
		}
	}
	
	private void OnDestroy()
	{
		// Without this unsubscribe the static event would keep calling into a destroyed screen.
		ArtifactItemSlots.onBackpackResize -= this.equipmentScreenBase.SyncBackpackSlots;
	}
	
	private void Start()
	{
		// Runs after every Awake, so currentPlayer is already assigned.
		this.equipmentScreenBase.ManualStart();
	}
	
	public void PrevBackpackPage()
	{
		this.equipmentScreenBase.PrevBackpackPage();
	}
	
	public void NextBackpackPage()
	{
		this.equipmentScreenBase.NextBackpackPage();
	}
}
