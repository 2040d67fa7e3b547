/*
 * A cheat-only control that destroys itself in Awake unless GlobalSetup.Cheats is set. On click,
 * it removes the player's artifacts of the campaign's initial human race. It then creates and
 * collects one of each non-obsolete artifact kind of that race. Finally it resyncs every artifact
 * slot.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EquipRandomItem : MonoBehaviour
{
	public EquipmentScreen equipmentScreen;
	
	
	private void Awake()
	{
		if (!GlobalSetup.Cheats)
		{
			NGUITools.DestroyImmediate(base.gameObject);
		}
	}
	
	private void OnClick()
	{
		GenerateAllArtifacts();
		ArtifactItemSlots.SyncAllArtifacts();
	}
	
	public static void GenerateAllArtifacts()
	{
		foreach (Artifact p in Session.sessionPlayer.GetArtifactList())
		{
			if (p.Config.Race == Session.CurrentCampaignConfig.InitialHumanPlayer.Race)
			{
				Session.sessionPlayer.DestroyArtifact(p);
			}
		}
		foreach (KeyValuePair<ArtifactKind, ArtifactsConfig> keyValuePair in ArtifactsSetup.Artifacts)
		{
			// Obsolete kinds are skipped, so only current artifacts of that race are granted.
			if (keyValuePair.Value.Race == Session.CurrentCampaignConfig.InitialHumanPlayer.Race && !keyValuePair.Value.Obsolete)
			{
				Artifact artifact = Session.sessionPlayer.CreateArtifact(keyValuePair.Key, 1, null);
				Session.sessionPlayer.CollectArtifactRaw(artifact, true);
			}
		}
	}
}
