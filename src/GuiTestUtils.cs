/*
 * Builds random placeholder game data drawn from UnityEngine.Random: artifacts, buildings,
 * monsters, spells, resources, match results, players, bonuses and league entries. The list
 * getters reuse the dictionary getters and keep only the keys. GenerateGameInfo and CreatePlayer
 * combine the smaller generators into complete objects. Integer Random.Range excludes its upper
 * bound, so Range(1, 50) yields 1 to 49. The only state kept between calls is the artifact serial
 * counter, which keeps rising for as long as the process runs.
 */
using System;
using System.Collections.Generic;
using System.IO.Compression;

using UnityEngine;

public static class GuiTestUtils
{

    /// <summary>
    /// Makes up to 17 draws, and a draw of ArtifactKind.None is dropped rather than redrawn, so the
    /// list can be shorter or empty. The same kind can appear more than once, each copy with its
    /// own level from 1 to 49. If a drawn kind has no entry in ArtifactsSetup.Artifacts,
    /// CreateTestArtifact throws and the exception leaves this method.
    /// </summary>
    public static List<Artifact> GetRandomArtifactList()
    {
        List<Artifact> result = new List<Artifact>();

        int artifactsNumber = UnityEngine.Random.Range(0, 18);
        for (int i = 0; i < artifactsNumber; i++)
        {
            ArtifactKind randomArtifact = Utils.GetRandomEnum<ArtifactKind>();
            if (randomArtifact != ArtifactKind.None)
            {
                result.Add(CreateTestArtifact(randomArtifact, UnityEngine.Random.Range(1, 50)));
            }
        }

        return result;
    }

    /// <summary>
    /// Only the keys survive, so the list has no duplicates and no counts; the monster and spell
    /// lists below are built the same way.
    /// </summary>
    public static List<BuildingKind> GetRandomBuildingList()
    {
        return new List<BuildingKind>(GetRandomBuildingDictionary().Keys);
    }

    public static List<MonsterKind> GetRandomMonsterList()
    {
        return new List<MonsterKind>(GetRandomMonsterDictionary().Keys);
    }

    public static List<SpellKind> GetRandomSpellList()
    {
        return new List<SpellKind>(GetRandomSpellDictionary().Keys);
    }

    /// <summary>
    /// Makes up to 17 draws, and a repeated kind or None is skipped rather than redrawn. The result
    /// therefore holds 0 to 17 distinct kinds, each mapped to a count from 1 to 49.
    /// </summary>
    public static Dictionary<BuildingKind, int> GetRandomBuildingDictionary()
    {
        Dictionary<BuildingKind, int> result = new Dictionary<BuildingKind, int>();

        int buildingListSize = UnityEngine.Random.Range(0, 18);
        for (int i = 0; i < buildingListSize; i++)
        {
            BuildingKind randomBuilding = Utils.GetRandomEnum<BuildingKind>();
            if (!result.ContainsKey(randomBuilding))
            {

                if (randomBuilding != BuildingKind.None)
                {
                    result.Add(randomBuilding, UnityEngine.Random.Range(1, 50));
                }
            }
        }

        return result;
    }

    public static Dictionary<MonsterKind, int> GetRandomMonsterDictionary()
    {
        Dictionary<MonsterKind, int> result = new Dictionary<MonsterKind, int>();

        int buildingListSize = UnityEngine.Random.Range(0, 18);
        buildingListSize = 5;
        // Makes five draws at most. Kinds already present, None, MonsterCount and the three
        // Default*Unit kinds are skipped without redrawing, so the result holds zero to five
        // entries.
        for (int i = 0; i < buildingListSize; i++)
        {
            MonsterKind randomBuilding = Utils.GetRandomEnum<MonsterKind>();
            if (!result.ContainsKey(randomBuilding))
            {

                if (randomBuilding != MonsterKind.None &&
                    randomBuilding != MonsterKind.MonsterCount &&
                    randomBuilding != MonsterKind.DefaultHumanUnit &&
                    randomBuilding != MonsterKind.DefaultNatureUnit &&
                    randomBuilding != MonsterKind.DefaultInvaderUnit)
                {
                    result.Add(randomBuilding, UnityEngine.Random.Range(1, 50));
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Uses the same scheme as the building dictionary: up to 17 draws, repeats and None skipped,
    /// and counts from 1 to 49.
    /// </summary>
    public static Dictionary<SpellKind, int> GetRandomSpellDictionary()
    {
        Dictionary<SpellKind, int> result = new Dictionary<SpellKind, int>();

        int buildingListSize = UnityEngine.Random.Range(0, 18);
        for (int i = 0; i < buildingListSize; i++)
        {
            SpellKind randomBuilding = Utils.GetRandomEnum<SpellKind>();
            if (!result.ContainsKey(randomBuilding))
            {

                if (randomBuilding != SpellKind.None)
                {
                    result.Add(randomBuilding, UnityEngine.Random.Range(1, 50));
                }
            }
        }

        return result;
    }

    /// <summary>
    /// Each ResourceType is added independently with a 1 in 12 chance, when Range(0, 12) returns 0,
    /// and gets an amount from 0 to 9999. Most calls therefore return few or no resources.
    /// </summary>
    public static GameResources GetRandomResources()
    {
        GameResources result = new GameResources();

        foreach (ResourceType resourceType in Enum.GetValues(typeof(ResourceType)))
        {
            int chance = UnityEngine.Random.Range(0, 12);
            if (chance == 0)
            {
                result.Add(resourceType, UnityEngine.Random.Range(0, 10000));
            }
        }

        return result;
    }

    /// <summary>
    /// Sets only the prefab config's kind and a level from 1 to 19; every other Monster field keeps
    /// its default.
    /// </summary>
    public static Monster CreateMonster(MonsterKind kind)
    {
        return new Monster()
        {
            InternalPrefabConfig = new UnitPrefabConfig() { MonsterKind = kind },
            level = UnityEngine.Random.Range(1, 20)
        };
    }

    /// <summary>
    /// Sets only the kind and a level from 1 to 19; every other field keeps its default.
    /// </summary>
    public static Building CreateBuilding(BuildingKind kind)
    {
        return new Building()
        {
            buildingKind = kind,
            level = UnityEngine.Random.Range(1, 20)
        };
    }

    /// <summary>
    /// Creates one Monster per key of a fresh random monster dictionary and passes it to the
    /// callback. The counts are ignored, so the callback runs zero to five times, each time with a
    /// distinct kind.
    /// </summary>
    public static void ExecuteRandomMonster(Action<Monster> monsterBuilt)
    {
        Dictionary<MonsterKind, int> data = GuiTestUtils.GetRandomMonsterDictionary();
        foreach (var item in data)
        {
            if (item.Key != MonsterKind.None)
            {
                monsterBuilt(GuiTestUtils.CreateMonster(item.Key));
            }
        }
    }

    /// <summary>
    /// Works like ExecuteRandomMonster but for buildings, so the callback runs zero to 17 times
    /// with distinct kinds and random levels.
    /// </summary>
    public static void ExecuteRandomBuilding(Action<Building> monsterBuilt)
    {
        Dictionary<BuildingKind, int> data = GuiTestUtils.GetRandomBuildingDictionary();
        foreach (var item in data)
        {
            if (item.Key != BuildingKind.None)
            {
                monsterBuilt(GuiTestUtils.CreateBuilding(item.Key));
            }
        }
    }

    /// <summary>
    /// Static counter shared by every call. It is pre-incremented, so the first serial is 1, then
    /// 2, then 3, and the count restarts only with the process.
    /// </summary>
    static int testArtifactSerialGenerator = 0;
    public static int GenerateTestArtifactSerial()
    {
        return testArtifactSerialGenerator += 1;
    }

    /// <summary>
    /// Rejects a level of zero or below and any kind that has no ArtifactsSetup entry. Durability
    /// is always 1. If no expireDate is passed and the setup defines ExpireSeconds, the expiry is
    /// counted from local now: ExpireSeconds of 3600 makes the artifact expire one hour after this
    /// call. An explicit expireDate is kept as given.
    /// </summary>
    public static Artifact CreateTestArtifact(ArtifactKind artifactKind, int level, DateTime? expireDate = null)
    {
        if (level <= 0)
        {
            throw new Exception("Artifact level is " + level);
        }

        if (!ArtifactsSetup.Artifacts.ContainsKey(artifactKind))
        {
            throw new Exception("No artifact setup for " + artifactKind);
        }

        Artifact result = new Artifact(artifactKind, level, GenerateTestArtifactSerial()) { Durability = 1, expireDate = expireDate };

        if (expireDate == null && ArtifactsSetup.Artifacts[artifactKind].ExpireSeconds != null)
        {
            result.expireDate = DateTime.Now.AddSeconds(ArtifactsSetup.Artifacts[artifactKind].ExpireSeconds.Value);
        }

        return result;
    }

    public static GameInfo GenerateGameInfo()
    {
        // stars is 0 to 3 and oldStars is 4 minus stars, so 1 star gives 3 old stars and the two
        // always sum to 4.
        int stars = UnityEngine.Random.Range(0, 4);
        int oldStars = Math.Max(0, 4 - stars);

        GameInfo result = new GameInfo()
        {
            BrokenArtifacts = GetRandomArtifactList(),
            CollectedArtifacts = GetRandomArtifactList(),
            CollectedGold = 10023,
            NewBuildings = GetRandomBuildingDictionary(),
            NewMonsters = GetRandomMonsterDictionary(),
            NewSpells = GetRandomSpellDictionary(),
            RewardStars = stars,
            RewardStarsOld = oldStars,
            SpentGold = UnityEngine.Random.Range(0, 10000),
            TotalResourcesGenerated = GetRandomResources(),
            heroKilled = UnityEngine.Random.Range(0, 100),
            heroLost = UnityEngine.Random.Range(0, 100),
            lastWinExpOnce = UnityEngine.Random.Range(0, 10000),
            lastWinGoldEveryWin = UnityEngine.Random.Range(0, 10000),
            lastWinGoldOnce = UnityEngine.Random.Range(0, 10000)
        };

        // Each of the six callbacks gets its own random batch, so the built, lost and killed sets
        // differ. They run after the initializer because they act on result.
        ExecuteRandomMonster(result.MonsterBuilt);
        ExecuteRandomMonster(result.MonsterLost);
        ExecuteRandomMonster(result.MonsterKilled);

        ExecuteRandomBuilding(result.BuildingBuilt);
        ExecuteRandomBuilding(result.BuildingLost);
        ExecuteRandomBuilding(result.BuildingKilled);

        return result;
    }

    /// <summary>
    /// Builds a computer-controlled Human player with progress for three campaign groups, each
    /// generated separately. CheckHero runs once SessionProgress is filled. The PlayerClass is then
    /// created around the session player and linked back through result.player, and the random
    /// GameInfo is attached last.
    /// </summary>
    public static SessionPlayer CreatePlayer()
    {
        SessionPlayer result = new SessionPlayer()
        {
            Name = GenerateRandomName(),
            HeroMonster = MonsterKind.SteamHeroEnemy,
            Race = Race.Human,
            CurrentCampaign = Campaign.NatureCampaign,
            CurrentCampaignGroup = CampaignGroup.SteamDefense,
            SessionProgress = new Dictionary<CampaignGroup, SessionProgress>()
            {
                {
                    CampaignGroup.SteamDefense,
                    GenerateSessionProgress()
                },
                {
                    CampaignGroup.None,
                    GenerateSessionProgress()
                },
                {
                    CampaignGroup.Demo,
                    GenerateSessionProgress()
                },
            }
        };
        result.CheckHero();

        PlayerClass player = new PlayerClass(result, PlayerControl.Computer, Player.Computer, new GameResources(), Color.green, new List<Player>(), new List<Player>(), false);
        result.player = player;

        result.gameInfo = GenerateGameInfo();

        return result;
    }

    /// <summary>
    /// Fills five tables with values from 0 to 99: four tables for the same four monster kinds and
    /// one for four building kinds. The int values can go into the pint dictionaries because an
    /// implicit conversion from int exists.
    /// </summary>
    static SessionProgress GenerateSessionProgress()
    {
        SessionProgress result = new SessionProgress()
        {
            HeroLevel = new Dictionary<MonsterKind, pint>()
            {
                { MonsterKind.SteamHero, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.SteamHeroEnemy, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.Atara, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.Elf, UnityEngine.Random.Range(0, 100) }
            },
            SkillPoints = new Dictionary<MonsterKind, pint>()
            {
                { MonsterKind.SteamHero, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.SteamHeroEnemy, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.Atara, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.Elf, UnityEngine.Random.Range(0, 100) }
            },
            Experience = new Dictionary<MonsterKind, pint>()
            {
                { MonsterKind.SteamHero, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.SteamHeroEnemy, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.Atara, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.Elf, UnityEngine.Random.Range(0, 100) }
            },
            MonsterLevel = new Dictionary<MonsterKind, pint>()
            {
                { MonsterKind.SteamHero, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.SteamHeroEnemy, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.Atara, UnityEngine.Random.Range(0, 100) },
                { MonsterKind.Elf, UnityEngine.Random.Range(0, 100) }
            },
            BuildingLevel = new Dictionary<BuildingKind, pint>()
            {
                { BuildingKind.BloomingWood, UnityEngine.Random.Range(0, 100) },
                { BuildingKind.Lumbermill, UnityEngine.Random.Range(0, 100) },
                { BuildingKind.NatureMain, UnityEngine.Random.Range(0, 100) },
                { BuildingKind.PredatorFlower, UnityEngine.Random.Range(0, 100) }
            }
        };

        return result;
    }

    /// <summary>
    /// Returns four fixed skills, each with a value from 0 to 99.
    /// </summary>
    static Dictionary<SkillKind, pint> GetRandomSkills()
    {
        return new Dictionary<SkillKind, pint>()
        {
            {SkillKind.ShotPerMinute, UnityEngine.Random.Range(0, 100)},
            {SkillKind.Wisdom, UnityEngine.Random.Range(0, 100)},
            {SkillKind.MaxEnergy, UnityEngine.Random.Range(0, 100)},
            {SkillKind.MaxHp, UnityEngine.Random.Range(0, 100)}
        };
    }

    /// <summary>
    /// Only amount (0 to 9999), rewardType and day (0 to 6) vary; completed is always true and name
    /// is a fixed string.
    /// </summary>
    public static BonusResponse GetRandomBonus(BonusType bonusType)
    {
        return new BonusResponse
        {
            completed = true,
            amount = UnityEngine.Random.Range(0, 10000),
            rewardType = Utils.GetRandomEnum<RewardType>(),
            name = "HydraulicServoAmplifier",
            bonusType = bonusType,
            day = UnityEngine.Random.Range(0, 7)
        };
    }

    /// <summary>
    /// Adds one entry per Campaign value, keyed by the value's name, with a number from 0 to 2.
    /// </summary>
    public static Dictionary<string, int> GetRandomCampaigns()
    {
        Dictionary<string, int> result = new Dictionary<string, int>();

        foreach (Campaign enumMember in Enum.GetValues(typeof(Campaign)))
        {
            result.Add(enumMember.ToString(), UnityEngine.Random.Range(0, 3));
        }

        return result;
    }

    /// <summary>
    /// playerUid is one of only ten strings, "0" to "9", so several generated entries can share an
    /// id. Rating runs from 0 to 1,199,999, and the best-hero race is limited to Human or Nature.
    /// </summary>
    public static PlayerLeagueData GenerateRandomPlayerData()
    {
        PlayerLeagueData result = new PlayerLeagueData()
        {
            playerUid = UnityEngine.Random.Range(0, 10).ToString(),
            placeInDivision = UnityEngine.Random.Range(0, 10),
            playerBestHeroLevel = UnityEngine.Random.Range(0, 120),
            lossesCount = UnityEngine.Random.Range(0, 120),
            winsCount = UnityEngine.Random.Range(0, 120),
            playerRating = UnityEngine.Random.Range(0, 1200000),
            playerFullName = GenerateRandomName(),
            playerBestHeroRace = Utils.GetRandomEnum<Race>(new List<Race> { Race.Human, Race.Nature })
        };

        return result;
    }

    /// <summary>
    /// Picks uniformly from a fixed list of fifteen names; the exclusive upper bound of Range keeps
    /// the index inside the list.
    /// </summary>
    static string GenerateRandomName()
    {
        List<string> names = new List<string>()
        {
            "David Walker",
            "Carol Miller",
            "Michael Flores",
            "Richard Jackson",
            "Michael Lopez",
            "Michelle Morgan",
            "Patricia Gonzalez",
            "James Robinson",
            "Sandra Hill",
            "Nancy Jenkins",
            "Elizabeth Jordan",
            "Michael Watson",
            "Richard Wallace",
            "William Gray",
            "Deborah Williams"
        };

        return names[UnityEngine.Random.Range(0, names.Count)];
    }

    /// <summary>
    /// Every declared value of T can be drawn, including sentinel members such as None, which is
    /// why the callers above filter them out. T must be an enum type, or Enum.GetValues throws.
    /// </summary>
    public static T GetRandomEnum<T>()
    {
        Array values = Enum.GetValues(typeof(T));
        T randomQuery = (T)values.GetValue(UnityEngine.Random.Range(0, values.Length));

        return randomQuery;
    }

    /// <summary>
    /// Picks uniformly by position, so a value listed twice is twice as likely. An empty list makes
    /// the indexer throw.
    /// </summary>
    public static T GetRandomEnum<T>(List<T> allowedList)
    {
        T randomQuery = allowedList[UnityEngine.Random.Range(0, allowedList.Count)];

        return randomQuery;
    }
}
