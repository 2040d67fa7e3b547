/*
 * Holds per-campaign lfloat tables for the computer opponent, covering skirmish AI enablement,
 * starting and maximum tier, hero enablement and hero level, and hero respawn timing. Each table
 * is a public static dictionary keyed by Campaign, filled once when the type initializes and then
 * read by lookup. Bare numbers such as 1 or 15 become lfloat through an implicit conversion. The
 * other entries are lfloat objects given Curve entries through collection-initializer syntax,
 * which calls the lfloat's Add method once for each inner brace.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CampaignAiSetup 
{
	/// <summary>
	/// HumanCampaign starts from lfloat(0, 0, 0) and adds one Curve, while the other three
	/// campaigns take the constant 1 through implicit conversion.
	/// </summary>
	public static Dictionary<Campaign, lfloat> ComputerSkirmishAiEnabled = new Dictionary<Campaign, lfloat>
	{
		{Campaign.HumanCampaign, new lfloat(0, 0, 0){{new Curve(3, int.MaxValue, 1, 0) }}},
		{Campaign.NatureCampaign, 1},
		{Campaign.AliensCampaign, 1},
		{Campaign.DemoCampaign, 1},
	};

	/// <summary>
	/// Every campaign except DemoCampaign uses the constant 1.5F; DemoCampaign adds two Curve
	/// entries whose third argument is also 1.5F.
	/// </summary>
	public static Dictionary<Campaign, lfloat> ComputerSkirmishAiInitalTier = new Dictionary<Campaign, lfloat>
	{
		{Campaign.HumanCampaign, 1.5F},
		{Campaign.NatureCampaign, 1.5F},
		{Campaign.AliensCampaign, 1.5F},
		{Campaign.DemoCampaign, new lfloat(0, 0, 0){{new Curve(1, 1, 1.5F, 0) }, {new Curve(2, 3, 1.5F, 0) }}},
	};

	/// <summary>
	/// HumanCampaign, NatureCampaign and AliensCampaign have identical seven-Curve blocks, but each
	/// block builds its own objects, so changing one campaign's progression means editing only that
	/// campaign's block. In each block the first Curve passes three arguments and the rest pass
	/// four. DemoCampaign uses the parameterless lfloat constructor with two Curve entries.
	/// </summary>
	public static Dictionary<Campaign, lfloat> ComputerSkirmishAiMaxTier = new Dictionary<Campaign, lfloat>
	{
		{Campaign.HumanCampaign, new lfloat(0, 0, 0){ 
				{ new Curve (1, 4, 1)}, 
				{ new Curve (5, 7, 1.5F, 0)}, 
				{ new Curve (8, 10, 2, 0)}, 
				{ new Curve (11, 13, 2.5F, 0)}, 
				{ new Curve (14, 16, 3, 0)}, 
				{ new Curve (17, 19, 3.5F, 0)}, 
				{ new Curve (20, int.MaxValue, 4, 0)}, }},

		{Campaign.NatureCampaign, new lfloat(0, 0, 0){ 
				{ new Curve (1, 4, 1)}, 
				{ new Curve (5, 7, 1.5F, 0)}, 
				{ new Curve (8, 10, 2, 0)}, 
				{ new Curve (11, 13, 2.5F, 0)}, 
				{ new Curve (14, 16, 3, 0)}, 
				{ new Curve (17, 19, 3.5F, 0)}, 
				{ new Curve (20, int.MaxValue, 4, 0)}, }},

		{Campaign.AliensCampaign, new lfloat(0, 0, 0){ 
				{ new Curve (1, 4, 1)}, 
				{ new Curve (5, 7, 1.5F, 0)}, 
				{ new Curve (8, 10, 2, 0)}, 
				{ new Curve (11, 13, 2.5F, 0)}, 
				{ new Curve (14, 16, 3, 0)}, 
				{ new Curve (17, 19, 3.5F, 0)}, 
				{ new Curve (20, int.MaxValue, 4, 0)}, }},

		{Campaign.DemoCampaign, new lfloat(){ 
				{ new Curve (1, 1, 1.5F)},
				{ new Curve (2, int.MaxValue, 3.5F, 0)}}},
	};

	/// <summary>
	/// Four construction forms appear here: a parameterless lfloat with one Curve, lfloat(1, 0, 0)
	/// with and without a Curve, and lfloat(2, int.MaxValue, 1) with no Curve. DemoCampaign's entry
	/// therefore comes from its constructor arguments alone.
	/// </summary>
	public static Dictionary<Campaign, lfloat> ComputerHeroEnabled = new Dictionary<Campaign, lfloat>
	{
		{Campaign.HumanCampaign, new lfloat(){ { new Curve (4, int.MaxValue, 1)}}},
		{Campaign.NatureCampaign, new lfloat(1, 0, 0){ { new Curve (8, 8, -1F)}}},
		{Campaign.AliensCampaign, new lfloat(1, 0, 0)},
		{Campaign.DemoCampaign, new lfloat(2, int.MaxValue, 1)},
	};

	/// <summary>
	/// Only this table uses the Curve overload that takes a DifficultyLevel first, giving each
	/// campaign one entry for each of Easy, Normal, Hard and Insane. Within a campaign these
	/// entries differ only in the fourth argument, which rises by 5 per step; for HumanCampaign it
	/// goes -15, -10, -5, 0.
	/// </summary>
	public static Dictionary<Campaign, lfloat> ComputerHeroLevel = new Dictionary<Campaign, lfloat>
	{
		{Campaign.HumanCampaign, new lfloat(){ { new Curve (DifficultyLevel.Easy, 4, int.MaxValue, -15, 1)},  
												{ new Curve (DifficultyLevel.Normal, 4, int.MaxValue, -10, 1)},
												{ new Curve (DifficultyLevel.Hard, 4, int.MaxValue, -5, 1)},
												{ new Curve (DifficultyLevel.Insane, 4, int.MaxValue, 0, 1)}}},

		{Campaign.NatureCampaign, new lfloat(){ { new Curve (DifficultyLevel.Easy, 1, int.MaxValue, -10, 1)},
												{ new Curve (DifficultyLevel.Normal, 1, int.MaxValue, -5, 1)},
												{ new Curve (DifficultyLevel.Hard, 1, int.MaxValue, 0, 1)},
												{ new Curve (DifficultyLevel.Insane, 1, int.MaxValue, 5, 1)}}},

		{Campaign.AliensCampaign, new lfloat(){ { new Curve (DifficultyLevel.Easy, 1, int.MaxValue, -10, 1)},
												{ new Curve (DifficultyLevel.Normal, 1, int.MaxValue, -5, 1)},
												{ new Curve (DifficultyLevel.Hard, 1, int.MaxValue, 0, 1)},
												{ new Curve (DifficultyLevel.Insane, 1, int.MaxValue, 5, 1)}}},

		{Campaign.DemoCampaign, new lfloat(){ { new Curve (DifficultyLevel.Easy, 2, int.MaxValue, -15F, 0)},
												{ new Curve (DifficultyLevel.Normal, 2, int.MaxValue, -10, 0)},
												{ new Curve (DifficultyLevel.Hard, 2, int.MaxValue, -5, 0)},
												{ new Curve (DifficultyLevel.Insane, 2, int.MaxValue, 0, 0)}}},
	};

	/// <summary>
	/// NatureCampaign and AliensCampaign use the constant 15, while HumanCampaign and DemoCampaign
	/// add one Curve to lfloat(0, 0, 0), with values 15 and 20.
	/// </summary>
	public static Dictionary<Campaign, lfloat> ComputerHeroRespawnInterval = new Dictionary<Campaign, lfloat>
	{
		{Campaign.HumanCampaign, new lfloat(0, 0, 0){ { new Curve (4, int.MaxValue, 15)}}},
		{Campaign.NatureCampaign, 15},
		{Campaign.AliensCampaign, 15},
		{Campaign.DemoCampaign, new lfloat(0, 0, 0){ { new Curve (2, int.MaxValue, 20)}}},
	};

	/// <summary>
	/// Same shape as the respawn interval table, with constants of 45 and Curve values of 45 for
	/// HumanCampaign and 60 for DemoCampaign.
	/// </summary>
	public static Dictionary<Campaign, lfloat> ComputerHeroRespawnStartTime = new Dictionary<Campaign, lfloat>
	{
		{Campaign.HumanCampaign, new lfloat(0, 0, 0){ { new Curve (4, int.MaxValue, 45)}}},
		{Campaign.NatureCampaign, 45},
		{Campaign.AliensCampaign, 45},
		{Campaign.DemoCampaign, new lfloat(0, 0, 0){ { new Curve (2, int.MaxValue, 60)}}},
	};
}
