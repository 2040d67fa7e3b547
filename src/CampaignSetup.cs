/*
 * Holds every campaign's fixed configuration in one shared dictionary keyed by Campaign. The
 * static constructor builds it once and the rest of the game reads it through the public Campaigns
 * field or through GetUnlockedByDefaultCampaigns. The constructor first fills the dictionary with
 * nested object and collection initializers for players, resources, curve tables and per-level
 * settings. It then walks each campaign's Levels list and stamps every LevelConfig with the key it
 * was found under. The runtime runs that constructor once, before the first access to either
 * static member, and GetUnlockedByDefaultCampaigns only filters the finished table.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A static class is never instantiated, so its only state is the Campaigns field, shared by every
/// caller in the process. Every reader gets the same Levels lists and LevelConfig objects, because
/// nothing here copies or rebuilds the table after the constructor. An edit made through one
/// reader, such as changing a level's properties, is therefore seen by every later reader for the
/// rest of the run. Treat the contents as shared data rather than per-caller copies.
/// </summary>
public static class CampaignSetup
{

	/// <summary>
	/// The table is keyed by Campaign, and each of the five entries built below holds a
	/// CampaignConfig whose Campaign property equals its key. The field is public and not readonly,
	/// so any code can replace the dictionary or add and remove entries. A replacement table would
	/// not get the Campaign stamp on its levels that the static constructor applies, and a removal
	/// changes what GetUnlockedByDefaultCampaigns returns. Reading an absent key through the
	/// indexer throws KeyNotFoundException, so TryGetValue is the lookup that does not throw.
	/// </summary>
	public static Dictionary<Campaign, CampaignConfig> Campaigns;

	/// <summary>
	/// The static constructor runs once, before the first read of Campaigns or the first call to
	/// GetUnlockedByDefaultCampaigns, and its two steps must stay in this order. First the whole
	/// dictionary is built in a single initializer expression; only after every entry exists does
	/// the closing loop tag each level with its campaign key. If anything in the initializer
	/// throws, the type fails to initialize and every later access raises
	/// TypeInitializationException. For example, a key repeated inside any Dictionary initializer
	/// makes Dictionary.Add throw ArgumentException.
	/// </summary>
	static CampaignSetup()
	{
		{
			// Five entries are built: HumanCampaign, NatureCampaign, AliensCampaign, DemoCampaign
			// and None. Each brace item in an initializer is a call to the target's Add method, so
			// Dictionary sections reject repeated keys, and each bare Curve list becomes
			// successive Add calls on the lfloat before it. Values such as 0f, 1 or 10 placed
			// where an lfloat is expected compile through an implicit conversion into lfloat.
			// HumanCampaign has empty Requirements and NatureCampaign lists HumanCampaign.
			// ComputerMainHP is (1000, 1000, 0) for Human, (2000, 2000, 0) for Nature and Aliens,
			// and (2000, 1000, 0) for Demo.
			Campaigns = new Dictionary<Campaign, CampaignConfig>
			{
				{
					Campaign.HumanCampaign,
					new CampaignConfig
					{
						Campaign = Campaign.HumanCampaign,
                        CampaignGroup = CampaignGroup.SteamDefense,
						MusicTrack = new List<MusicTrackKind> {MusicTrackKind.Human2, MusicTrackKind.Human},
						MnStars = 100,
						Requirements = new List<Campaign>(),
						OutroScene = "HumanFinishComix",
						NeededStars = new lfloat(0, 0, 0)
							{
								new Curve(
									start : 1,
									end : 24,
									yOffset : 0f,
									multiplier : 0f
									),

								new Curve(
									start : 2,
									end : 24,
									yOffset : 4f,
									multiplier : 0f
									),

								new Curve(
									start : 3,
									end : 24,
									yOffset : 4f,
									multiplier : 0f
									),

								new Curve(
									start : 4,
									end : 24,
									yOffset : 1f,
									multiplier : 2f
									),

								new Curve(
									start : 8,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 12,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 16,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 21,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),
							},
						InitialHumanPlayer = new InitialProgress
						{
							HeroMonster = MonsterKind.SteamHero,
							Race = Race.Human,
							SessionProgress = new SessionProgress
							{
								BuildingLevel = new Dictionary<BuildingKind, pint>
									{
										{BuildingKind.Lumbermill, 1}
									},
								MonsterLevel = new Dictionary<MonsterKind, pint>
									{
										{MonsterKind.RevoGirl, 1}
									},
								HeroSpellLevel = new Dictionary<SpellKind, pint>
									{
										{ SpellKind.Healing, 1 },
										{ SpellKind.SteamReload, 1 },
										{ SpellKind.SteamShot, 1 }
									}
							}
						},
						ResearchedSpells = new List<SpellKind>
							{
								SpellKind.Healing,
								SpellKind.SteamReload,
								SpellKind.SteamShot
							},
						ComputerRace = Race.Nature,
						BuildingsMinLevel = new Dictionary<BuildingKind, lfloat>
							{
								{
									BuildingKind.Lumbermill,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 1,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 2,
												end : 5,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 9,
												yOffset : 3f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 10,
												end : 13,
												yOffset : 4f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 14,
												end : 17,
												yOffset : 5f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 18,
												end : 21,
												yOffset : 6f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 22,
												end : int.MaxValue,
												yOffset : 7f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.CrystalMine,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 7,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 8,
												end : 17,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 18,
												end : int.MaxValue,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
							},
						SpellMinLevel = new Dictionary<SpellKind, lfloat>
							{
								{
									SpellKind.Healing,
									new lfloat
									{
										{
											new Curve(
												start : 3,
												end : int.MaxValue,
												yOffset : 1f,
												multiplier : 0f
												)
										}
									}
								},
							},
						MonsterMinLevel = new Dictionary<MonsterKind, lfloat>()
								{
								},
						AiBuildingsConstructionLevel = new Dictionary<BuildingKind, lfloat>
							{
								{
									BuildingKind.Lumbermill,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 1,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 2,
												end : 5,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 7,
												yOffset : 3f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 8,
												end : 9,
												yOffset : 4f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 10,
												end : 12,
												yOffset : 5f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 13,
												end : 14,
												yOffset : 6f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 15,
												end : 17,
												yOffset : 7f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 18,
												end : 19,
												yOffset : 8f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 20,
												end : 21,
												yOffset : 9f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 22,
												end : int.MaxValue,
												yOffset : 10f,
												multiplier : 0f
												)
										}
	                                }
								},
								{
									BuildingKind.CrystalMine,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 2,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 3,
												end : 5,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 11,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 12,
												end : int.MaxValue,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.ElfCamp,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 1,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 2,
												end : 5,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 7,
												yOffset : 3f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 8,
												end : 9,
												yOffset : 4f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 10,
												end : 12,
												yOffset : 5f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 13,
												end : 14,
												yOffset : 6f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 15,
												end : 17,
												yOffset : 7f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 18,
												end : 19,
												yOffset : 8f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 20,
												end : 21,
												yOffset : 9f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 22,
												end : int.MaxValue,
												yOffset : 10f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.ElfCaveHut,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 2,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 3,
												end : 5,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 11,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 12,
												end : int.MaxValue,
												yOffset : 3f,
												multiplier : 0f
												)
										}
                                    }
								},
								{
									BuildingKind.BloomingWood,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 8,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 9,
												end : 16,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 17,
												end : 24,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.PredatorFlower,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 8,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 9,
												end : 16,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 17,
												end : 24,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.CrystalTemple,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 8,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 9,
												end : 16,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 17,
												end : 24,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.ElvenGates,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 8,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 9,
												end : 16,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 17,
												end : 24,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
							},
						ComputerMainHP = new lfloat(1000, 1000, 0),
						ComputerMainArmor = new lfloat(14f, 3f, 0f),
						DefaultPlayers = new Dictionary<Player, SessionPlayer>
				{
					{ Player.Computer, new SessionPlayer { Name = "Computer", HeroMonster = MonsterKind.Elf, Race = Race.Nature } },
					{ Player.ComputerAlly, new SessionPlayer { Name = "ComputerAlly", Race = Race.Nature } },
					{ Player.HumanAlly, new SessionPlayer { Name = "HumanAlly", Race = Race.Human } },
					{ Player.AgainstAll, new SessionPlayer { Name = "AgainstAll", Race = Race.Aliens } },
					{ Player.Neutral, new SessionPlayer { Name = "Neutral", Race = Race.Aliens } }
				},
						MaxDefaultHumanMonsterLevel = 20,
						HumanInitialResources = new GameResourcesLevel
								{
									{ResourceType.Wood, new lfloat(250)},
									{ResourceType.Crystal, 0f},
								},
						ComputerInitialResources = new GameResourcesLevel
								{
									{ResourceType.Wood, 250f},
									{ResourceType.Crystal, 0f},
								},

						ComputerSkirmishWoodCrustalsRatio = new lfloat((lfloat)(23f / 9f)),

						Levels = new List<LevelConfig>
							{
                                //01
								new LevelConfig
								{
									// Level 1 of HumanCampaign carries the most overrides in this
									// list. It sets an intro scene, LoadScene2, DisableHelperAi,
									// UnlockedByDefault, DontShowUpgradeScreen and Insane as
									// DefaultDifficulty. It also gives Player.Human 180 as the
									// first GameResources argument and gives HumanAlly the
									// SteamHeroEnemy hero. Across all 24 levels, Index equals list
									// position plus one and Scene equals Name. Only levels 1, 2
									// and 5 set Human InitialResources (180, 300, 200), and only
									// levels 21 and 22 make the Computer Human-race. None of these
									// initializers sets Campaign; the constructor's closing loop
									// fills it.
									Scene = "level01",
									Name = "level01",
                                    IntroScene = "level01comix",
									Index = 1,
									LoadScene2 = true,
									DisableHelperAi = true,
									UnlockedByDefault = true,
									EnemyMonster = MonsterKind.ElfArcher,
									DefaultDifficulty = DifficultyLevel.Insane,
									DontShowUpgradeScreen = true,
									InitialResources = new Dictionary<Player, GameResources>
									    {
									        { Player.Human, new GameResources(180, 0, 0, 0) },
									    },
									Music = MusicTrackKind.HumanSmallest,
									Players = new Dictionary<Player, InitialProgress>
									    {
									        {
                                                Player.HumanAlly, new InitialProgress()
                                                {
                                                    HeroMonster = MonsterKind.SteamHeroEnemy,
                                                }
                                            }
									    },
								},
                                //02
								new LevelConfig
									{
										Scene = "level02",
										Name = "level02",
										Index = 2,
										DisableHelperAi = true,
										EnemyMonster = MonsterKind.ElfArcher,
										DefaultDifficulty = DifficultyLevel.Insane,
										InitialResources = new Dictionary<Player, GameResources>
											{
												{Player.Human, new GameResources(300, 0, 0, 0)},
											},
										Music = MusicTrackKind.HumanSmallest,
									},
                                //03
								new LevelConfig
									{
										Scene = "level03",
										Name = "level03",
										Index = 3,
										DisableHelperAi = true,
										EnemyMonster = MonsterKind.UnknownMonster,
										EnemyMonsterAlternative = MonsterKind.Ufo,
										Music = MusicTrackKind.HumanMedium,
										AdditionalComputerSpells = new Dictionary<SpellKind, int>
										{
											{SpellKind.GlobalLightning, 1}
										},
									},
                                //04
								new LevelConfig
									{
										Scene = "level04",
										Name = "level04",
										IntroScene = "level04comix",
										Index = 4,
										AdditionalComputerSpells = new Dictionary<SpellKind, int>
										{
											{SpellKind.GlobalLightning, 1},
											{SpellKind.ChainLightning, 1}
										},
									},
                                //05
								new LevelConfig
									{
										Scene = "level05",
										Name = "level05",
										Index = 5,
										InitialResources = new Dictionary<Player, GameResources>
											{
												{Player.Human, new GameResources(200, 0, 0, 0)},
											},
									},
                                //06
								new LevelConfig
									{
										Scene = "level06",
										Name = "level06",
										IntroScene = "level05comix",
										Index = 6,
										EnemyMonster = MonsterKind.ScorpionBoss,
										ComputerDisabledSpells = new HashSet<SpellKind>()
									},
                                //07
								new LevelConfig
									{
										Scene = "level07",
										Name = "level07",
										Index = 7,
										EnemyMonster = MonsterKind.ElfArcherBoss,
									},
                                //08
									new LevelConfig
									{
										Scene = "level08",
										Name = "level08",
										Index = 8,
									},
                                //09
									new LevelConfig
									{
										Scene = "level09",
										Name = "level09",
										Index = 9,
										EnemyMonster = MonsterKind.Dragon,
										AdditionalComputerSpells = new Dictionary<SpellKind, int>
										    {
										        { SpellKind.GlobalLightning, 1 }
										    },
									},
                                //10
                                    new LevelConfig
									{
										Scene = "level10",
										Name = "level10",
										Index = 10,
									},
                                //11
									new LevelConfig
									{
										Scene = "level11",
										Name = "level11",
										Index = 11,
									},
                                //12
									new LevelConfig
									{
										Scene = "level12",
										Name = "level12",
										Index = 12,
									},
                                //13
									new LevelConfig
									{
										Scene = "level13",
										Name = "level13",
										Index = 13,
									},
                                //14
									new LevelConfig
									{
										Scene = "level14",
										Name = "level14",
										Index = 14,
									},
                                //15
									new LevelConfig
									{
										Scene = "level15",
										Name = "level15",
										Index = 15,
									},
                                //16
									new LevelConfig
									{
										Scene = "level16",
										Name = "level16",
										Index = 16,
									},
                                //17
									new LevelConfig
									{
										Scene = "level17",
										Name = "level17",
										Index = 17,
									},
                                //18
									new LevelConfig
									{
										Scene = "level18",
										Name = "level18",
										Index = 18,
									},
                                //19
									new LevelConfig
									{
										Scene = "level19",
										Name = "level19",
										Index = 19,
									},
                                //20
									new LevelConfig
									{
										Scene = "level20",
										Name = "level20",
										Index = 20,
                                        OutroScene = "level21comix",
                                    },
                                    //21
									new LevelConfig
									{
										Scene = "level21",
										Name = "level21",
										Index = 21,
										EnemyMonster = MonsterKind.SteamHeroEnemy,
										Players = new Dictionary<Player, InitialProgress>()
											{
                                                {
                                                    Player.Computer,
                                                    new InitialProgress ()
                                                    {
                                                        Race = Race.Human,
                                                        HeroMonster = MonsterKind.SteamHeroEnemy,
                                                    }
                                                },
                                                {
                                                    Player.Human,
                                                    new InitialProgress
                                                    {
                                                        Race = Race.Human,
                                                        HeroMonster = MonsterKind.SteamHeroEnemy,
                                                        SessionProgress =  new SessionProgress()
                                                        {
                                                            HeroSpellLevel = new Dictionary<SpellKind, pint>()
                                                            {
                                                                { SpellKind.JetPack, 1}
                                                            },
                                                        },
                                                    }
                                                },
                                            },
									},
									//22
									new LevelConfig
									{
										Scene = "level22",
										Name = "level22",
										Index = 22,
										EnemyMonster = MonsterKind.SteamHeroEnemy,
										Players = new Dictionary<Player, InitialProgress>()
											{
                                                {
                                                    Player.Computer,
                                                    new InitialProgress ()
                                                    {
                                                        Race = Race.Human,
                                                        HeroMonster = MonsterKind.SteamHeroEnemy,
                                                    }
                                                },
                                            },
									},
                                //23
                                    new LevelConfig
									{
										Name = "level23",
										Scene = "level23",
										Index = 23,
                                    },
                                //24
                                    new LevelConfig
									{
										Scene = "level24",
										Name = "level24",
										Index = 24,
									},
							},
						EndlessLevel = new List<LevelConfig>
							{
								new LevelConfig
									{
										// These four endless levels are kept apart from Levels and
										// set only Scene, LevelKind.Endless and Insane difficulty,
										// with no Name or Index. The closing loop walks Levels
										// alone, so these objects get no Campaign value from this
										// class. This list ends HumanCampaign. Its NeededStars
										// adds eight curves that all end at 24 and start at 1, 2,
										// 3, 4, 8, 12, 16 and 21. Its BuildingsMinLevel gives
										// Lumbermill seven contiguous bands, 1 up to int.MaxValue,
										// with yOffset rising from 1 to 7 and multiplier 0
										// throughout.
										Scene = "LevelEndless01",
										LevelKind = LevelKind.Endless,
										DefaultDifficulty = DifficultyLevel.Insane
									},
								new LevelConfig
									{
										Scene = "LevelEndless02",
										LevelKind = LevelKind.Endless,
										DefaultDifficulty = DifficultyLevel.Insane
									},
								new LevelConfig
									{
										Scene = "LevelEndless03",
										LevelKind = LevelKind.Endless,
										DefaultDifficulty = DifficultyLevel.Insane
									},
								new LevelConfig
									{
										Scene = "LevelEndless04",
										LevelKind = LevelKind.Endless,
										DefaultDifficulty = DifficultyLevel.Insane
									}
							}
					}
				},
				{
					Campaign.NatureCampaign,
					new CampaignConfig
					{
						Campaign = Campaign.NatureCampaign,
                        CampaignGroup = CampaignGroup.SteamDefense,
						MusicTrack = new List<MusicTrackKind> {MusicTrackKind.Nature},
						MnStars = 100,
                        NeededRuby = 50,
                        NeededFriends = 10,
                        NeededVip = true,

						NeededStars = new lfloat(0, 0, 0)
							{
								new Curve(
									start : 1,
									end : 24,
									yOffset : 0f,
									multiplier : 1f
									),

								new Curve(
									start : 4,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 8,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 12,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 16,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 20,
									end : 24,
									yOffset : 1f,
									multiplier : 2f
									),

								new Curve(
									start : 24,
									end : 24,
									yOffset : 0f,
									multiplier : 0f
									),
							},
						Requirements = new List<Campaign>
							{
								Campaign.HumanCampaign,
							},
						OutroScene = "StarringComixScene",
						InitialHumanPlayer = new InitialProgress
						{
							Race = Race.Nature,
							HeroMonster = MonsterKind.Elf,
							SessionProgress = new SessionProgress
							{
								BuildingLevel = new Dictionary<BuildingKind, pint>
									{
										{BuildingKind.BloomingWood, 1}
									},
								MonsterLevel = new Dictionary<MonsterKind, pint>
									{
										{MonsterKind.ElfArcher, 1}
									},
								HeroSpellLevel = new Dictionary<SpellKind, pint>
									{
										{ SpellKind.Healing, 1 },
										{ SpellKind.Lightning, 1 },
									}
							}
						},
						ResearchedSpells = new List<SpellKind>
							{
								SpellKind.Lightning,
								SpellKind.Healing,
							},
						ComputerRace = Race.Human,
						BuildingsMinLevel = new Dictionary<BuildingKind, lfloat>
							{
								{
									BuildingKind.BloomingWood,
									new lfloat(0, 0, 0)
									{
									}
								},
								{
									BuildingKind.CrystalTemple,
									new lfloat(0, 0, 0)
									{
                                    }
								},
							},
						SpellMinLevel = new Dictionary<SpellKind, lfloat>
							{
							},
						MonsterMinLevel = new Dictionary<MonsterKind, lfloat>
							{
							},
						ComputerMainHP = new lfloat(2000, 2000, 0),
						ComputerMainArmor = new lfloat(14f, 3f, 0f),
						DefaultPlayers = new Dictionary<Player, SessionPlayer>
				{
					{ Player.Computer, new SessionPlayer { Name = "Computer", HeroMonster = MonsterKind.SteamHeroEnemy, Race = Race.Human } },
					{ Player.ComputerAlly, new SessionPlayer { Name = "ComputerAlly", Race = Race.Human } },
					{ Player.HumanAlly, new SessionPlayer { Name = "HumanAlly", Race = Race.Nature } },
					{ Player.AgainstAll, new SessionPlayer { Name = "AgainstAll", Race = Race.Aliens } },
					{ Player.Neutral, new SessionPlayer { Name = "Neutral", Race = Race.Aliens } }
				},
						MaxDefaultHumanMonsterLevel = 20,
						HumanInitialResources = new GameResourcesLevel
								{
									{ResourceType.Wood, 250f},
									{ResourceType.Crystal, 0f},
								},
						ComputerInitialResources = new GameResourcesLevel
								{
									{ResourceType.Wood, 250f},
									{ResourceType.Crystal, 0f},
								},
						ComputerSkirmishWoodCrustalsRatio = new lfloat((lfloat)(23f / 9f)),
						AiBuildingsConstructionLevel = new Dictionary<BuildingKind, lfloat>
							{
								{
									BuildingKind.Lumbermill,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 1,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 2,
												end : 5,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 7,
												yOffset : 3f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 8,
												end : 9,
												yOffset : 4f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 10,
												end : 12,
												yOffset : 5f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 13,
												end : 14,
												yOffset : 6f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 15,
												end : 17,
												yOffset : 7f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 18,
												end : 19,
												yOffset : 8f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 20,
												end : 21,
												yOffset : 9f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 22,
												end : int.MaxValue,
												yOffset : 10f,
												multiplier : 0f
												)
										}
	                                }
								},
								{
									BuildingKind.CrystalMine,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 2,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 3,
												end : 5,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 11,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 12,
												end : int.MaxValue,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.ElfCamp,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 1,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 2,
												end : 5,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 7,
												yOffset : 3f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 8,
												end : 9,
												yOffset : 4f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 10,
												end : 12,
												yOffset : 5f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 13,
												end : 14,
												yOffset : 6f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 15,
												end : 17,
												yOffset : 7f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 18,
												end : 19,
												yOffset : 8f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 20,
												end : 21,
												yOffset : 9f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 22,
												end : int.MaxValue,
												yOffset : 10f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.ElfCaveHut,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 2,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 3,
												end : 5,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 11,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 12,
												end : int.MaxValue,
												yOffset : 3f,
												multiplier : 0f
												)
										}
                                    }
								},
								{
									BuildingKind.BloomingWood,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 8,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 9,
												end : 16,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 17,
												end : 24,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.PredatorFlower,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 8,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 9,
												end : 16,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 17,
												end : 24,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.CrystalTemple,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 8,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 9,
												end : 16,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 17,
												end : 24,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.ElvenGates,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 8,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 9,
												end : 16,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 17,
												end : 24,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.Cage,
                                    1
								},
							},
						Levels = new List<LevelConfig>
							{
                                //01
								new LevelConfig
									{
										// Level 1 of NatureCampaign is the only level in its list
										// marked UnlockedByDefault and the only one with an intro
										// scene. As in the human list, Index runs from 1 to 24 in
										// list order and Scene matches Name throughout. Three
										// levels override the Computer player. Level 8 makes it
										// Nature-race with EntBoss as EnemyMonster. Levels 20 and
										// 21 each make it a Nature Computer whose HeroMonster and
										// EnemyMonster are both Druid. No level in this list sets
										// InitialResources, DefaultDifficulty or
										// AdditionalComputerSpells.
										Scene = "nature01",
										Name = "nature01",
                                        IntroScene = "nature01comix",
										Index = 1,
										UnlockedByDefault = true
									},
                                //02
								new LevelConfig
									{
										Scene = "nature02",
										Name = "nature02",
										Index = 2,
									},
                                //03
								new LevelConfig
									{
										Scene = "nature03",
										Name = "nature03",
										Index = 3,
									},
                                //04
								new LevelConfig
									{
										Scene = "nature04",
										Name = "nature04",
										Index = 4,
									},
                                //05
								new LevelConfig
									{
										Scene = "nature05",
										Name = "nature05",
										Index = 5,
									},
                                //06
								new LevelConfig
									{
										Scene = "nature06",
										Name = "nature06",
										Index = 6,
									},

                                //07
								new LevelConfig
									{
										Scene = "nature07",
										Name = "nature07",
										Index = 7,
									},
                                //08
                                    new LevelConfig
									{
										Scene = "nature08",
										Name = "nature08",
										Index = 8,
										EnemyMonster = MonsterKind.EntBoss,
										Players = new Dictionary<Player, InitialProgress>
                                            {
                                                {
                                                    Player.Computer,
                                                    new InitialProgress
                                                        {
                                                            Race = Race.Nature,
                                                        }
                                                },
                                            },
                                    },
                                //09
									new LevelConfig
									{
										Scene = "nature09",
										Name = "nature09",
										Index = 9,
									},
                                //10
									new LevelConfig
									{
										Scene = "nature10",
										Name = "nature10",
										Index = 10,
									},
                                //11
									new LevelConfig
									{
										Scene = "nature11",
										Name = "nature11",
										Index = 11,
									},
                                //12
									new LevelConfig
									{
										Scene = "nature12",
										Name = "nature12",
										Index = 12,
									},
                                //13
									new LevelConfig
									{
										Scene = "nature13",
										Name = "nature13",
										Index = 13,
									},
                                //14
									new LevelConfig
									{
										Scene = "nature14",
										Name = "nature14",
										Index = 14,
									},
                                //15
									new LevelConfig
									{
										Scene = "nature15",
										Name = "nature15",
										Index = 15,
									},
                                //16
									new LevelConfig
									{
										Scene = "nature16",
										Name = "nature16",
										Index = 16,
									},
                                //17
									new LevelConfig
									{
										Scene = "nature17",
										Name = "nature17",
										Index = 17,
									},
                                //18
									new LevelConfig
									{
										Scene = "nature18",
										Name = "nature18",
										Index = 18,
									},
                                //19
									new LevelConfig
									{
										Scene = "nature19",
										Name = "nature19",
										Index = 19,
									},
                                //20
									new LevelConfig
									{
										Scene = "nature20",
										Name = "nature20",
										Index = 20,
										EnemyMonster = MonsterKind.Druid,
										Players = new Dictionary<Player, InitialProgress>()
											{
                                                {
                                                    Player.Computer,
                                                    new InitialProgress
                                                        {
                                                            Race = Race.Nature,
                                                            HeroMonster = MonsterKind.Druid,
                                                        }
                                                },
                                            },
                                    },
                                //21
									new LevelConfig
									{
										Scene = "nature21",
										Name = "nature21",
										Index = 21,
										EnemyMonster = MonsterKind.Druid,
										Players = new Dictionary<Player, InitialProgress>()
											{
                                                {
                                                    Player.Computer,
                                                    new InitialProgress
                                                        {
                                                            Race = Race.Nature,
                                                            HeroMonster = MonsterKind.Druid,
                                                        }
                                                },
                                            },
                                    },
                                //22
									new LevelConfig
									{
										Scene = "nature22",
										Name = "nature22",
										Index = 22,
									},
                                //23
                                    new LevelConfig
									{
										Name = "nature23",
										Scene = "nature23",
										Index = 23,
                                    },
                                //24
                                    new LevelConfig
									{
										Scene = "nature24",
										Name = "nature24",
										Index = 24,
									},
							},
						EndlessLevel = new List<LevelConfig>
							{
								new LevelConfig
									{
										// These endless levels use the same four scene names as
										// HumanCampaign's but are separate new LevelConfig
										// objects, so editing one campaign's endless entries
										// leaves the other's unchanged. Like those, they are
										// outside Levels and are never tagged with a Campaign.
										// This list ends NatureCampaign. Its BuildingsMinLevel
										// entries for BloomingWood and CrystalTemple are lfloat(0,
										// 0, 0) with no curves added. Its
										// AiBuildingsConstructionLevel repeats HumanCampaign's
										// eight tables curve for curve and adds Cage as a plain 1
										// converted to lfloat.
										Scene = "LevelEndless01",
										LevelKind = LevelKind.Endless,
										DefaultDifficulty = DifficultyLevel.Insane
									},
								new LevelConfig
									{
										Scene = "LevelEndless02",
										LevelKind = LevelKind.Endless,
										DefaultDifficulty = DifficultyLevel.Insane
									},
								new LevelConfig
									{
										Scene = "LevelEndless03",
										LevelKind = LevelKind.Endless,
										DefaultDifficulty = DifficultyLevel.Insane
									},
								new LevelConfig
									{
										Scene = "LevelEndless04",
										LevelKind = LevelKind.Endless,
										DefaultDifficulty = DifficultyLevel.Insane
									}
							}
					}
				},
				{
					Campaign.AliensCampaign,
					new CampaignConfig
					{
						Campaign = Campaign.AliensCampaign,
                        CampaignGroup = CampaignGroup.SteamDefense,
						MusicTrack = new List<MusicTrackKind> {MusicTrackKind.Aliens},
						ComingSoon = true,
						MnStars = 100,
						NeededStars = new lfloat(0, 0, 0)
							{
								new Curve(
									start : 1,
									end : 24,
									yOffset : 0f,
									multiplier : 1f
									),

								new Curve(
									start : 4,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 8,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 12,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 16,
									end : 24,
									yOffset : 1f,
									multiplier : 1f
									),

								new Curve(
									start : 20,
									end : 24,
									yOffset : 1f,
									multiplier : 2f
									),

								new Curve(
									start : 24,
									end : 24,
									yOffset : 0f,
									multiplier : 0f
									),
							},
						Requirements = new List<Campaign>
							{
								Campaign.AliensCampaign
							},
						InitialHumanPlayer = new InitialProgress
						{
							Race = Race.Aliens,
							HeroMonster = MonsterKind.AlienHero,
							SessionProgress = new SessionProgress
							{
								BuildingLevel = new Dictionary<BuildingKind, pint>
									{
										{BuildingKind.WoodPowerStation, 1}
									},
								MonsterLevel = new Dictionary<MonsterKind, pint>
									{
										{MonsterKind.AlienWithGun, 1}
									},
								HeroSpellLevel = new Dictionary<SpellKind, pint>
									{
										{ SpellKind.Healing, 1 },
										{ SpellKind.AlienShot, 1 },
									}
							}
						},
						ResearchedSpells = new List<SpellKind>
							{
								SpellKind.AlienShot,
								SpellKind.Healing,
							},
						ComputerRace = Race.Human,
						BuildingsMinLevel = new Dictionary<BuildingKind, lfloat>
							{
								{
									BuildingKind.WoodPowerStation,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 1,
												yOffset : 3f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 2,
												end : 5,
												yOffset : 4f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 7,
												yOffset : 5f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 8,
												end : 9,
												yOffset : 6f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 10,
												end : 12,
												yOffset : 7f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 13,
												end : 14,
												yOffset : 8f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 15,
												end : 17,
												yOffset : 9,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 18,
												end : 19,
												yOffset : 10,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 20,
												end : int.MaxValue,
												yOffset : 10,
												multiplier : 0f
												)
										}
                                    }
								},
								{
									BuildingKind.SolarPowerStation,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 2,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 3,
												end : 5,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 11,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 12,
												end : int.MaxValue,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
							},
						SpellMinLevel = new Dictionary<SpellKind, lfloat>
							{
							},
						MonsterMinLevel = new Dictionary<MonsterKind, lfloat>
											{
											},
						AiBuildingsConstructionLevel = new Dictionary<BuildingKind, lfloat>
							{
								{
									BuildingKind.Lumbermill,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 1,
												yOffset : 3f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 2,
												end : 5,
												yOffset : 4f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 7,
												yOffset : 5f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 8,
												end : 9,
												yOffset : 6f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 10,
												end : 12,
												yOffset : 7f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 13,
												end : 14,
												yOffset : 8f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 15,
												end : 17,
												yOffset : 9,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 18,
												end : 19,
												yOffset : 10,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 20,
												end : int.MaxValue,
												yOffset : 10,
												multiplier : 0f
												)
										},
									}
								},
								{
									BuildingKind.CrystalMine,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 2,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 3,
												end : 5,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 11,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 12,
												end : int.MaxValue,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.WoodPowerStation,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 1,
												yOffset : 3f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 2,
												end : 5,
												yOffset : 4f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 7,
												yOffset : 5f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 8,
												end : 9,
												yOffset : 6f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 10,
												end : 12,
												yOffset : 7f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 13,
												end : 14,
												yOffset : 8f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 15,
												end : 17,
												yOffset : 9,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 18,
												end : 19,
												yOffset : 10,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 20,
												end : int.MaxValue,
												yOffset : 10,
												multiplier : 0f
												)
										}
									}
								},
								{
									BuildingKind.SolarPowerStation,
									new lfloat(0, 0, 0)
									{
										{
											new Curve(
												start : 1,
												end : 2,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 3,
												end : 5,
												yOffset : 1f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 6,
												end : 11,
												yOffset : 2f,
												multiplier : 0f
												)
										},
										{
											new Curve(
												start : 12,
												end : int.MaxValue,
												yOffset : 3f,
												multiplier : 0f
												)
										}
									}
								},
							},
						ComputerMainHP = new lfloat(2000, 2000, 0),
						ComputerMainArmor = new lfloat(14f, 3f, 0f),
						DefaultPlayers = new Dictionary<Player, SessionPlayer>
				{
					{ Player.Computer, new SessionPlayer { Name = "Computer", HeroMonster = MonsterKind.SteamHero, Race = Race.Human } },
					{ Player.ComputerAlly, new SessionPlayer { Name = "ComputerAlly", Race = Race.Human } },
					{ Player.HumanAlly, new SessionPlayer { Name = "HumanAlly", Race = Race.Nature } },
					{ Player.AgainstAll, new SessionPlayer { Name = "AgainstAll", Race = Race.Nature } },
					{ Player.Neutral, new SessionPlayer { Name = "Neutral", Race = Race.Nature } }
				},
						MaxDefaultHumanMonsterLevel = 20,
						HumanInitialResources = new GameResourcesLevel
								{
									{ResourceType.Wood, new lfloat(250)},
									{ResourceType.Crystal, 0f},
								},
						ComputerInitialResources = new GameResourcesLevel
								{
									{ResourceType.Wood, 250f},
									{ResourceType.Crystal, 0f},
								},
						ComputerSkirmishWoodCrustalsRatio = new lfloat((lfloat)(23f / 9f)),

						Levels = new List<LevelConfig>
							{
                                //01
								new LevelConfig
									{
										// AliensCampaign's 24 levels set only Scene, Name and
										// Index, with Index equal to list position plus one, and
										// only level 1 is UnlockedByDefault. The campaign is the
										// only entry in the table marked ComingSoon, and it sets
										// no EndlessLevel and no OutroScene. Its WoodPowerStation
										// tables in both BuildingsMinLevel and
										// AiBuildingsConstructionLevel begin at yOffset 3 rather
										// than 1, and so does its AI Lumbermill table. In each of
										// those three tables the 18 to 19 band and the 20 to
										// int.MaxValue band both carry yOffset 10.
										Scene = "aliens01",
										Name = "aliens01",
										Index = 1,
										UnlockedByDefault = true
									},
                                //02
								new LevelConfig
									{
										Scene = "aliens02",
										Name = "aliens02",
										Index = 2,
									},
                                //03
								new LevelConfig
									{
										Scene = "aliens03",
										Name = "aliens03",
										Index = 3,
									},
                                //04
								new LevelConfig
									{
										Scene = "aliens04",
										Name = "aliens04",
										Index = 4,
									},
                                //05
								new LevelConfig
									{
										Scene = "aliens05",
										Name = "aliens05",
										Index = 5,
									},
                                //06
								new LevelConfig
									{
										Scene = "aliens06",
										Name = "aliens06",
										Index = 6,
									},

                                //07
								new LevelConfig
									{
										Scene = "aliens07",
										Name = "aliens07",
										Index = 7,
									},
                                //08
                                    new LevelConfig
									{
										Scene = "aliens08",
										Name = "aliens08",
										Index = 8,
                                    },
                                //09
									new LevelConfig
									{
										Scene = "aliens09",
										Name = "aliens09",
										Index = 9,
									},
                                //10
									new LevelConfig
									{
										Scene = "aliens10",
										Name = "aliens10",
										Index = 10,
									},
                                //11
									new LevelConfig
									{
										Scene = "aliens11",
										Name = "aliens11",
										Index = 11,
									},
                                //12
									new LevelConfig
									{
										Scene = "aliens12",
										Name = "aliens12",
										Index = 12,
									},
                                //13
									new LevelConfig
									{
										Scene = "aliens13",
										Name = "aliens13",
										Index = 13,
									},
                                //14
									new LevelConfig
									{
										Scene = "aliens14",
										Name = "aliens14",
										Index = 14,
									},
                                //15
									new LevelConfig
									{
										Scene = "aliens15",
										Name = "aliens15",
										Index = 15,
									},
                                //16
									new LevelConfig
									{
										Scene = "aliens16",
										Name = "aliens16",
										Index = 16,
									},
                                //17
									new LevelConfig
									{
										Scene = "aliens17",
										Name = "aliens17",
										Index = 17,
									},
                                //18
									new LevelConfig
									{
										Scene = "aliens18",
										Name = "aliens18",
										Index = 18,
									},
                                //19
									new LevelConfig
									{
										Scene = "aliens19",
										Name = "aliens19",
										Index = 19,
									},
                                //20
									new LevelConfig
									{
										Scene = "aliens20",
										Name = "aliens20",
										Index = 20,
									},
                                //21
									new LevelConfig
									{
										Scene = "aliens21",
										Name = "aliens21",
										Index = 21,
                                    },
                                //22
									new LevelConfig
									{
										Scene = "aliens22",
										Name = "aliens22",
										Index = 22,
                                    },
                                //23
                                    new LevelConfig
									{
										Name = "aliens23",
										Scene = "aliens23",
										Index = 23,
                                    },
                                //24
                                    new LevelConfig
									{
										Scene = "aliens24",
										Name = "aliens24",
										Index = 24,
									},
							}
					}
				},
				{
					Campaign.DemoCampaign,
					new CampaignConfig
					{
						Campaign = Campaign.DemoCampaign,
						CampaignGroup = CampaignGroup.Demo,
						MusicTrack = new List<MusicTrackKind> {MusicTrackKind.Human, MusicTrackKind.Human2},
						NeededStars = new lfloat(0, 1, 0),
						Requirements = new List<Campaign>
							{
								Campaign.DemoCampaign,
							},
						InitialHumanPlayer = new InitialProgress
						{
							HeroMonster = MonsterKind.SteamHero,
							Race = Race.Human,
							SessionProgress = new SessionProgress
							{
								BuildingLevel = new Dictionary<BuildingKind, pint>
									{
										{BuildingKind.Lumbermill, 1},

										{BuildingKind.BloomingWood, 1},
										{BuildingKind.CrystalMine, 1},

										{BuildingKind.CrystalTemple, 1},
									},
								MonsterLevel = new Dictionary<MonsterKind, pint>
									{
										{MonsterKind.RevoGirl, 1},
										{MonsterKind.Hammer, 1}
									},
								HeroSpellLevel = new Dictionary<SpellKind, pint>
									{
										{ SpellKind.Healing, 1 },
										{ SpellKind.SteamShot, 1 },
										{ SpellKind.JetPack, 1 },
										{ SpellKind.Lightning, 1 },
									}
							}
						},
						ResearchedSpells = new List<SpellKind>
							{
								SpellKind.Healing,
								SpellKind.SteamShot,

								SpellKind.Lightning
							},
						ComputerRace = Race.Nature,
						BuildingsMinLevel = new Dictionary<BuildingKind, lfloat>
							{
								{BuildingKind.Lumbermill, 10},
								{BuildingKind.CrystalMine, 3},

								{BuildingKind.BloomingWood, 10},
								{BuildingKind.CrystalTemple, 3},
							},
						SpellMinLevel = new Dictionary<SpellKind, lfloat>
							{
							},
						MonsterMinLevel = new Dictionary<MonsterKind, lfloat>
							{
							},
						AiBuildingsConstructionLevel = new Dictionary<BuildingKind, lfloat>
							{
								{BuildingKind.Lumbermill, 10},
								{BuildingKind.CrystalMine, 3},

								{BuildingKind.BloomingWood, 10},
								{BuildingKind.CrystalTemple, 3},
							},
						ComputerMainHP = new lfloat(2000, 1000, 0), ComputerMainArmor = new lfloat(14f, 3f, 0f),
						DefaultPlayers = new Dictionary<Player, SessionPlayer>
				{
					{ Player.Computer, new SessionPlayer { Name = "Computer", HeroMonster = MonsterKind.Elf, Race = Race.Nature } },
					{ Player.ComputerAlly, new SessionPlayer { Name = "ComputerAlly", Race = Race.Nature } },
					{ Player.HumanAlly, new SessionPlayer { Name = "HumanAlly", Race = Race.Human } },
					{ Player.AgainstAll, new SessionPlayer { Name = "AgainstAll", Race = Race.Aliens } },
					{ Player.Neutral, new SessionPlayer { Name = "Neutral", Race = Race.Aliens } }
				},
						MaxDefaultHumanMonsterLevel = 20,
						HumanInitialResources = new GameResourcesLevel
								{
									{ResourceType.Wood, new lfloat(200)},
									{ResourceType.Crystal, 0f},
								},
						ComputerInitialResources = new GameResourcesLevel
								{
									{ResourceType.Wood, 200f},
									{ResourceType.Crystal, 0f},
								},

						ComputerSkirmishWoodCrustalsRatio = new lfloat((lfloat)(23f / 9f)),

						Levels = new List<LevelConfig>
							{
								new LevelConfig
									{
										// DemoCampaign's three levels each give Player.Human 400
										// as the first GameResources argument, while its
										// campaign-wide initial resources set 200 wood for both
										// sides. demo01 is the only one unlocked by default and
										// lists GlobalLightning with 1 in
										// AdditionalComputerSpells, and demo02 sets
										// DontShowUpgradeScreen. demo03 also gives Player.Computer
										// 400. Its Players entries make the human player Nature
										// with the Elf hero, eight monsters, seven spells and four
										// buildings, and make the computer Human with SteamHero,
										// although the campaign's ComputerRace is Nature.
										Scene = "demo01",
										Name = "demo01",
										Index = 1,
										AdditionalComputerSpells = new Dictionary<SpellKind, int>
										    {
										        { SpellKind.GlobalLightning, 1 }
										    },
										InitialResources = new Dictionary<Player, GameResources>
											{
												{Player.Human, new GameResources(400, 0, 0, 0)},
											},
										UnlockedByDefault = true,
									},
								new LevelConfig
									{
										Scene = "demo02",
										Name = "demo02",
										Index = 2,
										InitialResources = new Dictionary<Player, GameResources>
											{
												{Player.Human, new GameResources(400, 0, 0, 0)},
											},

										DontShowUpgradeScreen = true,
									},
								new LevelConfig
									{
										Scene = "demo03",
										Name = "demo03",
										Index = 3,
										InitialResources = new Dictionary<Player, GameResources>
											{
												{Player.Human, new GameResources(400, 0, 0, 0)},
												{Player.Computer, new GameResources(400, 0, 0, 0)},
											},
										Players = new Dictionary<Player, InitialProgress>
										{
											{
												Player.Human,
												new InitialProgress
												{
													Race = Race.Nature,
													HeroMonster = MonsterKind.Elf,
													SessionProgress = new SessionProgress
														{
															MonsterLevel = new Dictionary<MonsterKind, pint>
																{
																	{MonsterKind.ElfArcher, 1},
																	{MonsterKind.Scorpion, 1},

																	{MonsterKind.Mastadont, 1},
																	{MonsterKind.Eagle, 1},

                                                                    {MonsterKind.Ent, 1},
																	{MonsterKind.Druid, 1},

																    {MonsterKind.Dragon, 1},
																    {MonsterKind.GiantAnt, 1},
																},
															HeroSpellLevel = new Dictionary<SpellKind, pint>
																{
																	{SpellKind.Lightning, 1},
																	{SpellKind.ChainLightning, 1},
																	{SpellKind.BallLightning, 1},

																	{SpellKind.Tornado, 1},
																	{SpellKind.Blizzard, 1},

																	{SpellKind.Earthquake, 1},
																	{SpellKind.VolcanoEruption, 1},
																},
															BuildingLevel = new Dictionary<BuildingKind, pint>
																{
																	{BuildingKind.BloomingWood, 10},
																	{BuildingKind.CrystalTemple, 3},
																	{BuildingKind.PredatorFlower, 1},
																	{BuildingKind.ElfCamp, 1}
																}
														}
												}
											},
											{
												Player.Computer,
												new InitialProgress
												{
													Race = Race.Human,
													HeroMonster = MonsterKind.SteamHero,
													SessionProgress = new SessionProgress
														{
															BuildingLevel = new Dictionary<BuildingKind, pint>
																{
																	{BuildingKind.Lumbermill, 1},
																	{BuildingKind.CrystalMine, 1},

																	{BuildingKind.BloomingWood, 1},
																	{BuildingKind.CrystalTemple, 1}
																}
														}
												}
											}
										},
									}
							}
					}
				},
				{
					Campaign.None, new CampaignConfig()
					{
						Campaign = Campaign.None,
						Requirements = new List<Campaign> {Campaign.None},
						NeededStars = 0f,
						Levels = new List<LevelConfig>()
					}
				}
			};

			// This is the constructor's second step: with the table complete, every level is
			// tagged with the campaign that owns it. The value comes from the dictionary key, not
			// from CampaignConfig.Campaign, and the two match for all five entries. The loop only
			// sets a property on each level and never adds or removes dictionary entries.
			// Enumerating Campaigns here therefore does not hit the InvalidOperationException that
			// Dictionary raises when it changes during enumeration.
			foreach (var campaignWithKey in Campaigns)
			{
				// Only Levels is walked, so EndlessLevel objects are never tagged. Every entry
				// must have a non-null Levels list, or this foreach throws NullReferenceException
				// and the whole type fails to initialize. All five entries set it, and None uses
				// an empty list that simply yields no iterations. Traced: HumanCampaign
				// contributes 24 iterations, NatureCampaign 24, AliensCampaign 24, DemoCampaign 3
				// and None 0, so 75 LevelConfig objects are tagged in total.
				foreach (var level in campaignWithKey.Value.Levels)
				{
					// Setting a member of a foreach variable compiles only because LevelConfig is
					// a reference type; for a struct it is a compile error. This line therefore
					// writes into the very object held in the list, and every later lookup through
					// Campaigns sees the tag. None of the LevelConfig initializers above sets
					// Campaign, so this is the only place in the class that fills it. Levels built
					// or added after the constructor has run must have Campaign set by whoever
					// creates them.
					level.Campaign = campaignWithKey.Key;
				}
			}
		}
	}

	/// <summary>
	/// Returns the campaigns whose own IsUnlockedByDefault reports true, as a fresh list on every
	/// call. The first call also triggers the static constructor if nothing has touched the class
	/// yet, so the filter always runs on a complete table whose levels are already tagged. The
	/// result holds the same values stored in Campaigns, in the order the dictionary enumerates
	/// them. For a dictionary filled once with no removals that is in practice insertion order
	/// (HumanCampaign, NatureCampaign, AliensCampaign, DemoCampaign, None), but Dictionary does not
	/// promise it.
	/// </summary>
	public static List<CampaignConfig> GetUnlockedByDefaultCampaigns()
	{
		// A new list is allocated on every call, so callers may sort, append to or clear it
		// without affecting Campaigns or what the next call returns. If no campaign passes the
		// test, this list comes back empty, never null. Each call walks the whole table again, so
		// callers that need the result repeatedly can keep their own copy. Any such copy will not
		// reflect later changes made to Campaigns.
		var unlockedCampaigns = new List<CampaignConfig>();
		// Values is read live from the shared field at the time of the call, so any entries added,
		// removed or replaced elsewhere since the constructor ran are reflected here. If Campaigns
		// is changed while this loop is still enumerating, the enumerator throws
		// InvalidOperationException. With the five entries built above, the loop runs five times,
		// once per CampaignConfig.
		foreach (var campaign in Campaigns.Values)
		{
			// The unlock rule lives entirely in CampaignConfig.IsUnlockedByDefault; this method
			// adds no condition of its own and keeps the dictionary's order. It does not look at
			// per-level UnlockedByDefault flags itself. Changing which campaigns start unlocked
			// means changing that method or the campaign data it is evaluated on, not this loop.
			if (campaign.IsUnlockedByDefault())
			{
				// Each dictionary value is visited once, so each passing campaign appears once in
				// the result. The same object could only show up twice if two keys held it, and
				// the five entries here are all separate new CampaignConfig instances.
				unlockedCampaigns.Add(campaign);
			}
		}
		// The returned order is simply the enumeration order above. Callers that need a particular
		// order, for example by Campaign value or by CampaignGroup, must sort the list themselves.
		// Because the list is theirs, sorting it does not affect Campaigns.
		return unlockedCampaigns;
	}
}
