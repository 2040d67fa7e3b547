using System;
using Boomlagoon.JSON;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using Random = UnityEngine.Random;

public class SessionPlayer
{
    /// <summary>
    /// Stars counted per completed endless mission in GetEarnedStars; a record of 3 endless
    /// missions adds 12 stars.
    /// </summary>
    private const int StarsPerEndlessMission = 4;
    /// <summary>
    /// Cap used by PurgeBackups: old backups are deleted until lastIndex - firstIndex is at most
    /// this value, which leaves at most 11 stored before a new one is written. GetExpForPrevLevel
    /// also uses it to cap its step-back loop.
    /// </summary>
    private const int BackupCountLimit = 10;
    /// <summary>
    /// Minimum backpack size that Validate enforces for the hero when the stored size is missing or
    /// smaller.
    /// </summary>
    private const int DefaultBackpackSize = 3;

    /// <summary>
    /// PrepareForSaving sets this to an empty string before each save, so the value written is
    /// empty, and it is not restored afterwards.
    /// </summary>
    public string Name;
    /// <summary>
    /// Difficulty of the level being played. CompleteLevel records this value for the won level.
    /// GetSaveTextAndHash writes it as None and then restores it, and CreateDefaultSave sets it to
    /// Insane.
    /// </summary>
    public DifficultyLevel DifficultyLevel;
    public string Description;
    /// <summary>
    /// PrepareForSaving also empties LastSaveTime and LastSaveDevice; the date and device of a save
    /// are carried in the packed description stored beside the data instead.
    /// </summary>
    public string LastSaveTime;
    public string LastSaveDevice;
    /// <summary>
    /// Holds the hash-derived number only while GetSaveTextAndHash runs its second serialization,
    /// and is 0 again once saving ends; on load it is read back to seed PintHelper.SaveRandom.
    /// </summary>
    public int Key;

    /// <summary>
    /// Selected campaign. Most per-campaign lookups (Gold, ConsumedRubies, CompletedEndlessCount,
    /// StarsBought) index by it and throw until CheckCampaign or SetupForCampaign has created the
    /// entry.
    /// </summary>
    public Campaign CurrentCampaign = Campaign.None;

    /// <summary>
    /// Last serial handed out. GenerateArtifactSerial pre-increments it, so serials start at 1 and
    /// 0 stays free to mean an empty slot.
    /// </summary>
    public int ArtifactSerialGenerator;
    /// <summary>
    /// Starts with an entry for Campaign.None so gold lookups work before any campaign is set up. A
    /// save that contains a Gold object replaces the whole dictionary, this entry included.
    /// </summary>
    public Dictionary<Campaign, pint> Gold = new Dictionary<Campaign, pint> { {Campaign.None, 0} };

    /// <summary>
    /// These per-campaign pint dictionaries act as flags: a value of 1 means set, and a missing
    /// entry or any other value counts as not set.
    /// </summary>
    public Dictionary<Campaign, pint> UnlockedCampaigns = new Dictionary<Campaign, pint>();
    public Dictionary<Campaign, pint> StartedCampaigns = new Dictionary<Campaign, pint>();
    public Dictionary<Campaign, pint> CompletedCampaigns = new Dictionary<Campaign, pint>();

    public Dictionary<Campaign, pint> EndlessUnlocked = new Dictionary<Campaign, pint>();
    /// <summary>
    /// Highest endless index finished per campaign; each one counts StarsPerEndlessMission stars.
    /// </summary>
    public Dictionary<Campaign, pint> CompletedEndlessCount = new Dictionary<Campaign, pint>();
    public Dictionary<Campaign, pint> FinalScreenShowed = new Dictionary<Campaign, pint>();
    /// <summary>
    /// Stars bought but not yet spent on raising completed levels; AssignStars consumes them, and
    /// only the remainder stays here.
    /// </summary>
    public Dictionary<Campaign, pint> StarsBought = new Dictionary<Campaign, pint>();
    /// <summary>
    /// Rubies spent per campaign, added by OnRubiesConsumed. They raise the gold ceiling in
    /// GetMaxPossibleGold and the extra monster level in GetMonsterAddLevel.
    /// </summary>
    public Dictionary<Campaign, pint> ConsumedRubies = new Dictionary<Campaign, pint>();


    /// <summary>
    /// Best difficulty won per level name; None counts as not completed.
    /// </summary>
    public Dictionary<string, DifficultyLevel> CompletedLevels = new Dictionary<string, DifficultyLevel>();
    /// <summary>
    /// Number of wins per level and difficulty, including the wins recorded when bought stars raise
    /// a level's difficulty.
    /// </summary>
    public Dictionary<string, Dictionary<DifficultyLevel, pint>> CompletedLevelsByDifficulty = new Dictionary<string, Dictionary<DifficultyLevel, pint>>();
    /// <summary>
    /// Level unlock flags by level name, where 1 means unlocked.
    /// </summary>
    public Dictionary<string, pint> UnlockedLevels = new Dictionary<string, pint>();
    /// <summary>
    /// Running totals of the one-time win rewards paid per level, written by AddWinGoldOnce and
    /// AddWinExpOnce.
    /// </summary>
    public Dictionary<string, pint> WinGoldByLevel = new Dictionary<string, pint>();
    public Dictionary<string, pint> WinExpByLevel = new Dictionary<string, pint>();
    /// <summary>
    /// Hero, army, artifact and skill progress shared by all campaigns of one CampaignGroup; the
    /// accessor properties below read the entry for CurrentCampaignGroup.
    /// </summary>
    public Dictionary<CampaignGroup, SessionProgress> SessionProgress = new Dictionary<CampaignGroup, SessionProgress>();
    /// <summary>
    /// Gold earned before a campaign is selected; ApplyGoldBonus moves it into the current
    /// campaign's gold.
    /// </summary>
    public pint BonusGold = 0;
    /// <summary>
    /// Per offer event, a list of 32-bit masks; bit i%32 of word i/32 records whether offer id i
    /// was shown.
    /// </summary>
    public Dictionary<OfferEvent, List<int>> ShowedOffers = new Dictionary<OfferEvent, List<int>>();

    /// <summary>
    /// Per-game record of rewards and of collected and broken artifacts. DestroyArtifact and
    /// CollectArtifactRaw skip their bookkeeping when it is null, while WinLevel, AddExpUsingWisdom
    /// and CheckBrokenArtifacts use it directly.
    /// </summary>
    internal GameInfo gameInfo;
    /// <summary>
    /// Set by ChangeCampaign; until then AddBonusGold parks incoming gold in BonusGold.
    /// </summary>
    internal bool CampaignSelected;

    internal ExpProgressListener expListener;
    /// <summary>
    /// Runtime player object; when it is set, ApplySkills and hero level-ups push new values into
    /// it.
    /// </summary>
    internal PlayerClass player;
    /// <summary>
    /// Highest level index known to be unlocked. It is not saved; Validate rebuilds it and
    /// UnlockLevel raises it.
    /// </summary>
    private int maxUnlockedLevelIndex;
    /// <summary>
    /// Buildings that CheckAutoUnlock raised to level 1 for free, each with that level; Add throws
    /// if the same kind is recorded twice.
    /// </summary>
    internal Dictionary<BuildingKind, int> autoUpgradedBuildingList = new Dictionary<BuildingKind, int>();

    /// <summary>
    /// How the key helpers treat a legacy key: Read may return it, while Write and Delete remove it
    /// and return the uid-scoped key.
    /// </summary>
    public enum RWMode
    {
        Read,
        Write,
        Delete,
    }

    /// <summary>
    /// Parses the text and hands the object to DeserializeJson, whose null check returns null when
    /// the parser gives no object.
    /// </summary>
    public static SessionPlayer Deserialize(string s)
    {
        return DeserializeJson(JsonObject.Parse(s));
    }

    /// <summary>
    /// Builds a player from a parsed save. Scalar fields are read directly and enums go through
    /// ParseEnum. Each dictionary is replaced only when its key is present, so absent sections keep
    /// the defaults of a new instance. Each pint is read between PushMemberName and PopMemberName,
    /// which gives PintHelper the key of the value being parsed. Campaign group, race, hero, slots
    /// and skills are not set here; callers run CheckCampaign and Validate afterwards.
    /// </summary>
    public static SessionPlayer DeserializeJson(JsonObject source)
    {
        if (source == null) return null;

        SessionPlayer result = new SessionPlayer();
        result.Name = source.GetString("Name");
        result.DifficultyLevel = ParseEnum(source.GetString("DifficultyLevel"), global::DifficultyLevel.None);
        result.Description = source.GetString("Description");
        result.LastSaveTime = source.GetString("LastSaveTime");
        result.LastSaveDevice = source.GetString("LastSaveDevice");
        // Integers are stored as JSON longs and narrowed back to int here.
        result.Key = (int)source.GetLong("Key");
        result.CurrentCampaign = ParseEnum(source.GetString("CurrentCampaign"), Campaign.None);
        result.ArtifactSerialGenerator = (int)source.GetLong("ArtifactSerialGenerator");

        // The current field is passed as the default, so the initial dictionary stays when the key
        // is missing; otherwise a new dictionary holds exactly the saved entries.
        result.Gold = ReadCampaignValues(source, "Gold", result.Gold);
        result.UnlockedCampaigns = ReadCampaignValues(source, "UnlockedCampaigns", result.UnlockedCampaigns);
        result.StartedCampaigns = ReadCampaignValues(source, "StartedCampaigns", result.StartedCampaigns);
        result.CompletedCampaigns = ReadCampaignValues(source, "CompletedCampaigns", result.CompletedCampaigns);
        result.EndlessUnlocked = ReadCampaignValues(source, "EndlessUnlocked", result.EndlessUnlocked);
        result.CompletedEndlessCount = ReadCampaignValues(source, "CompletedEndlessCount", result.CompletedEndlessCount);
        result.FinalScreenShowed = ReadCampaignValues(source, "FinalScreenShowed", result.FinalScreenShowed);
        result.StarsBought = ReadCampaignValues(source, "StarsBought", result.StarsBought);
        result.ConsumedRubies = ReadCampaignValues(source, "ConsumedRubies", result.ConsumedRubies);

        JsonObject completedLevels = source.GetObject("CompletedLevels");
        if (completedLevels != null)
        {
            result.CompletedLevels = new Dictionary<string, DifficultyLevel>();
            // Keys are level names. Values are difficulty names that ParseEnum decodes, with None
            // for unreadable text. A repeated key would make Add throw.
            foreach (KeyValuePair<string, JSONValue> item in completedLevels)
            {
                PintHelper.PushMemberName(item.Key);
                DifficultyLevel difficulty = ParseEnum(item.Value.Str, global::DifficultyLevel.None);
                PintHelper.PopMemberName();
                result.CompletedLevels.Add(item.Key, difficulty);
            }
        }

        JsonObject completedByDifficulty = source.GetObject("CompletedLevelsByDifficulty");
        if (completedByDifficulty != null)
        {
            result.CompletedLevelsByDifficulty = new Dictionary<string, Dictionary<DifficultyLevel, pint>>();
            foreach (KeyValuePair<string, JSONValue> item in completedByDifficulty)
            {
                PintHelper.PushMemberName(item.Key);
                Dictionary<DifficultyLevel, pint> counts = new Dictionary<DifficultyLevel, pint>();
                // Inner keys are difficulty names and values are pint objects. Two inner keys that
                // both fall back to None would collide in Add and throw.
                foreach (KeyValuePair<string, JSONValue> count in item.Value.Obj)
                {
                    DifficultyLevel difficulty = ParseEnum(count.Key, global::DifficultyLevel.None);
                    PintHelper.PushMemberName(difficulty.ToString());
                    pint value = pint.Parse(count.Value.Obj);
                    PintHelper.PopMemberName();
                    counts.Add(difficulty, value);
                }
                PintHelper.PopMemberName();
                result.CompletedLevelsByDifficulty.Add(item.Key, counts);
            }
        }

        result.UnlockedLevels = ReadLevelValues(source, "UnlockedLevels", result.UnlockedLevels);
        result.WinGoldByLevel = ReadLevelValues(source, "WinGoldByLevel", result.WinGoldByLevel);
        result.WinExpByLevel = ReadLevelValues(source, "WinExpByLevel", result.WinExpByLevel);

        JsonObject progress = source.GetObject("SessionProgress");
        if (progress != null)
        {
            result.SessionProgress = new Dictionary<CampaignGroup, SessionProgress>();
            foreach (KeyValuePair<string, JSONValue> item in progress)
            {
                // Group names that fail to parse become CampaignGroup.None.
                CampaignGroup group = ParseEnum(item.Key, CampaignGroup.None);
                PintHelper.PushMemberName(group.ToString());
                SessionProgress groupProgress = global::SessionProgress.DeserializeJson(item.Value.Obj);
                PintHelper.PopMemberName();
                result.SessionProgress.Add(group, groupProgress);
            }
        }

        // SerializeJson writes BonusGold unconditionally, so every save it produces carries this
        // member.
        result.BonusGold = pint.Parse(source.GetObject("BonusGold"));

        JsonObject offers = source.GetObject("ShowedOffers");
        if (offers != null)
        {
            result.ShowedOffers = new Dictionary<OfferEvent, List<int>>();
            foreach (KeyValuePair<string, JSONValue> item in offers)
            {
                OfferEvent offerEvent = ParseEnum(item.Key, OfferEvent.None);
                PintHelper.PushMemberName(offerEvent.ToString());
                List<int> masks = new List<int>();
                // Masks are stored as plain JSON numbers, not as pints.
                foreach (JSONValue mask in item.Value.Array)
                {
                    PintHelper.PushMemberName(offerEvent.ToString());
                    int value = (int)mask.Long;
                    PintHelper.PopMemberName();
                    masks.Add(value);
                }
                PintHelper.PopMemberName();
                result.ShowedOffers.Add(offerEvent, masks);
            }
        }
        return result;
    }

    /// <summary>
    /// Decodes Utils' non-ASCII escaping and then parses the enum by name. Empty text keeps
    /// defaultValue. An unknown name or any other failure is logged and also yields defaultValue,
    /// so one bad entry does not stop loading. Example: "Hard" gives DifficultyLevel.Hard, and ""
    /// gives the default without a log entry.
    /// </summary>
    private static T ParseEnum<T>(string text, T defaultValue)
    {
        T result = defaultValue;
        try
        {
            string decoded = Utils.DecodeEncodedNonAsciiCharacters(text);
            if (decoded != string.Empty)
            {
                result = (T)Enum.Parse(typeof(T), decoded);
            }
        }
        catch (Exception e)
        {
            Debug.LogError("Enum parse error " + e);
        }
        return result;
    }

    /// <summary>
    /// Reads an object of campaign-name keys and pint values into a new dictionary, or returns
    /// defaultValue unchanged when the key is absent. Names that fail to parse map to
    /// Campaign.None, and two such names would make Add throw.
    /// </summary>
    private static Dictionary<Campaign, pint> ReadCampaignValues(JsonObject source, string key, Dictionary<Campaign, pint> defaultValue)
    {
        JsonObject values = source.GetObject(key);
        if (values == null) return defaultValue;
        Dictionary<Campaign, pint> result = new Dictionary<Campaign, pint>();
        foreach (KeyValuePair<string, JSONValue> item in values)
        {
            Campaign campaign = ParseEnum(item.Key, Campaign.None);
            PintHelper.PushMemberName(campaign.ToString());
            pint value = pint.Parse(item.Value.Obj);
            PintHelper.PopMemberName();
            result.Add(campaign, value);
        }
        return result;
    }

    /// <summary>
    /// Works like ReadCampaignValues but is keyed by level name, which is kept exactly as written.
    /// </summary>
    private static Dictionary<string, pint> ReadLevelValues(JsonObject source, string key, Dictionary<string, pint> defaultValue)
    {
        JsonObject values = source.GetObject(key);
        if (values == null) return defaultValue;
        Dictionary<string, pint> result = new Dictionary<string, pint>();
        foreach (KeyValuePair<string, JSONValue> item in values)
        {
            PintHelper.PushMemberName(item.Key);
            pint value = pint.Parse(item.Value.Obj);
            PintHelper.PopMemberName();
            result.Add(item.Key, value);
        }
        return result;
    }

    public string Serialize()
    {
        return "/*json*/" + SerializeJson().ToString();
    }

    /// <summary>
    /// Mirrors DeserializeJson. Null strings and zero integers are left out, and enum names are
    /// escaped with EncodeNonAsciiCharacters to match the decode in ParseEnum. Every pint goes
    /// through EncryptForSave, whose output depends on the PintHelper state that GetSaveTextAndHash
    /// sets. The "_t" member tags the object with its type name.
    /// </summary>
    public JsonObject SerializeJson()
    {
        JsonObject json = new JsonObject();
        json.Add("_t", (JSONValue)"SessionPlayer");
        if (Name != null) json.Add("Name", (JSONValue)Name);
        // During a normal save the caller has set this to None; see GetSaveTextAndHash.
        json.Add("DifficultyLevel", (JSONValue)Utils.EncodeNonAsciiCharacters(this.DifficultyLevel.ToString()));
        if (Description != null) json.Add("Description", (JSONValue)Description);
        if (LastSaveTime != null) json.Add("LastSaveTime", (JSONValue)LastSaveTime);
        if (LastSaveDevice != null) json.Add("LastSaveDevice", (JSONValue)LastSaveDevice);
        if (Key != 0) json.Add("Key", (JSONValue)(long)Key);
        json.Add("CurrentCampaign", (JSONValue)Utils.EncodeNonAsciiCharacters(CurrentCampaign.ToString()));
        if (ArtifactSerialGenerator != 0) json.Add("ArtifactSerialGenerator", (JSONValue)(long)ArtifactSerialGenerator);

        if (Gold != null) json.Add("Gold", (JSONValue)WriteCampaignValues(Gold));
        if (UnlockedCampaigns != null) json.Add("UnlockedCampaigns", (JSONValue)WriteCampaignValues(UnlockedCampaigns));
        if (StartedCampaigns != null) json.Add("StartedCampaigns", (JSONValue)WriteCampaignValues(StartedCampaigns));
        if (CompletedCampaigns != null) json.Add("CompletedCampaigns", (JSONValue)WriteCampaignValues(CompletedCampaigns));
        if (EndlessUnlocked != null) json.Add("EndlessUnlocked", (JSONValue)WriteCampaignValues(EndlessUnlocked));
        if (CompletedEndlessCount != null) json.Add("CompletedEndlessCount", (JSONValue)WriteCampaignValues(CompletedEndlessCount));
        if (FinalScreenShowed != null) json.Add("FinalScreenShowed", (JSONValue)WriteCampaignValues(FinalScreenShowed));
        if (StarsBought != null) json.Add("StarsBought", (JSONValue)WriteCampaignValues(StarsBought));
        if (ConsumedRubies != null) json.Add("ConsumedRubies", (JSONValue)WriteCampaignValues(ConsumedRubies));

        if (CompletedLevels != null)
        {
            JsonObject completedLevels = new JsonObject();
            foreach (KeyValuePair<string, DifficultyLevel> item in CompletedLevels)
            {
                PintHelper.PushMemberName(item.Key);
                // Written as plain enum names, while DifficultyLevel and CurrentCampaign go
                // through EncodeNonAsciiCharacters.
                completedLevels.Add(item.Key, (JSONValue)item.Value.ToString());
                PintHelper.PopMemberName();
            }
            json.Add("CompletedLevels", (JSONValue)completedLevels);
        }

        if (CompletedLevelsByDifficulty != null)
        {
            JsonObject completedByDifficulty = new JsonObject();
            foreach (KeyValuePair<string, Dictionary<DifficultyLevel, pint>> item in CompletedLevelsByDifficulty)
            {
                PintHelper.PushMemberName(item.Key);
                JsonObject counts = new JsonObject();
                foreach (KeyValuePair<DifficultyLevel, pint> count in item.Value)
                {
                    PintHelper.PushMemberName(count.Key.ToString());
                    counts.Add(count.Key.ToString(), (JSONValue)count.Value.EncryptForSave());
                    PintHelper.PopMemberName();
                }
                completedByDifficulty.Add(item.Key, (JSONValue)counts);
                PintHelper.PopMemberName();
            }
            json.Add("CompletedLevelsByDifficulty", (JSONValue)completedByDifficulty);
        }

        if (UnlockedLevels != null) json.Add("UnlockedLevels", (JSONValue)WriteLevelValues(UnlockedLevels));
        if (WinGoldByLevel != null) json.Add("WinGoldByLevel", (JSONValue)WriteLevelValues(WinGoldByLevel));
        if (WinExpByLevel != null) json.Add("WinExpByLevel", (JSONValue)WriteLevelValues(WinExpByLevel));

        if (this.SessionProgress != null)
        {
            JsonObject progress = new JsonObject();
            foreach (KeyValuePair<CampaignGroup, SessionProgress> item in this.SessionProgress)
            {
                PintHelper.PushMemberName(item.Key.ToString());
                // Groups whose progress object is null are skipped, so they are absent after a
                // reload.
                if (item.Value != null)
                {
                    progress.Add(item.Key.ToString(), (JSONValue)item.Value.SerializeJson());
                }
                PintHelper.PopMemberName();
            }
            json.Add("SessionProgress", (JSONValue)progress);
        }

        // Written unconditionally, unlike the nullable sections around it.
        json.Add("BonusGold", (JSONValue)BonusGold.EncryptForSave());

        if (ShowedOffers != null)
        {
            JsonObject offers = new JsonObject();
            foreach (KeyValuePair<OfferEvent, List<int>> item in ShowedOffers)
            {
                PintHelper.PushMemberName(item.Key.ToString());
                JSONArray masks = new JSONArray();
                foreach (int mask in item.Value)
                {
                    masks.Add((JSONValue)(long)mask);
                }
                offers.Add(item.Key.ToString(), (JSONValue)masks);
                PintHelper.PopMemberName();
            }
            json.Add("ShowedOffers", (JSONValue)offers);
        }
        return json;
    }

    /// <summary>
    /// Writes one JSON member per campaign, named by the enum's ToString, with the pint encrypted
    /// for saving; the member name is pushed on PintHelper's stack around each value.
    /// </summary>
    private static JsonObject WriteCampaignValues(Dictionary<Campaign, pint> values)
    {
        JsonObject json = new JsonObject();
        foreach (KeyValuePair<Campaign, pint> item in values)
        {
            PintHelper.PushMemberName(item.Key.ToString());
            json.Add(item.Key.ToString(), (JSONValue)item.Value.EncryptForSave());
            PintHelper.PopMemberName();
        }
        return json;
    }

    private static JsonObject WriteLevelValues(Dictionary<string, pint> values)
    {
        JsonObject json = new JsonObject();
        foreach (KeyValuePair<string, pint> item in values)
        {
            PintHelper.PushMemberName(item.Key);
            json.Add(item.Key, (JSONValue)item.Value.EncryptForSave());
            PintHelper.PopMemberName();
        }
        return json;
    }

    /// <summary>
    /// Each accessor below indexes SessionProgress by CurrentCampaignGroup and throws
    /// KeyNotFoundException until CheckCampaign has added that group's entry.
    /// </summary>
    internal Dictionary<MonsterKind, pint> HeroLevel
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].HeroLevel;
        }
    }

    internal Dictionary<MonsterKind, pint> SkillPoints
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].SkillPoints;
        }
    }

    internal Dictionary<MonsterKind, pint> Experience
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].Experience;
        }
    }

    internal Dictionary<MonsterKind, pint> MonsterLevel
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].MonsterLevel;
        }
    }

    internal Dictionary<BuildingKind, pint> BuildingLevel
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].BuildingLevel;
        }
    }

    internal Dictionary<SpellKind, pint> HeroSpellLevel
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].HeroSpellLevel;
        }
    }

    internal Dictionary<MonsterKind, Dictionary<SkillKind, pint>> HeroSkillLevel
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].HeroSkillLevel;
        }
    }
    /// <summary>
    /// Also indexes by HeroMonster, so the hero's entry must exist; GetSkillsForUpgrade rolls one
    /// first when it is missing.
    /// </summary>
    internal List<int> CurrentSkillsForUpgrade
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].SkillsForUpgrade[HeroMonster];
        }
    }
    /// <summary>
    /// Purchased backpack size for the hero. The backpack list itself may be longer; see
    /// GetMaxSlotCount and PackBackpack.
    /// </summary>
    internal int BackpackSize
    {
        get
        {
            return (int)SessionProgress[CurrentCampaignGroup].BackpackSize[HeroMonster];
        }
    }
    /// <summary>
    /// Every artifact the player owns in this group, keyed by serial; the slot lists refer to these
    /// serials.
    /// </summary>
    internal Dictionary<int, Artifact> Artifacts
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].Artifacts;
        }
    }
    /// <summary>
    /// Count of owned artifacts per kind. Validate rebuilds it from Artifacts, and CanDropArtifact
    /// reads it.
    /// </summary>
    internal Dictionary<ArtifactKind, int> ArtifactCount
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].ArtifactCount;
        }
    }
    /// <summary>
    /// Maps hero to slot to a list of serials; 0 marks an empty position, and ArtifactSlot.None is
    /// the backpack.
    /// </summary>
    internal Dictionary<MonsterKind, Dictionary<ArtifactSlot, List<int>>> EquippedArtifacts
    {
        get
        {
            return SessionProgress[CurrentCampaignGroup].EquippedArtifacts;
        }
    }


    /// <summary>
    /// Creates an artifact with full durability and a fresh serial but does not give it to the
    /// player; CollectArtifact does that. The level must be at least 1 and the kind must have a
    /// setup entry, or it throws. An explicit expireDate wins; otherwise a kind with ExpireSeconds
    /// expires that long after now, so 3600 gives one hour from creation.
    /// </summary>
    public Artifact CreateArtifact(ArtifactKind artifactKind, int level, DateTime? expireDate = null)
    {
        if (level <= 0) throw new Exception("Artifact level is " + level);
        if (!ArtifactsSetup.Artifacts.ContainsKey(artifactKind)) throw new Exception("No artifact setup for " + artifactKind);
        Artifact artifact = new Artifact(artifactKind, level, GenerateArtifactSerial()) { Durability = 1f, expireDate = expireDate };
        if (!artifact.expireDate.HasValue && ArtifactsSetup.Artifacts[artifactKind].ExpireSeconds.HasValue)
        {
            artifact.expireDate = DateTime.Now.AddSeconds(ArtifactsSetup.Artifacts[artifactKind].ExpireSeconds.Value);
        }
        return artifact;
    }

    /// <summary>
    /// Returns 0 when no hero is chosen or the hero has no level entry.
    /// </summary>
    internal int CurrentHeroLevel
    {
        get
        {
            if (HeroMonster == MonsterKind.None) return 0;
            return HeroLevel.ContainsKey(HeroMonster) ? (int)HeroLevel[HeroMonster] : 0;
        }
    }

    /// <summary>
    /// Throws when the hero has no skill dictionary; Validate and CheckHero create one.
    /// </summary>
    internal Dictionary<SkillKind, pint> CurrentHeroSkillLevel
    {
        get { return HeroSkillLevel[HeroMonster]; }
    }
    /// <summary>
    /// Throws for a campaign missing from CampaignSetup.
    /// </summary>
    internal CampaignConfig CurrentCampaignConfig { get { return CampaignSetup.Campaigns[CurrentCampaign]; } }

    internal int CurrentSkillPoints { get { return (int)SkillPoints[HeroMonster]; } }

    /// <summary>
    /// Experience is cumulative across levels and is compared directly with the ExpForLevel
    /// thresholds.
    /// </summary>
    internal int CurrentExperience
    {
        get
        {
            if (!Experience.ContainsKey(HeroMonster))
            {
                Debug.LogWarning("Experience doesnt contains " + HeroMonster);
                return 0;
            }
            return (int)Experience[HeroMonster];
        }
    }

    /// <summary>
    /// A missing entry reads as 0 with a warning instead of throwing, unlike the plain Gold indexer
    /// used elsewhere.
    /// </summary>
    internal int CurrentGold
    {
        get
        {
            if (!Gold.ContainsKey(CurrentCampaign))
            {
                Debug.LogWarning("Gold not contains: " + CurrentCampaign);
                return 0;
            }
            return (int)Gold[CurrentCampaign];
        }
    }

    /// <summary>
    /// Throws until CheckCampaign has added the campaign's entry.
    /// </summary>
    public int CurrentConsumedRubies { get { return (int)ConsumedRubies[CurrentCampaign]; } }

    public SessionPlayer Clone()
    {
        return Cloner.Clone<SessionPlayer>(this);
    }

    /// <summary>
    /// Race, HeroMonster and CurrentCampaignGroup are not saved; Validate, CheckCampaign, Merge and
    /// the race setters fill them in.
    /// </summary>
    internal Race Race;
    internal MonsterKind HeroMonster;

    internal CampaignGroup CurrentCampaignGroup;

    /// <summary>
    /// Picks between a uid-scoped key a and a legacy key b. In Read mode with only b stored, b is
    /// returned so older saves still load. In every other case a is returned, and any stored b is
    /// deleted first. Example: in Write mode with only "SaveData" stored, "SaveData" is deleted and
    /// the uid-scoped key is returned.
    /// </summary>
    private static string ChooseExistingKey(string a, string b, RWMode mode)
    {
        // Если есть оба ключа, то старый нужно стереть, иначе будет занимать место.
        if (PlayerPrefs.HasKey(a) && PlayerPrefs.HasKey(b)) {
            PlayerPrefs.DeleteKey(b);
            return a;
        }
        else if (PlayerPrefs.HasKey(b) && mode == RWMode.Read)
            return b;
        else {
            if (PlayerPrefs.HasKey(b))
                PlayerPrefs.DeleteKey(b);
            return a;
        }
    }

    /// <summary>
    /// Builds "Save{uid}_{prefix}{type}" and its legacy form "Save{prefix}{type}", using "dev" as
    /// the uid when no integration service exists. Example: prefix "0003" and type "Data" with no
    /// service give "Savedev_0003Data" and the legacy "Save0003Data". The main save uses an empty
    /// prefix.
    /// </summary>
    private static string SaveKey(string prefix, string type, RWMode mode)
    {
        return ChooseExistingKey(
            string.Format("Save{0}_{1}{2}", Session.IntegrationServiceExists() ? Session.IntegrationService.GetClientUid() : "dev", prefix, type),
            string.Format("Save{0}{1}", prefix, type),
            mode);
    }

    /// <summary>
    /// These four keys together make one stored save: Name holds the packed description, Data the
    /// save text, Hash its hash, and Format the save format version.
    /// </summary>
    public static string SaveFileName(string prefix, RWMode mode)
    {
        return SaveKey(prefix, "Name", mode);
    }

    public static string SaveFileData(string prefix, RWMode mode)
    {
        return SaveKey(prefix, "Data", mode);
    }

    public static string SaveFileHash(string prefix, RWMode mode)
    {
        return SaveKey(prefix, "Hash", mode);
    }

    public static string SaveFileFormat(string prefix, RWMode mode)
    {
        return SaveKey(prefix, "Format", mode);
    }

    /// <summary>
    /// Key for the index of the newest backup; callers read -1 when it is absent.
    /// </summary>
    private static string BackupLastIndex(RWMode mode)
    {
        return ChooseExistingKey(
            string.Format("BackupLastIndex{0}", Session.IntegrationServiceExists() ? Session.IntegrationService.GetClientUid() : "dev"),
            "BackupLastIndex",
            mode);
    }

    /// <summary>
    /// Key for the index of the oldest backup still stored; callers read 0 when it is absent.
    /// </summary>
    private static string BackupFirstIndex(RWMode mode)
    {
        return ChooseExistingKey(
            string.Format("BackupFirstIndex{0}", Session.IntegrationServiceExists() ? Session.IntegrationService.GetClientUid() : "dev"),
            "BackupFirstIndex",
            mode);
    }

    /// <summary>
    /// Gives a four-digit zero-padded suffix: 7 becomes "0007", and 12345 keeps all five digits.
    /// </summary>
    private static string GetSaveSuffix(int index)
    {
        return string.Format("{0:0000}", index);
    }

    /// <summary>
    /// Compares against the current campaign's gold, where a missing entry counts as 0.
    /// </summary>
    public bool EnoughGold(int amount)
    {
        return CurrentGold >= amount;
    }

    /// <summary>
    /// Withdraws only when the balance covers the amount, so this path does not take the balance
    /// below zero.
    /// </summary>
    public bool ConsumeGold(int amount)
    {
        if (EnoughGold(amount))
        {
            WithdrawGold(amount);
            return true;
        }
        return false;
    }

    /// <summary>
    /// Removes an owned artifact entirely; artifacts not owned are ignored. It is first unequipped
    /// into the backpack so skills update, and the drag state is cleared if this artifact is being
    /// dragged. It then leaves Artifacts, the per-kind count and the game records, its slot
    /// position is set to 0, and an oversized backpack is compacted.
    /// </summary>
    public void DestroyArtifact(Artifact artifact)
    {
        if (!OwnsArtifact(artifact))
            return;
        UnequipArtifact(artifact, false);
        if (ArtifactItemSlots.draggedArtifact != null && ArtifactItemSlots.draggedArtifact.Serial == artifact.Serial)
        {
            StandartItemSlot.SetDraggedArtifact(null);
        }

        // Removal also requires the artifact's own IsOwnedBy check, on top of OwnsArtifact above.
        if (artifact.IsOwnedBy(this)) Artifacts.Remove(artifact.Serial);
        // The count is decremented only when an entry exists, so no entry is created at -1.
        if (ArtifactCount.ContainsKey(artifact.ArtifactKind)) ArtifactCount[artifact.ArtifactKind]--;
        ArtifactItemSlots.DestroyArtifact(artifact);
        if (gameInfo != null)
        {
            gameInfo.BrokenArtifacts.Remove(artifact);
            gameInfo.CollectedArtifacts.Remove(artifact);
        }
        ClearPositionForArtifact(artifact, true);
        PackBackpack();
    }

    /// <summary>
    /// Collects the artifact and shows the pickup popup on success. If it fails during a game,
    /// except when collecting from the equipment screen, broken artifacts are checked and the
    /// equipment screen opens on this artifact; otherwise the buy-slot popup opens. Returns whether
    /// the artifact was collected.
    /// </summary>
    public bool CollectArtifact(Artifact artifact, ArtifactCollectType collectType, bool forced = false)
    {
        if (CollectArtifactRaw(artifact, forced))
        {
            GuiBase.ShowCollectArtifactPopup(artifact, collectType);
            return true;
        }
        if (The.gameLogic != null && collectType != ArtifactCollectType.CollectedFromEquipScreen)
        {
            CheckBrokenArtifacts();
            GameUIPanel.ShowEquipmentScreen(artifact);
        }
        else
        {
            Debug.LogError("Cannot collect artifact " + artifact + " - no space in Backpack");
            GuiBase.OpenBuySlotPopup(artifact);
        }
        return false;
    }

    /// <summary>
    /// Adds the artifact to the player without UI. A duplicate serial, or a full backpack with no
    /// free working slot, returns false before anything changes. Once added, the artifact goes to
    /// its working slot if only that slot had room, otherwise to the backpack; forced allows one
    /// position past the backpack's end. The config's collect callback runs even if placement then
    /// fails.
    /// </summary>
    public bool CollectArtifactRaw(Artifact artifact, bool forced)
    {
        if (OwnsArtifact(artifact))
        {
            Debug.LogError("Try to collect duplicate artifact " + artifact + " with serial " + artifact.Serial);
            return false;
        }

        // HasEmptySlot sets this only when the backpack is full but the working slot has room.
        bool equipAfterCollect = false;
        if (!HasEmptySlot(artifact.GetWorkingSlot(), forced, ref equipAfterCollect))
        {
            return false;
        }

        Artifacts.Add(artifact.Serial, artifact);
        if (!ArtifactCount.ContainsKey(artifact.ArtifactKind))
        {
            ArtifactCount.Add(artifact.ArtifactKind, 1);
        }
        else
        {
            ArtifactCount[artifact.ArtifactKind]++;
        }
        if (gameInfo != null) gameInfo.CollectedArtifacts.Add(artifact);

        bool res = false;
        if (equipAfterCollect)
        {
            res = MoveArtifactToSlot(artifact, artifact.GetWorkingSlot(), forced);
        }
        else
        {
            res = MoveArtifactToBackpack(artifact, forced);
        }

        if (artifact.Config.OnCollectCallback != null) artifact.Config.OnCollectCallback.Invoke(artifact);

        if (!res)
        {
            Debug.LogError("Cannot collect artifact " + artifact + " " + forced + " " + BackpackSize + " " + EquippedArtifacts[HeroMonster][ArtifactSlot.None].Count);
        }
        return res;
    }

    /// <summary>
    /// Forced collection always reports room. Otherwise the first BackpackSize backpack positions
    /// are searched for a 0, then the artifact's slot. Positions beyond BackpackSize in an
    /// oversized backpack do not count as room.
    /// </summary>
    internal bool HasEmptySlot(ArtifactSlot artifactSlot, bool forced, ref bool equipAfterCollect)
    {
        bool res = false;
        if (!forced)
        {
            for (int i = 0; i < BackpackSize; i++)
            {
                int serialAtSlot = GetArtifactSerialAtSlot(ArtifactSlot.None, i);
                if (serialAtSlot == 0)
                {
                    res = true;
                    break;
                }
            }
            if (!res && CanEquipArtifactToSlot(artifactSlot, false))
            {
                res = true;
                equipAfterCollect = true;
            }
        }
        else
        {
            res = true;
        }
        return res;
    }

    private bool CanEquipArtifact(Artifact artifact, bool forced = false)
    {
        ArtifactSlot slot = artifact.GetWorkingSlot();
        return CanEquipArtifactToSlot(slot, forced);
    }

    /// <summary>
    /// True when any position up to GetMaxSlotCount holds no artifact. A serial that is not in
    /// Artifacts also counts as free, because GetArtifactInSlot returns null for it.
    /// </summary>
    private bool CanEquipArtifactToSlot(ArtifactSlot artifactSlot, bool forced)
    {
        int maxPosCount = GetMaxSlotCount(artifactSlot, forced);
        for (int i = 0; i < maxPosCount; i++)
        {
            if (GetArtifactInSlot(artifactSlot, i) == null)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Places the artifact at the first backpack position that MoveArtifactToSlotPos accepts.
    /// </summary>
    private bool MoveArtifactToBackpack(Artifact artifact, bool forced)
    {
        Debug.Log("Moving artifact " + artifact.ArtifactKind + " to backpack.");
        bool res = MoveArtifactToSlot(artifact, ArtifactSlot.None, forced);
        return res;
    }

    /// <summary>
    /// Moves an owned artifact to one position of a slot, backpack included. An out-of-range
    /// position is clamped to the last allowed one, so position 5 in a 3-position slot becomes 2.
    /// The target must be empty, and for non-backpack slots the artifact must be equippable.
    /// SetArtifactAtSlot frees the old position and writes the new one. When equipped state
    /// changes, skills are reapplied; on equip, OnEquip runs and the backpack is compacted. With
    /// save set, the UI of both positions is refreshed and a soft save follows.
    /// </summary>
    public bool MoveArtifactToSlotPos(Artifact artifact, ArtifactSlot artifactSlot, int artifactSlotPos, bool forced, bool save = true)
    {
        if (artifactSlotPos < 0)
        {
            Debug.LogWarning("Trying to move art to unavailable pos: " + artifactSlot + "#" + artifactSlotPos + " " + artifact);
            return false;
        }
        if (!OwnsArtifact(artifact))
        {
            Debug.LogWarning("Not owning artifact for moving!!");
            return false;
        }
        if (!SlotAvailable(artifactSlot, artifactSlotPos, forced)) return false;

        if (artifactSlot != ArtifactSlot.None && !artifact.CanBeEquipped(this))
        {
            Debug.LogWarning("Artifact cannot be equipped");
            return false;
        }

        int maxSlotSize = GetMaxSlotCount(artifactSlot, forced);
        artifactSlotPos = Mathf.Clamp(artifactSlotPos, 0, maxSlotSize - 1);

        // Captured before the move, because SetArtifactAtSlot overwrites the artifact's slot
        // fields.
        bool itWasEquipped = IsEquipped(artifact);

        // The old position is needed to refresh the UI of the square the artifact left.
        ArtifactSlot oldArtifactSlot = GetArtifactCurrentSlot(artifact);
        int oldArtifactSlotPos = GetArtifactCurrentSlotPos(artifact);

        if (!SetArtifactAtSlot(artifactSlot, artifactSlotPos, artifact))
        {
            Debug.LogWarning("Ne poluchilosj MoveArtifactToSlotPos");
        }

        bool isEquippedNow = IsEquipped(artifact);
        if (isEquippedNow != itWasEquipped)
        {
            ApplySkills();
            if (isEquippedNow)
            {
                artifact.OnEquip();
                PackBackpack();
            }
        }
        if (save)
        {
            ArtifactItemSlots.UpdateArtifactSlotPos(oldArtifactSlot, oldArtifactSlotPos);
            ArtifactItemSlots.UpdateArtifactSlotPos(artifactSlot, artifactSlotPos);
            Session.SoftSave();
        }
        return true;
    }

    /// <summary>
    /// Uses the same clamping as MoveArtifactToSlotPos, so the check applies to the position the
    /// move would actually use.
    /// </summary>
    private bool SlotAvailable(ArtifactSlot artifactSlot, int artifactSlotPos, bool forced)
    {
        if (artifactSlotPos < 0)
        {
            Debug.LogWarning("Pitajemsja proveritj slot pos: " + artifactSlot + "#" + artifactSlotPos);
            return false;
        }
        int maxSlotSize = GetMaxSlotCount(artifactSlot, forced);
        int newArtifactSlotPos = Mathf.Clamp(artifactSlotPos, 0, maxSlotSize - 1);

        Artifact artifactInSlot = GetArtifactInSlot(artifactSlot, newArtifactSlotPos);
        bool slotAvailable = artifactInSlot == null;
        return slotAvailable;
    }

    /// <summary>
    /// Tries each position from 0 upward and stops at the first that accepts the artifact, so the
    /// first empty position is taken.
    /// </summary>
    internal bool MoveArtifactToSlot(Artifact artifact, ArtifactSlot artifactSlot, bool forced)
    {

        int maxSlotSize = GetMaxSlotCount(artifactSlot, forced);
        for (int i = 0; i < maxSlotSize; i++)
        {
            if (MoveArtifactToSlotPos(artifact, artifactSlot, i, forced))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Returns -1 when the serial is in no position of the artifact's current slot.
    /// </summary>
    internal int GetArtifactCurrentSlotPos(Artifact artifact)
    {
        ArtifactSlot slot = GetArtifactCurrentSlot(artifact);
        int maxSlotSize = GetMaxSlotCount(slot);
        for (int i = 0; i < maxSlotSize; i++)
        {
            if (GetArtifactSerialAtSlot(slot, i) == artifact.Serial)
            {
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Counts positions that hold a positive serial.
    /// </summary>
    public int GetArtifactCountInSlot(ArtifactSlot artifactSlot)
    {
        int res = 0;
        int maxSlotSize = GetMaxSlotCount(artifactSlot);
        for (int i = 0; i < maxSlotSize; i++)
        {
            if (GetArtifactSerialAtSlot(artifactSlot, i) > 0)
            {
                res++;
            }
        }
        return res;
    }

    /// <summary>
    /// Non-backpack slots use their fixed count from ArtifactsSetup.SlotCount. The backpack uses
    /// the larger of its list length and BackpackSize, plus one when forced, so a forced move can
    /// append a position. Example: BackpackSize 3 with 5 list entries gives 5, or 6 when forced.
    /// The lookup runs for None too, so the table needs a None entry.
    /// </summary>
    public int GetMaxSlotCount(ArtifactSlot artifactSlot, bool forced = false)
    {
        int maxSlotSize = ArtifactsSetup.SlotCount[artifactSlot];
        if (artifactSlot == ArtifactSlot.None)
        {
            maxSlotSize = Math.Max(EquippedArtifacts[HeroMonster][artifactSlot].Count, BackpackSize);
            if (forced)
            {
                maxSlotSize++;
            }
        }
        return maxSlotSize;
    }

    /// <summary>
    /// Backpack items, and artifacts not found in their working slot, both report None.
    /// </summary>
    internal ArtifactSlot GetArtifactCurrentSlot(Artifact artifact)
    {
        if (IsEquipped(artifact))
        {
            return artifact.GetWorkingSlot();
        }
        return ArtifactSlot.None;
    }

    /// <summary>
    /// Only the artifact's working slot is searched, so an artifact in the backpack never counts as
    /// equipped.
    /// </summary>
    internal bool IsEquipped(Artifact artifact)
    {
        ArtifactSlot slot = artifact.GetWorkingSlot();
        if (slot == ArtifactSlot.None) return false;
        int maxSlotSize = GetMaxSlotCount(slot);
        for (int i = 0; i < maxSlotSize; i++)
        {
            if (GetArtifactSerialAtSlot(slot, i) == artifact.Serial)
            {
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// Writes a serial, or 0 when artifact is null, into one position of the hero's slot list. For
    /// a non-null artifact, its old position is cleared first and its slot fields are updated, even
    /// if the write below then fails. Only the backpack may grow: position 4 in a 3-entry list pads
    /// two zeros and tells the UI the new size of 5. Other slots reject such positions and return
    /// false.
    /// </summary>
    internal bool SetArtifactAtSlot(ArtifactSlot slot, int artifactSlotPosition, Artifact artifact)
    {
        if (artifact == null)
        {
            Debug.Log("Removing art from slot:" + slot + "#" + artifactSlotPosition);
        }
        else
        {
            Debug.Log("Set artifact at slot " + slot + "#" + artifactSlotPosition + " " + artifact);
        }


        if (artifact != null)
        {
            // Clearing first keeps one serial from sitting in two positions at once.
            ClearPositionForArtifact(artifact, true);
            artifact.slot = slot;
            artifact.positionInSlot = artifactSlotPosition;
        }
        if (EquippedArtifacts != null)
        {
            Dictionary<ArtifactSlot, List<int>> items;
            if (EquippedArtifacts.TryGetValue(HeroMonster, out items))
            {
                List<int> artifacts;
                if (items.TryGetValue(slot, out artifacts))
                {
                    // Negative positions fall through to the warning and return false.
                    if (artifactSlotPosition >= 0)
                    {
                        if (artifactSlotPosition >= artifacts.Count)
                        {
                            if (slot == ArtifactSlot.None)
                            {
                                Debug.LogWarning("Resizing " + HeroMonster + " at slot " + slot + " " + artifacts.Count + " -> " + (artifactSlotPosition + 1));
                                while (artifacts.Count < (artifactSlotPosition + 1))
                                {
                                    artifacts.Add(0);
                                }
                                items[slot] = artifacts;
                                ArtifactItemSlots.SetBackpackSize(artifacts.Count);
                            }
                            else
                            {
                                Debug.LogWarning("Cannot resize slot for " + HeroMonster + " at slot " + slot + "#" + artifactSlotPosition + " serial " + artifact + ": - slot is not Backpack!");
                                return false;
                            }
                        }
                        artifacts[artifactSlotPosition] = artifact == null ? 0 : artifact.Serial;
                        ArtifactItemSlots.UpdateArtifactSlotPos(slot, artifactSlotPosition );
                        return true;
                    }
                    Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + "#" + artifactSlotPosition + " serial " + artifact + ": - slot POS not found!");
                }
                else
                {
                    Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + "#" + artifactSlotPosition + " serial " + artifact + ": - slot not found!");
                }
            }
            else
            {
                Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + "#" + artifactSlotPosition + " serial " + artifact + ": - monster kind not found!");
            }
        }
        else
        {
            Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + "#" + artifactSlotPosition + " serial " + artifact + ": - no equipped artifacts found");
        }
        return false;
    }

    /// <summary>
    /// Empties the artifact's recorded position and marks it unplaced, with position -1 and slot
    /// None; a position already at -1 means there is nothing to clear.
    /// </summary>
    internal void ClearPositionForArtifact(Artifact artifact, bool optimizePositions)
    {
        if (artifact.positionInSlot < 0)
        {
            Debug.Log("Position already cleared for art " + artifact.slot + "#" + artifact.positionInSlot + " " + artifact);
            return;
        }
        Debug.Log("ClearPositionForArtifact " + artifact.slot + "#" + artifact.positionInSlot + " " + artifact);
        if (!SetArtifactAtSlot(artifact.slot, artifact.positionInSlot, null))
        {
            Debug.LogWarning("Ne poluchilosj ClearPositionForArtifact: " + artifact);
        }
        artifact.positionInSlot = -1;
        artifact.slot = ArtifactSlot.None;
    }

    /// <summary>
    /// For the backpack only, fills a freed position with the first artifact found beyond
    /// BackpackSize, which shrinks the overflow by one. Other slots and negative positions are left
    /// alone.
    /// </summary>
    private void OptimizeArtifactPosition(ArtifactSlot slot, int positionInSlot)
    {
        if (slot == ArtifactSlot.None)
        {
            if (positionInSlot < 0)
            {
                Debug.Log("Dont optimize for slotPos:" + slot + "#" + positionInSlot);
                return;
            }
            int maxSlotCount = GetMaxSlotCount(ArtifactSlot.None);
            if (maxSlotCount > BackpackSize)
            {
                Debug.Log("Start optimization:" + maxSlotCount + "/" + BackpackSize);
            }
            for (int randomSlotPos = BackpackSize; randomSlotPos < maxSlotCount; randomSlotPos++)
            {
                Artifact randomArtifact = GetArtifactInSlot(ArtifactSlot.None, randomSlotPos);
                if (randomArtifact != null)
                {
                    if (MoveArtifactToSlotPos(randomArtifact, slot, positionInSlot, false))
                    {
                        Debug.Log("Artifact optimized - moved to slot:" + positionInSlot);
                        break;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns null both for an empty position and for a serial missing from Artifacts; only the
    /// second case logs a warning.
    /// </summary>
    internal Artifact GetArtifactInSlot(ArtifactSlot slot, int slotPos)
    {
        int serialInSlot = GetArtifactSerialAtSlot(slot, slotPos);
        if (serialInSlot == 0) return null;
        Artifact artifact = GetArtifact(serialInSlot);
        if (artifact == null)
        {
            Debug.LogWarning("Slot: " + slot + " slot position " + slotPos + " Artifact serial " + serialInSlot + " found in Equipped Artifact, but not found in artifacts!");
        }

        return artifact;
    }

    /// <summary>
    /// Serials of 0 or below give null without a warning.
    /// </summary>
    internal Artifact GetArtifact(int serial)
    {
        if (serial > 0)
        {
            if (Artifacts.ContainsKey(serial))
            {
                return Artifacts[serial];
            }
            else
            {
                Debug.LogWarning("Artifact serial " + serial + " not found in artifacts!");
            }
        }
        return null;
    }

    /// <summary>
    /// The price is looked up for the current size, so the size before buying selects the price
    /// tier. After a successful ruby payment the size grows by one, a soft save follows and a popup
    /// shows; otherwise the payment window opens.
    /// </summary>
    public bool BuyArtifactSlot()
    {
        int newBackPackSize = BackpackSize + 1;
        int price = RubySetup.GetSlotPrice(BackpackSize);
        if (Session.IntegrationService.Consume(WealthType.RUBIES, price, TransactionType.ConvertRubies))
        {
            SetBackpackSize(newBackPackSize);
            Session.SoftSave();
            GuiBase.ShowSmallItemPopup("slot-icon", Localization.Get("BackpackWasIncreased"));
            return true;
        }
        GuiBase.OpenPaymentWindow();
        return false;
    }

    /// <summary>
    /// Returns 0 for negative or out-of-range positions and when the hero or slot has no list,
    /// which is the same value used for an empty position.
    /// </summary>
    private int GetArtifactSerialAtSlot(ArtifactSlot slot, int slotPos)
    {
        if (slotPos < 0) return 0;
        if (EquippedArtifacts.Count > 0)
        {
            Dictionary<ArtifactSlot, List<int>> items;
            if (EquippedArtifacts.TryGetValue(HeroMonster, out items))
            {
                List<int> itemsInSlot;
                if (items.TryGetValue(slot, out itemsInSlot))
                {
                    if (itemsInSlot.Count > slotPos)
                    {
                        return itemsInSlot[slotPos];
                    }
                }
                else
                {
                    Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + " - slot not found!");
                }
            }
            else
            {
                Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + " - monster kind not found!");
            }
        }
        else
        {
            Debug.LogWarning("Get artifact for hero " + HeroMonster + " at slot " + slot + " - no equipped artifacts found");
        }
        return 0;
    }

    /// <summary>
    /// Lazily yields equipped artifacts, skipping the backpack, empty positions and unknown
    /// serials. Callers that move artifacts while iterating must copy the result first, because
    /// moves change the collections behind the iterator.
    /// </summary>
    internal IEnumerable<Artifact> GetEquippedArtifacts()
    {
        foreach (KeyValuePair<ArtifactSlot, List<int>> items in EquippedArtifacts[HeroMonster])
        {
            if (items.Key == ArtifactSlot.None) continue;
            foreach (int artifactSerial in items.Value)
            {
                if (artifactSerial == 0) continue;
                Artifact artifact;
                if (Artifacts.TryGetValue(artifactSerial, out artifact))
                {
                    yield return artifact;
                }
            }
        }
    }

    /// <summary>
    /// Same as GetEquippedArtifacts, but keeps only artifacts whose IsWorking is true for this
    /// player; skill totals are built from this set.
    /// </summary>
    internal IEnumerable<Artifact> GetWorkingArtifacts()
    {
        foreach (KeyValuePair<ArtifactSlot, List<int>> items in EquippedArtifacts[HeroMonster])
        {
            if (items.Key == ArtifactSlot.None) continue;
            foreach (int artifactSerial in items.Value)
            {
                if (artifactSerial == 0) continue;
                Artifact artifact;
                if (Artifacts.TryGetValue(artifactSerial, out artifact))
                {
                    if (artifact.IsWorking(this))
                    {
                        yield return artifact;
                    }
                }
            }
        }
    }

    /// <summary>
    /// Units and buildings count as unlocked only above level 0.
    /// </summary>
    public bool IsUnlocked(MonsterKind monster)
    {
        return MonsterLevel.ContainsKey(monster) && MonsterLevel[monster] > 0;
    }

    public bool IsUnlocked(BuildingKind buildingKind)
    {
        return BuildingLevel.ContainsKey(buildingKind) && BuildingLevel[buildingKind] > 0;
    }

    /// <summary>
    /// A spell counts as unlocked as soon as it has an entry, even at level 0.
    /// </summary>
    public bool IsUnlocked(SpellKind spell)
    {
        return HeroSpellLevel.ContainsKey(spell);
    }

    public int GetBuildingUnlockedLevel(BuildingKind buildingKind)
    {
        return BuildingLevel.ContainsKey(buildingKind) ? (int)BuildingLevel[buildingKind] : 0;
    }

    /// <summary>
    /// The next level is the current one plus one, or 1 when there is no entry; level 2 gives 3.
    /// </summary>
    public int GetNextUpgradeLevel(BuildingKind buildingKind)
    {
        return BuildingLevel.ContainsKey(buildingKind) ? (int)BuildingLevel[buildingKind] + 1 : 1;
    }

    public int GetNextUpgradeLevel(SpellKind spell)
    {
        return HeroSpellLevel.ContainsKey(spell) ? (int)HeroSpellLevel[spell] + 1 : 1;
    }

    public int GetNextUpgradeLevel(MonsterKind monster)
    {
        return MonsterLevel.ContainsKey(monster) ? (int)MonsterLevel[monster] + 1 : 1;
    }

    public bool CanUnlockSpell(SpellKind spellKind)
    {
        SpellConfig config = SpellsSetup.GetSpellConfig(spellKind);
        return !IsUnlocked(spellKind) && config.Reqs.Fits(this);
    }

    /// <summary>
    /// Raises a spell by one level. It is paid in rubies when buyForRubies is positive, otherwise
    /// in gold at the config cost. The config maximum no longer applies once endless mode is
    /// unlocked for the current campaign. Requirements must fit, and a failed payment returns
    /// false. Both payment paths run CheckAutoUnlock afterwards.
    /// </summary>
    public bool UpgradeSpell(SpellKind spellKind, int buyForRubies = 0)
    {
        int maxLevelForSpell = SpellsSetup.GetMaxLevel(spellKind);
        int newSpellLevel = GetNextUpgradeLevel(spellKind);
        if (IsEndlessUnlocked())
        {
            maxLevelForSpell = int.MaxValue;
        }
        if (maxLevelForSpell < newSpellLevel)
        {
            Debug.Log("spell " + spellKind + " already max level:" + maxLevelForSpell);
            return false;
        }
        SpellConfig spellConfig = SpellsSetup.GetSpellConfig(spellKind);
        if (!spellConfig.Reqs.Fits(this))
        {
            Debug.Log("spell " + spellKind + " dont fits reqs" + spellConfig.Reqs.Lacking(this));
            return false;
        }

        if (buyForRubies > 0)
        {
            if (Session.IntegrationService.Consume(WealthType.RUBIES, buyForRubies, TransactionType.UpgradeSpell))
            {
                // The ruby path writes the level directly, while the gold path goes through
                // UpgradeSpellRaw, which keeps the higher of the old and new level.
                int newLevel = GetNextUpgradeLevel(spellKind);

                HeroSpellLevel[spellKind] = newLevel;
                StatisticCollector.SpellUpgraded(spellKind, newLevel);
                CheckAutoUnlock();
                return true;
            }
            Debug.Log("no rubies (from " + buyForRubies + ") for unlock " + spellKind);
        }
        else
        {
            int unlockPrice = GetNextSpellUpgradeCost(spellKind);
            if (ConsumeGold(unlockPrice))
            {
                int newLevel = GetNextUpgradeLevel(spellKind);
                UpgradeSpellRaw(spellKind, newLevel);
                StatisticCollector.SpellUpgraded(spellKind, newLevel);
                CheckAutoUnlock();
                return true;
            }
            Debug.Log("no gold for unlock " + spellKind);
        }
        return false;
    }

    /// <summary>
    /// Never lowers a level: a stored 4 stays 4 when 3 is passed.
    /// </summary>
    private void UpgradeSpellRaw(SpellKind spellKind, int newSpellLevel)
    {
        HeroSpellLevel[spellKind] = (pint)Mathf.Max(newSpellLevel, HeroSpellLevel.ContainsKey(spellKind) ? HeroSpellLevel[spellKind].GetValue() : 0);
    }

    public bool CanUnlockBuilding(BuildingKind buildingKind)
    {
        BuildingConfig config = BuildingsSetup.GetBuildingConfig(buildingKind);
        return !IsUnlocked(buildingKind) && config.Reqs.Fits(this);
    }

    /// <summary>
    /// Resolves the building for the player's race and role, then follows UpgradeSpell with the
    /// building's own maximum, which has no endless override. The ruby path runs CheckAutoUnlock;
    /// the gold path refreshes the small build panels when a game is running.
    /// </summary>
    public bool UpgradeBuilding(BuildingRole buildingRole, int buyForRubies = 0)
    {
        BuildingKind buildingKind = BuildingsSetup.GetBuildingKind(Race, buildingRole);
        int maxLevelForBuilding = BuildingsSetup.GetMaxLevel(buildingKind);
        int newLevel = GetNextUpgradeLevel(buildingKind);
        if (maxLevelForBuilding < newLevel)
        {
            Debug.Log("Building " + buildingKind + " already max level:" + maxLevelForBuilding);
            return false;
        }
        BuildingConfig buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
        if (!buildingConfig.Reqs.Fits(this))
        {
            Debug.Log("Building " + buildingKind + " dont fits reqs" + buildingConfig.Reqs.Lacking(this));
            return false;
        }

        if (buyForRubies > 0)
        {
            if (Session.IntegrationService.Consume(WealthType.RUBIES, buyForRubies, TransactionType.UpgradeBuilding))
            {
                int newLevelItem = GetNextUpgradeLevel(buildingKind);

                BuildingLevel[buildingKind] = newLevelItem;
                StatisticCollector.BuildingUpgraded(buildingKind, newLevelItem);
                CheckAutoUnlock();
                return true;
            }
            Debug.Log("no rubies (from " + buyForRubies + ") for unlock " + buildingKind);
        }
        else
        {
            int unlockPrice = GetNextBuildingUpgradeCost(buildingKind);
            if (ConsumeGold(unlockPrice))
            {
                int newLevelItem = GetNextUpgradeLevel(buildingKind);
                BuildingLevel[buildingKind] = newLevelItem;
                StatisticCollector.BuildingUpgraded(buildingKind, newLevelItem);
                if(The.gameLogic!=null)The.gameLogic.gui.UpdateSmallBuildPanels();
                return true;
            }
        }
        return false;
    }

    internal void UpgradeBuildingRaw(BuildingKind buildingKind, int level)
    {
        BuildingLevel[buildingKind] = Mathf.Max(level, BuildingLevel.ContainsKey(buildingKind) ? BuildingLevel[buildingKind].GetValue() : 0);
    }

    public bool CanUnlockMonster(MonsterKind monsterKind)
    {
        MonsterConfig config = MonstersSetup.GetMonsterConfig(monsterKind, true);
        return !IsUnlocked(monsterKind) && config.Reqs.Fits(this);
    }

    /// <summary>
    /// The cap is the campaign's per-unit maximum or its default, and it is lifted entirely once
    /// endless mode is unlocked. The gold price is computed for the next level before branching, so
    /// the gold path charges for the level it grants.
    /// </summary>
    public bool UpgradeMonster(MonsterKind monsterKind, int buyForRubies = 0)
    {
        int maxLevelForMonster;
        if (Session.CurrentCampaignConfig.MaxHumanMonsterLevel.ContainsKey(monsterKind))
        {
            maxLevelForMonster = Session.CurrentCampaignConfig.MaxHumanMonsterLevel[monsterKind];
        }
        else
        {
            maxLevelForMonster = Session.CurrentCampaignConfig.MaxDefaultHumanMonsterLevel;
        }
        if (IsEndlessUnlocked())
        {
            maxLevelForMonster = int.MaxValue;
        }
        int nextUpgradeLevel = GetNextUpgradeLevel(monsterKind);
        if (maxLevelForMonster < nextUpgradeLevel)
        {
            Debug.Log("monsterKind " + monsterKind + " already max level:" + maxLevelForMonster);
            return false;
        }
        MonsterConfig monsterConfig = MonstersSetup.GetMonsterConfig(monsterKind, true);
        if (!monsterConfig.Reqs.Fits(this))
        {
            Debug.Log("monsterKind " + monsterKind + " dont fits reqs" + monsterConfig.Reqs.Lacking(this));
            return false;
        }
        int unlockPrice = GetNextMonsterUpgradeCost(monsterKind, nextUpgradeLevel);

        if (buyForRubies > 0)
        {
            if (Session.IntegrationService.Consume(WealthType.RUBIES, buyForRubies, TransactionType.UpgradeUnit))
            {
                int newLevel = GetNextUpgradeLevel(monsterKind);
                MonsterLevel[monsterKind] = newLevel;
                StatisticCollector.MonsterUpgraded(monsterKind, newLevel);
                CheckAutoUnlock();
                return true;
            }
            Debug.Log("no rubies (from " + buyForRubies + ") for unloc for unlock " + monsterKind);
        }
        else
        {
            if (ConsumeGold(unlockPrice))
            {
                int newLevel = GetNextUpgradeLevel(monsterKind);
                StatisticCollector.MonsterUpgraded(monsterKind, newLevel);
                UpgradeMonsterRaw(monsterKind, newLevel);
                CheckAutoUnlock();
                return true;
            }
            Debug.Log("no gold for unlock " + monsterKind);
        }
        return false;
    }

    private void UpgradeMonsterRaw(MonsterKind monsterKind, int newMonsterLevel)
    {
        MonsterLevel[monsterKind] = Mathf.Max(newMonsterLevel, MonsterLevel.ContainsKey(monsterKind) ? MonsterLevel[monsterKind].GetValue() : 0);
    }

    /// <summary>
    /// Gives free level 1 to each building of the player's race, except None and the main building,
    /// that is still locked, whose requirements fit and whose level-1 research cost is 0. Each
    /// grant is recorded in autoUpgradedBuildingList, and the unlock buttons' dependencies are
    /// refreshed.
    /// </summary>
    private void CheckAutoUnlock()
    {
        foreach (BuildingRole buildingRole in Enum.GetValues(typeof(BuildingRole)))
        {
            if (buildingRole == BuildingRole.None) continue;
            if (buildingRole == BuildingRole.Main) continue; //пропускаем донжон

            BuildingKind buildingKind = BuildingsSetup.GetBuildingKind(Race, buildingRole);
            if (buildingKind == BuildingKind.None) continue;

            if (BuildingLevel.ContainsKey(buildingKind) && BuildingLevel[buildingKind] > 0) continue;

            //смотрим авто-анлоки
            BuildingConfig buildingConfig = BuildingsSetup.GetBuildingConfig(buildingKind);
            BuildingLevelConfig nextLevelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, 1);
            if (!buildingConfig.Reqs.Fits(this)) continue;
            if (nextLevelConfig.ResearchUnlockCost != 0) continue;
            if (GetBuildingUnlockedLevel(buildingKind) > 0) continue;

            autoUpgradedBuildingList.Add(buildingKind, 1);

            UpgradeBuildingRaw(buildingKind, 1);
            DefaultUnlockButton.UpdateDependenciesGeneric(new SomeKind(buildingKind), 1);
        }
    }

    /// <summary>
    /// A level of 0 means the next level; an explicit level prices that level instead.
    /// </summary>
    public int GetNextMonsterUpgradeCost(MonsterKind monsterKind, int level = 0)
    {
        if (level == 0) level = GetNextUpgradeLevel(monsterKind);
        return MonstersSetup.GetMonsterUpgradeCost(monsterKind, level);
    }

    public int GetNextBuildingUpgradeCost(BuildingKind buildingKind)
    {
        BuildingLevelConfig buildingLevelConfig = BuildingsSetup.GetBuildingLevelConfig(buildingKind, GetNextUpgradeLevel(buildingKind));
        return buildingLevelConfig.ResearchUnlockCost;
    }

    /// <summary>
    /// The spell cost also depends on the hero and the current hero level passed to the config
    /// lookup.
    /// </summary>
    public int GetNextSpellUpgradeCost(SpellKind spellKind, int level = 0)
    {
        if (level == 0) level = GetNextUpgradeLevel(spellKind);
        SpellLevelConfig spellLevelConfig = SpellsSetup.GetSpellLevelConfig(spellKind, HeroMonster, level, CurrentHeroLevel);
        return spellLevelConfig.UpgradeCost;
    }

    internal void UnlockMonsterRaw(MonsterKind monster, int level)
    {
        MonsterLevel[monster] = Mathf.Max(level, MonsterLevel.ContainsKey(monster) ? MonsterLevel[monster].GetValue() : 0);
    }

    /// <summary>
    /// Each unlock keeps the higher of the given and the stored level.
    /// </summary>
    public void UnlockMonstersRaw(IEnumerable<KeyValuePair<MonsterKind, int>> monsters)
    {
        foreach (var item in monsters)
        {
            UnlockMonsterRaw(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Sets level 1 unconditionally, unlike the overload with a level, which never lowers.
    /// </summary>
    public void UnlockSpellRaw(SpellKind spellKind)
    {
        HeroSpellLevel[spellKind] = 1;
    }


    /// <summary>
    /// Sets level 1 unconditionally, which can lower a higher stored level.
    /// </summary>
    public void UnlockMonsterRaw(MonsterKind monsterKind)
    {
        MonsterLevel[monsterKind] = 1;
    }

    public void UnlockSpellRaw(SpellKind spellKind, int level)
    {
        HeroSpellLevel[spellKind] = Mathf.Max(level, HeroSpellLevel.ContainsKey(spellKind) ? HeroSpellLevel[spellKind].GetValue() : 0);
    }

    public void UnlockBuildingRaw(BuildingKind buildingKind, int level)
    {
        BuildingLevel[buildingKind] = (pint)Mathf.Max(level, BuildingLevel.ContainsKey(buildingKind) ? BuildingLevel[buildingKind].GetValue() : 0);
    }

    public void UnlockSpellsRaw(IEnumerable<KeyValuePair<SpellKind, int>> spells)
    {
        foreach (var item in spells)
        {
            UnlockSpellRaw(item.Key, item.Value);
        }
    }

    /// <summary>
    /// Like the other batch helpers, raises each building to at least the given level.
    /// </summary>
    public void UnlockBuildingsRaw(IEnumerable<KeyValuePair<BuildingKind, int>> spells)
    {
        foreach (var item in spells)
        {
            UnlockBuildingRaw(item.Key, item.Value);
        }
    }

    public int GetMonsterLevel(MonsterKind monsterKind)
    {
        return MonsterLevel.ContainsKey(monsterKind) ? MonsterLevel[monsterKind].GetValue() : 0;
    }

    public int GetSpellLevel(SpellKind spellKind)
    {
        return HeroSpellLevel.ContainsKey(spellKind) ? HeroSpellLevel[spellKind].GetValue() : 0;
    }

    /// <summary>
    /// Rebuilds state that is derived or not saved, and repairs inconsistencies. It runs after
    /// loading, campaign changes and race changes. The order matters: artifact counts are rebuilt
    /// for every group, gold is checked, hero and level data come from the campaign config, and
    /// slot lists are created before they are read. Artifacts are then put back in place, and
    /// skills are recalculated last so they see the final equipment.
    /// </summary>
    private void Validate()
    {
        foreach (var session in SessionProgress.Values)
        {
            // Counts are rebuilt rather than trusted, so they match the artifacts actually owned.
            session.ArtifactCount = new Dictionary<ArtifactKind, int>();
            foreach (KeyValuePair<int, Artifact> artifact in session.Artifacts)
            {
                if (!session.ArtifactCount.ContainsKey(artifact.Value.ArtifactKind))
                {
                    session.ArtifactCount.Add(artifact.Value.ArtifactKind, 1);
                }
                else
                {
                    session.ArtifactCount[artifact.Value.ArtifactKind]++;
                }
            }
        }

        // Throws when CurrentCampaign has no config. CheckCampaign and SetupForCampaign must also
        // have created the campaign's gold and ruby entries, which CheckGold reads.
        CampaignConfig campaignConfig = CampaignSetup.Campaigns[CurrentCampaign];

        CheckGold();

        // Campaigns without an initial player keep the race and hero already set, for example by
        // the skirmish setters.
        if (campaignConfig.InitialHumanPlayer != null)
        {
            Race = campaignConfig.InitialHumanPlayer.Race;

            HeroMonster = campaignConfig.InitialHumanPlayer.HeroMonster;

            // The index becomes the highest of the last completed level, the last
            // unlocked-but-uncompleted level, and any level flagged unlocked.
            maxUnlockedLevelIndex = 0;
            {
                LevelConfig lastCompletedLevel = DetectLastCompletedLevel();
                if (lastCompletedLevel != null) maxUnlockedLevelIndex = Mathf.Max(maxUnlockedLevelIndex, lastCompletedLevel.Index);
            }

            {
                LevelConfig nextUnlockedLevel = DetectNextUnlockedLevel();
                if (nextUnlockedLevel != null) maxUnlockedLevelIndex = Mathf.Max(maxUnlockedLevelIndex, nextUnlockedLevel.Index);
            }

            foreach (KeyValuePair<string, pint> valuePair in UnlockedLevels)
            {
                if (valuePair.Value == 1)
                {
                    LevelConfig levelConfig = campaignConfig.GetLevelByName(valuePair.Key);
                    if (levelConfig != null) maxUnlockedLevelIndex = Mathf.Max(maxUnlockedLevelIndex, levelConfig.Index);
                }
            }
            if (!CompletedEndlessCount.ContainsKey(CurrentCampaign)) CompletedEndlessCount.Add(CurrentCampaign, 0);
            CheckCampaignsForUnlock();
        }
        // Created before CheckSlots and the loops below, which index HeroSkillLevel and
        // EquippedArtifacts by the hero.
        if (!HeroSkillLevel.ContainsKey(HeroMonster))
        {
            HeroSkillLevel.Add(HeroMonster, new Dictionary<SkillKind, pint>());
        }

        CheckSlots();

        if (!SessionProgress[CurrentCampaignGroup].BackpackSize.ContainsKey(HeroMonster))
        {
            SessionProgress[CurrentCampaignGroup].BackpackSize.Add(HeroMonster, DefaultBackpackSize);
        }
        if (BackpackSize < DefaultBackpackSize)
        {
            SetBackpackSize(DefaultBackpackSize);
        }
        HashSet<int> collectedArtifacts = new HashSet<int>();
        // Iterates a copy of the slot dictionary because oversized lists are reassigned in the
        // original below; the lists themselves are shared with the copy.
        foreach (KeyValuePair<ArtifactSlot, List<int>> slots in new Dictionary<ArtifactSlot, List<int>>(EquippedArtifacts[HeroMonster]))
        {
            for (int i = 0; i < slots.Value.Count; i++)
            {
                int artifactSerial = slots.Value[i];
                if (artifactSerial <= 0) continue;
                Artifact artifact;
                if (Artifacts.TryGetValue(artifactSerial, out artifact))
                {
                    collectedArtifacts.Add(artifactSerial);
                    // Restores the position fields, which are not saved, from the list contents.
                    artifact.slot = slots.Key;
                    artifact.positionInSlot = i;
                    // An artifact stored in a slot other than its configured one is moved to the
                    // backpack.
                    if (slots.Key != ArtifactSlot.None && slots.Key != artifact.Config.Slot)
                    {
                        Debug.Log(">>>>>>>>>>>>>> UNEQUIP WRONG SLOT " + artifact);
                        UnequipArtifact(artifact, true);
                    }
                }
                else
                {
                    Debug.LogError("Removing missing artifact " + artifactSerial);
                    // Serials with no owned artifact are cleared to empty.
                    slots.Value[i] = 0;
                }
            }
            // Non-backpack slot lists are fitted to the configured count by padding zeros or
            // dropping trailing entries, after artifacts at the dropped positions are unequipped.
            // Example: a configured count of 2 with a stored list of 3 trims the third entry.
            if (slots.Key != ArtifactSlot.None && slots.Value.Count != ArtifactsSetup.SlotCount[slots.Key])
            {
                for (int i = ArtifactsSetup.SlotCount[slots.Key]; i < slots.Value.Count; i++)
                {
                    int artifactSerial = slots.Value[i];
                    Artifact artifact;
                    if (Artifacts.TryGetValue(artifactSerial, out artifact))
                    {
                        Debug.Log(">>>>>>>>>>>>>> UNEQUIP RESIZE " + artifact);
                        UnequipArtifact(artifact, true);
                    }
                }
                Debug.Log(">>>>>>>>>>>>>> RESIZE " + slots.Key + " from " + slots.Value.Count + " to " + ArtifactsSetup.SlotCount[slots.Key]);
                List<int> adjustedList = slots.Value;
                int newCount = ArtifactsSetup.SlotCount[slots.Key];
                while (adjustedList.Count < newCount)
                {
                    adjustedList.Add(0);
                }
                while (adjustedList.Count > newCount)
                {
                    adjustedList.RemoveAt(adjustedList.Count - 1);
                }
                EquippedArtifacts[HeroMonster][slots.Key] = adjustedList;
            }
        }
        // Owned artifacts that appeared in no slot list and fit the race are forced into the
        // backpack, which grows if needed; the rest stay unplaced.
        foreach (KeyValuePair<int, Artifact> artifact in Artifacts)
        {
            if (collectedArtifacts.Contains(artifact.Key)) continue;
            if (!IsArtifactsFitsRace(artifact.Value)) continue;
            MoveArtifactToBackpack(artifact.Value, true);
        }

        if (!SkillPoints.ContainsKey(HeroMonster)) SkillPoints.Add(HeroMonster, 0);
        if (!Experience.ContainsKey(HeroMonster)) Experience.Add(HeroMonster, 0);

        // Every hero's skill table gets each SkillKind, with missing ones added at 0.
        foreach (SkillKind skillKind in Enum.GetValues(typeof(SkillKind)))
        {
            foreach (KeyValuePair<MonsterKind, Dictionary<SkillKind, pint>> items in HeroSkillLevel)
            {
                if (!items.Value.ContainsKey(skillKind))
                {
                    items.Value.Add(skillKind, 0);
                }
            }
        }
        // Skills are ported before ApplySkills, so the cache reflects the migrated levels; bought
        // stars are then reapplied to completed levels.
        PortSkills();
        ApplySkills();
        AssignBoughtStars();
    }

    /// <summary>
    /// Upper bound that CheckGold uses for a campaign's gold. It adds gold from consumed rubies,
    /// each completed level's one-time Hard reward, and, per recorded win, the every-win reward
    /// plus three times the drop limit; the total is doubled and 90000 is added. Example: 10 rubies
    /// at a ratio of 100 give 1000; one level with a 200 one-time reward, won twice on Normal at 50
    /// per win with a 30 drop limit, adds 200+100+180; 1480*2+90000 = 92960.
    /// </summary>
    public int GetMaxPossibleGold(Campaign campaign)
    {
        int maxPossibleGold = 0;
        maxPossibleGold += ConsumedRubies[campaign] * RubySetup.RubiesToGoldRatio;
        foreach (LevelConfig configLevel in CampaignSetup.Campaigns[campaign].Levels)
        {
            if (IsLevelCompleted(configLevel.Name))
            {
                maxPossibleGold += configLevel.GetWinGoldOnce(DifficultyLevel.Hard);
                // A completed level must also have a per-difficulty entry, or this indexer throws.
                foreach (KeyValuePair<DifficultyLevel, pint> valuePair in CompletedLevelsByDifficulty[configLevel.Name])
                {
                    maxPossibleGold += configLevel.GetWinGoldEveryWin(valuePair.Key) * valuePair.Value;
                    maxPossibleGold += configLevel.GetGoldDropLimit(valuePair.Key) * valuePair.Value*3;
                }
            }
        }
        maxPossibleGold *= 2;

        maxPossibleGold += 90000;
        return maxPossibleGold;
    }

    /// <summary>
    /// Reports gold above the bound through the log and StatisticCollector; the gold itself is left
    /// unchanged.
    /// </summary>
    public void CheckGold()
    {
        int maxPossibleGold = GetMaxPossibleGold(CurrentCampaign);
        int currentGold = Gold[CurrentCampaign];
        if (currentGold > maxPossibleGold)
        {
            Debug.LogError(string.Format("Gold {2} {0}>{1}", currentGold,maxPossibleGold,CurrentCampaign));
            StatisticCollector.HackingAttempt(string.Format("Gold {2} {0}>{1}", currentGold, maxPossibleGold, CurrentCampaign));
        }
    }

    /// <summary>
    /// Adds the hero's slot dictionary if missing, plus any slot from ArtifactsSetup.SlotCount that
    /// is missing, filled with zeros to its configured count. Existing lists are left as they are,
    /// and Validate resizes them.
    /// </summary>
    private void CheckSlots()
    {
        if (!EquippedArtifacts.ContainsKey(HeroMonster))
        {
            EquippedArtifacts.Add(HeroMonster, new Dictionary<ArtifactSlot, List<int>>());
        }
        Dictionary<ArtifactSlot, List<int>> artifactSlots = EquippedArtifacts[HeroMonster];
        foreach (var slotValuePair in ArtifactsSetup.SlotCount)
        {
            if (!artifactSlots.ContainsKey(slotValuePair.Key))
            {
                List<int> items = new List<int>(slotValuePair.Value);
                while (items.Count < slotValuePair.Value)
                {
                    items.Add(0);
                }
                artifactSlots.Add(slotValuePair.Key, items);
            }
        }
    }

    /// <summary>
    /// Returns true only the first time the current campaign is started.
    /// </summary>
    public bool StartCampaign()
    {
        if (!IsCampaignStarted(CurrentCampaign))
        {
            StartedCampaigns[CurrentCampaign] = 1;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Applies stored bought stars to the current campaign's completed levels and stores back only
    /// the part that did not fit.
    /// </summary>
    private void AssignBoughtStars()
    {
        StarsBought[CurrentCampaign] = AssignStars(StarsBought[CurrentCampaign]);
    }

    /// <summary>
    /// Updates both the saved size and the UI slot count.
    /// </summary>
    private void SetBackpackSize(int newSize)
    {
        SessionProgress[CurrentCampaignGroup].BackpackSize[HeroMonster] = newSize;
        ArtifactItemSlots.SetBackpackSize(newSize);
    }

    /// <summary>
    /// Migrates SteamHero skill levels from two older skill kinds to their replacements.
    /// </summary>
    private void PortSkills()
    {
        PortSkill(MonsterKind.SteamHero, SkillKind.EnergyRegenSpeed, SkillKind.ReloadSpeed);
        PortSkill(MonsterKind.SteamHero, SkillKind.MaxEnergy, SkillKind.MaxBullets);
    }

    /// <summary>
    /// Moves the old skill level to the new kind when the new one is missing, or is 0 while the old
    /// one is positive, then sets the old one to 0. Example: old 3 and new 0 become new 3 and old
    /// 0; a new level of 2 is left alone.
    /// </summary>
    private void PortSkill(MonsterKind monsterKind, SkillKind oldSKill, SkillKind newSKill)
    {
        Dictionary<SkillKind, pint> items;
        if (HeroSkillLevel.TryGetValue(monsterKind, out items) && items.ContainsKey(oldSKill))
        {
            if (!items.ContainsKey(newSKill) || (items[newSKill] == 0 && items[oldSKill] > 0))
            {
                Debug.Log("Migrated SkillKind." + oldSKill + " (" + items[oldSKill] + ") to " + newSKill + " for " + monsterKind);
                items[newSKill] = items[oldSKill];
                items[oldSKill] = 0;
            }
        }
    }

    /// <summary>
    /// Writes the save to the chosen destinations, using text and hash from GetSaveTextAndHash and
    /// the packed description. Local storage gets the possibly encrypted text unless only a backup
    /// is wanted. A numbered backup is written when posting to the server or when only a backup is
    /// wanted. The server gets the unencrypted text. Nothing is saved while GameLogic.WasHacked is
    /// set, and any exception is logged and swallowed.
    /// </summary>
    public void SaveProgress(bool postOnServer, bool overwrite = false, bool saveLocal = true, bool saveOnlyBackup = false, bool allowBackups = true)
    {
        if (postOnServer)
        {
            Debug.Log("!!!!!!!!!!!!!!!!!!!!!!!!!!!!!! SaveProgress postOnServer=" + postOnServer + " overwrite=" + overwrite + " " + GetDescription());
        }

        if (GameLogic.WasHacked)
        {
            Debug.LogError("SAVE: Hacking Attempt");
            return;
        }

        try
        {
            string hash;
            string text = GetSaveTextAndHash(out hash);
            string profileDescription = GetPackedNiceDescription();
            string sentText;

            // Encryption applies only to the PlayerPrefs copies; the hash is taken from the plain
            // text.
            if (GlobalSetup.EncryptSave)
            {
                sentText = Encryption.Encrypt(text);
            }
            else
            {
                sentText = text;
            }

            if (saveLocal && !saveOnlyBackup)
            {
                SaveToPrefs(profileDescription, sentText, hash);
                Debug.LogWarning("SAVE: Progress saved");

                if (Session.IntegrationServiceExists())
                {
                    Session.IntegrationService.SaveCurrentState(hash);
                }
                else
                {
                    Debug.LogWarning("SAVE: Integration Service is null");
                }
            }

            if (allowBackups)
            {
                if (postOnServer || saveOnlyBackup)
                {
                    SaveBackupToPrefs(profileDescription, sentText, hash);
                }
            }

            // The overwrite flag and the current format version are sent to the server with the
            // text.
            if (postOnServer && Session.IntegrationServiceExists() && !saveOnlyBackup)
            {
                Session.IntegrationService.SaveProgress(text, profileDescription, hash, overwrite, GlobalSetup.CurrentSaveFormatVersion);
                Session.IntegrationService.EnqueOnlineSave = false;
            }
        }
        catch (Exception e)
        {
            Debug.Log(e.ToString());
        }
        if (postOnServer)
        {
            Debug.Log("............................ Finished SaveProgress postOnServer=" + postOnServer + " overwrite=" + overwrite + " " + GetDescription());
        }
    }

    /// <summary>
    /// Produces the save text in two passes. The first runs with Key and SaveRandom at 0. Its hash
    /// becomes the Key and SaveRandom for the second pass, so the stored Key equals the value that
    /// pint encryption used and a loader can restore it. Both are reset to 0 afterwards and the
    /// live difficulty is restored; the returned hash is of the second text. Name, save time and
    /// device are emptied and stay empty.
    /// </summary>
    public string GetSaveTextAndHash(out string hash)
    {
        var localDifficultyLevel = DifficultyLevel;
        DifficultyLevel = DifficultyLevel.None;

        PrepareForSaving();

        // Random
        Key = PintHelper.SaveRandom = 0;
        string plainTextTemp = Serialize();

        // send with random
        Key = PintHelper.SaveRandom = Encryption.HashInt(plainTextTemp);
        string plainText = Serialize();

        Key = PintHelper.SaveRandom = 0;
        DifficultyLevel = localDifficultyLevel;
        hash = Encryption.HashString(plainText);
        return plainText;
    }

    /// <summary>
    /// Serializes once with pint encryption turned off and Key at 0, giving readable text. The
    /// flags and difficulty are restored afterwards, and no hash is produced.
    /// </summary>
    public string GetPlainSaceText()
    {
        PintHelper.EncryptPint = false;
        var localDifficultyLevel = DifficultyLevel;
        DifficultyLevel = DifficultyLevel.None;

        PrepareForSaving();

        Key = PintHelper.SaveRandom = 0;
        string plainTextTemp = Serialize();

        Key = PintHelper.SaveRandom = 0;
        DifficultyLevel = localDifficultyLevel;
        PintHelper.EncryptPint = true;
        return plainTextTemp;
    }

    private void PrepareForSaving()
    {
        LastSaveTime = string.Empty;
        LastSaveDevice = string.Empty;
        Name = string.Empty;
    }

    /// <summary>
    /// Delete mode makes each key helper also remove a legacy key if one is stored.
    /// </summary>
    private static void DeletePrefsRaw(string suffix)
    {
        PlayerPrefs.DeleteKey(SaveFileHash(suffix, RWMode.Delete));
        PlayerPrefs.DeleteKey(SaveFileData(suffix, RWMode.Delete));
        PlayerPrefs.DeleteKey(SaveFileFormat(suffix, RWMode.Delete));
        PlayerPrefs.DeleteKey(SaveFileName(suffix, RWMode.Delete));
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Write mode retires legacy keys before the uid-scoped ones are set. A PlayerPrefsException
    /// from these calls is handled by the retry loops in SaveToPrefs and SaveBackupToPrefs.
    /// </summary>
    private static void SaveToPrefsRaw(string profileDescription, string saveText, string hash, string suffix)
    {
        PlayerPrefs.SetString(SaveFileHash(suffix, RWMode.Write), hash);
        PlayerPrefs.SetString(SaveFileData(suffix, RWMode.Write), saveText);
        PlayerPrefs.SetInt(SaveFileFormat(suffix, RWMode.Write), GlobalSetup.CurrentSaveFormatVersion);
        PlayerPrefs.SetString(SaveFileName(suffix, RWMode.Write), profileDescription);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Writes the main save under the empty suffix. On PlayerPrefsException the oldest backup is
    /// deleted and the write is retried; once no backup is left to delete, the loop ends without
    /// writing the save.
    /// </summary>
    private static void SaveToPrefs(string profileName, string saveText, string hash)
    {
        bool deleted = false;
        do
        {
            try
            {
                SaveToPrefsRaw(profileName, saveText, hash, "");
                break;
            }
            catch (PlayerPrefsException e)
            {
                Session.LogError(e.ToString());
                deleted = PurgeOneBackup();
            }
        } while (deleted);
    }

    /// <summary>
    /// Writes a new backup at the index after the newest one. Old backups are trimmed first. On
    /// PlayerPrefsException the oldest backup is deleted and the write is retried at the same
    /// index. The newest index is stored only after a write succeeds.
    /// </summary>
    private static void SaveBackupToPrefs(string profileName, string saveText, string hash)
    {
        // With no stored index, the default of -1 makes the first backup index 0.
        int lastIndex = PlayerPrefs.GetInt(BackupLastIndex(RWMode.Read), -1) + 1;

        bool deleted = false;

        PurgeBackups();

        do
        {
            try
            {
                SaveToPrefsRaw(profileName, saveText, hash, GetSaveSuffix(lastIndex));
                PlayerPrefs.SetInt(BackupLastIndex(RWMode.Write), lastIndex);
                PlayerPrefs.Save();
                break;
            }
            catch (PlayerPrefsException e)
            {
                Session.LogWarning(e.ToString());
                deleted = PurgeOneBackup();
            }
        } while (deleted);
    }

    /// <summary>
    /// Deletes the oldest backup and advances the first index. It returns false when none remain,
    /// which ends the retry loops.
    /// </summary>
    private static bool PurgeOneBackup()
    {
        int firstIndex = PlayerPrefs.GetInt(BackupFirstIndex(RWMode.Read), 0);
        int lastIndex = PlayerPrefs.GetInt(BackupLastIndex(RWMode.Read), -1);

        if (firstIndex <= lastIndex)
        {
            DeletePrefsRaw(GetSaveSuffix(firstIndex));

            PlayerPrefs.SetInt(BackupFirstIndex(RWMode.Write), firstIndex + 1);
            PlayerPrefs.Save();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Deletes from the oldest until lastIndex - firstIndex is at most BackupCountLimit. Example:
    /// first 0 and last 12 delete 0 and 1, leaving 2 to 12 before the next backup is added.
    /// </summary>
    private static void PurgeBackups()
    {
        int firstIndex = PlayerPrefs.GetInt(BackupFirstIndex(RWMode.Read), 0);
        int lastIndex = PlayerPrefs.GetInt(BackupLastIndex(RWMode.Read), -1);
        while (lastIndex - firstIndex > BackupCountLimit)
        {
            DeletePrefsRaw(GetSaveSuffix(firstIndex));
            firstIndex++;
        }
        PlayerPrefs.SetInt(BackupFirstIndex(RWMode.Write), firstIndex);
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Returns suffixes from oldest to newest, or an empty list when lastIndex is below firstIndex.
    /// </summary>
    public static List<string> GetSaveBackups()
    {
        var result = new List<string>();
        int firstIndex = PlayerPrefs.GetInt(BackupFirstIndex(RWMode.Read), 0);
        int lastIndex = PlayerPrefs.GetInt(BackupLastIndex(RWMode.Read), -1);
        for (int i = firstIndex; i <= lastIndex; i++)
        {
            result.Add(GetSaveSuffix(i));
        }
        return result;
    }

    /// <summary>
    /// If Session.LoadSave returns a save, it is first written as a backup only, so the current
    /// state stays among the backups. The chosen backup then becomes the session save and is pushed
    /// to the server with overwrite. A backup that fails to load shows a message and changes
    /// nothing.
    /// </summary>
    public static void RestoreBackup(string saveSuffix)
    {
        SessionPlayer prevSave = Session.LoadSave();
        if (prevSave != null)
        {
            prevSave.SaveProgress(false, true, true, true);
        }

        SessionPlayer backup = LoadProgressRaw(saveSuffix);

        if (backup != null)
        {
            Session.Save = backup;
            Session.SaveToServer(true, true);

            string backupDesc = LoadDescription(saveSuffix);
            string message = "RestoreBackup " + saveSuffix + " " + backup.GetNiceDescription(GetDescriptionFromText(backupDesc));
            StatisticCollector.GenericEvent(message, true);
            Debug.Log(message);
        }
        else
        {
            Session.ShowMessageBox("Cann't load backup " + saveSuffix);
        }
    }

    public static bool HasSave()
    {
        return HasSaveRaw(string.Empty);
    }

    /// <summary>
    /// A save exists when its data key holds non-empty text.
    /// </summary>
    public static bool HasSaveRaw(string prefix)
    {
        return !string.IsNullOrEmpty(PlayerPrefs.GetString(SaveFileData(prefix, RWMode.Read)));
    }

    public static SessionPlayer LoadProgress()
    {
        return LoadProgressRaw(string.Empty);
    }

    public static string LoadDescription(string prefix)
    {
        return PlayerPrefs.GetString(SaveFileName(prefix, RWMode.Read));
    }

    /// <summary>
    /// Loads a stored save by suffix. A missing or unsupported format version returns null.
    /// InvalidSaveException passes through unchanged, and any other exception is wrapped in one, so
    /// failures after the version check reach callers as null or InvalidSaveException.
    /// </summary>
    public static SessionPlayer LoadProgressRaw(string prefix)
    {
        try
        {
            int saveVersion = PlayerPrefs.GetInt(SaveFileFormat(prefix, RWMode.Read), 0);
            string errorDescription;
            if (!IsValidSaveVersion(saveVersion, out errorDescription))
            {
                Debug.LogError("CorruptedSaveFile " + errorDescription);
                return null;
            }

            Debug.Log("Prefix = " + SaveFileData(prefix, RWMode.Read));
            string saveData = PlayerPrefs.GetString(SaveFileData(prefix, RWMode.Read));
            string saveHash = PlayerPrefs.GetString(SaveFileHash(prefix, RWMode.Read));

            return LoadProgressFromData(saveHash, saveData);
        }
        catch (InvalidSaveException)
        {
            throw;
        }
        catch (Exception e)
        {
            Session.LogError(e.ToString());
            throw new InvalidSaveException("CorruptedSaveFile", "Inner exception: " + e);
        }
    }

    /// <summary>
    /// Accepts the current version and older versions from 6 up. Version 0, which is what a missing
    /// format key reads as, fails without a message. Newer versions, and versions below 6, fail
    /// with a localized message. Example with a current version of 9: 7 passes, while 10 and 4
    /// fail.
    /// </summary>
    public static bool IsValidSaveVersion(int version, out string errorDescription)
    {
        if (version != GlobalSetup.CurrentSaveFormatVersion)
        {
            if (version == 0)
            {
                errorDescription = "version == 0";
                return false;
            }
            else if (version > GlobalSetup.CurrentSaveFormatVersion)
            {
                Session.ShowMessageBox(string.Format(Localization.Get("SaveFormatTooNew"), version, GlobalSetup.CurrentSaveFormatVersion));
                errorDescription = "version > GlobalSetup.CurrentSaveFormatVersion";
                return false;
            }
            else if (version >= 6)
            {
                errorDescription = "version >= 6";
                return true;
            }
            else
            {
                errorDescription = "NotSupportedSaveFormat";
                Session.ShowMessageBox(string.Format(Localization.Get("NotSupportedSaveFormat"), version));
                return false;
            }
        }

        errorDescription = "ok";
        return true;
    }

    /// <summary>
    /// Same as LoadProgressFromData but for raw bytes; returns null when AutoDecryptJson gives
    /// null.
    /// </summary>
    public static SessionPlayer LoadProgressFromBytes(string needHash, byte[] data)
    {
        string decryptedSaveData = Encryption.AutoDecryptJson(data);
        if (decryptedSaveData == null) { return null; }
        return LoadDecryptedProgressData(needHash, decryptedSaveData);
    }

    public static SessionPlayer LoadProgressFromData(string needHash, string data)
    {
        string decryptedSaveData = Encryption.AutoDecryptJson(data);
        if (decryptedSaveData == null) { return null; }
        return LoadDecryptedProgressData(needHash, decryptedSaveData);
    }

    /// <summary>
    /// Checks decrypted text and builds a player from it. Empty text returns null. Text that fails
    /// Encryption.IsDecrypted throws, and so does a hash mismatch when hash checking is on. The
    /// text is deserialized twice: the first pass, with pint checks off, only supplies Key, which
    /// becomes PintHelper.SaveRandom for the second, checked pass that produces the returned
    /// player.
    /// </summary>
    public static SessionPlayer LoadDecryptedProgressData(string needHash, string decryptedSaveData)
    {
        string realHash = Encryption.HashString(decryptedSaveData);
        if (string.IsNullOrEmpty(decryptedSaveData))
        {
            Session.LogError("No save file");
            Debug.Log("No save file");
            return null;
        }
        if (!Encryption.IsDecrypted(decryptedSaveData))
        {
            Debug.LogError("Wrong encoding");
            throw new InvalidSaveException("WrongSaveEncoding", "!Encryption.IsDecrypted(decryptedSaveData)");
        }

        if (GlobalSetup.CheckHash && needHash != realHash)
        {
            Debug.LogError("Corrupt data");
            throw new InvalidSaveException("CorruptedSaveFile", "GlobalSetup.CheckHash && needHash != realHash");
        }
        PintHelper.CheckSave = false;
        PintHelper.ClearPath();
        SessionPlayer playerTemp = Deserialize(decryptedSaveData);
        PintHelper.SaveRandom = playerTemp.Key;

        PintHelper.CheckSave = true;   // Any manual save setup is invalid
        PintHelper.ClearPath();
        SessionPlayer player = Deserialize(decryptedSaveData); //need to deserialize again for initial yield data to be computed (do not restore it form save)

        // Tested after both passes; if the flag is set at this point, the load throws instead of
        // returning a player.
        if (GameLogic.WasHacked)
        {
            Debug.LogError("Hacking attempt");
            throw new InvalidSaveException("CorruptedSaveFile", "GameLogic.WasHacked");
        }
        // Validate runs before CheckHero, so skills missing from the file are filled with 0 by
        // Validate. CheckHero's InitialSkillLevel only reaches heroes that are still absent after
        // that. Both read the progress of the campaign's group, which the file doesn't name.
        player.CheckCampaign(player.CurrentCampaign);
        player.Validate();
        player.CheckHero();
        return player;
    }

    /// <summary>
    /// Removes only the main save; numbered backups remain.
    /// </summary>
    public static void DeleteLocalProgress()
    {
        PlayerPrefs.DeleteKey(SaveFileData(string.Empty, RWMode.Delete));
        PlayerPrefs.DeleteKey(SaveFileName(string.Empty, RWMode.Delete));
        PlayerPrefs.DeleteKey(SaveFileFormat(string.Empty, RWMode.Delete));
        PlayerPrefs.DeleteKey(SaveFileHash(string.Empty, RWMode.Delete));

        PlayerPrefs.Save();
    }

    /// <summary>
    /// Completed means an entry with a difficulty other than None.
    /// </summary>
    public bool IsLevelCompleted(string name)
    {
        return CompletedLevels.ContainsKey(name) && CompletedLevels[name] != DifficultyLevel.None;
    }

    public bool IsLevelUnlocked(string name)
    {
        bool res = UnlockedLevels.ContainsKey(name) && UnlockedLevels[name] == 1;
        return res;
    }

    /// <summary>
    /// For campaign levels, records the win at the current difficulty, reports the level index, and
    /// completes the campaign once every level is done. For endless levels, raises the campaign's
    /// endless record without ever lowering it. Bought stars are reapplied in both cases.
    /// </summary>
    public void CompleteLevel(LevelConfig level)
    {
        Debug.Log("Complete level " + level.GetLevelName());
        switch (level.LevelKind)
        {
            case LevelKind.Campaign:
                UpdateLevelStars(level.GetLevelName(), DifficultyLevel);
                if (Session.IntegrationServiceExists())
                {
                    Session.IntegrationService.UpdateLastLevel(level.Index, CurrentCampaign, true);
                }
                if (AllLevelsCompleted())
                {
                    CompleteCurrentCampaign();
                }
                break;
            case LevelKind.Endless:
                CompletedEndlessCount[CurrentCampaign] = Mathf.Max((int)CompletedEndlessCount[CurrentCampaign], level.EndlessIndex);
                break;
        }
        AssignBoughtStars();
    }

    /// <summary>
    /// Keeps the best difficulty and counts the win under the given difficulty. Example: a first
    /// Normal win stores Normal and {Normal: 1}; a later Easy win keeps Normal and adds {Easy: 1}.
    /// </summary>
    private void UpdateLevelStars(string levelName, DifficultyLevel newDifficultyLevel)
    {
        DifficultyLevel lastDifficulty = DifficultyLevel.None;
        if (CompletedLevels.ContainsKey(levelName))
        {
            lastDifficulty = CompletedLevels[levelName];
        }
        // Compares enum values, so the difficulty with the higher underlying value counts as the
        // better result.
        if (lastDifficulty < newDifficultyLevel)
        {
            CompletedLevels[levelName] = newDifficultyLevel;
        }
        if (!CompletedLevelsByDifficulty.ContainsKey(levelName))
        {
            CompletedLevelsByDifficulty.Add(levelName, new Dictionary<DifficultyLevel, pint> { { newDifficultyLevel, 0 } });
        }
        if (!CompletedLevelsByDifficulty[levelName].ContainsKey(newDifficultyLevel))
        {
            CompletedLevelsByDifficulty[levelName][newDifficultyLevel] = 0;
        }
        CompletedLevelsByDifficulty[levelName][newDifficultyLevel]++;
    }

    /// <summary>
    /// Raises each kind of the player's race whose requirements fit to the minimum level the
    /// campaign table gives for this level index, never lowering. When info is given, it is cleared
    /// and then receives each raised kind with its new level. T must be BuildingKind, MonsterKind
    /// or SpellKind, or the helpers throw NotSupportedException.
    /// </summary>
    private void AutoUpgrade<T>(LevelConfig unlockedLevel, Dictionary<T, lfloat> minLevel, Dictionary<T, int> info)
    {
        if(info!=null)info.Clear();
        foreach (KeyValuePair<T, lfloat> keyValuePair in minLevel)
        {
            T kind = keyValuePair.Key;
            if (!FitsRace(kind, Race) || !FitsReq(kind)) continue;

            int currentLevel = GetUnlockedLevel(kind);
            int targetLevel = keyValuePair.Value.GetIntValue(unlockedLevel.Index);
            if (currentLevel < targetLevel)
            {
                UpgradeRaw(kind, targetLevel);
                Debug.Log("Auto upgrading:" + kind + " " + targetLevel);
                if(info!=null)info.Add(kind, targetLevel);
            }
        }
    }

    /// <summary>
    /// The (T)(object) casts box the generic value so it can be unboxed to the concrete enum once
    /// typeof(T) has been matched.
    /// </summary>
    private bool FitsReq<T>(T kind)
    {
        if (typeof(T) == typeof(BuildingKind))
        {
            return BuildingsSetup.GetBuildingConfig((BuildingKind)(object)kind).Reqs.Fits(this);
        }
        else if (typeof(T) == typeof(MonsterKind))
        {
            return MonstersSetup.GetMonsterConfig((MonsterKind)(object)kind, true).Reqs.Fits(this);
        }
        else if (typeof(T) == typeof(SpellKind))
        {
            return SpellsSetup.GetSpellConfig((SpellKind)(object)kind).Reqs.Fits(this);
        }
        else
        {
            throw new NotSupportedException();
        }
    }

    private bool FitsRace<T>(T kind, Race race)
    {
        return GetRace(kind) == race;
    }

    private Race GetRace<T>(T kind)
    {
        if (typeof(T) == typeof(BuildingKind))
        {
            return BuildingsSetup.GetBuildingConfig((BuildingKind)(object)kind).UnitConfig.Race;
        }
        else if (typeof(T) == typeof(MonsterKind))
        {
            return MonstersSetup.GetMonsterConfig((MonsterKind)(object)kind, true).UnitConfig.Race;
        }
        else if (typeof(T) == typeof(SpellKind))
        {
            return SpellsSetup.GetSpellConfig((SpellKind)(object)kind).Race;
        }
        else
        {
            throw new NotSupportedException();
        }
    }

    private int GetUnlockedLevel<T>(T kind)
    {
        if (typeof(T) == typeof(BuildingKind))
        {
            return GetBuildingUnlockedLevel((BuildingKind)(object)kind);
        }
        else if (typeof(T) == typeof(MonsterKind))
        {
            return GetMonsterLevel((MonsterKind)(object)kind);
        }
        else if (typeof(T) == typeof(SpellKind))
        {
            return GetSpellLevel((SpellKind)(object)kind);
        }
        else
        {
            throw new NotSupportedException();
        }
    }

    private void UpgradeRaw<T>(T kind, int level)
    {
        if (typeof(T) == typeof(BuildingKind))
        {
            UpgradeBuildingRaw((BuildingKind)(object)kind, level);
        }
        else if (typeof(T) == typeof(MonsterKind))
        {
            UpgradeMonsterRaw((MonsterKind)(object)kind, level);
        }
        else if (typeof(T) == typeof(SpellKind))
        {
            UpgradeSpellRaw((SpellKind)(object)kind, level);
        }
        else
        {
            throw new NotSupportedException();
        }
    }

    /// <summary>
    /// Runs the building, unit and spell tables in that order. Each fills its own gameInfo list
    /// when a runtime player with game info exists; without a campaign config nothing changes.
    /// </summary>
    public void AutoUpgradeBuildings(LevelConfig unlockedLevel)
    {
        if (Session.CurrentCampaignConfig != null)
        {
            AutoUpgrade(unlockedLevel, Session.CurrentCampaignConfig.BuildingsMinLevel,player!=null && player.gameInfo!=null ? player.gameInfo.NewBuildings: null);
            AutoUpgrade(unlockedLevel, Session.CurrentCampaignConfig.MonsterMinLevel, player != null && player.gameInfo != null ? player.gameInfo.NewMonsters : null);
            AutoUpgrade(unlockedLevel, Session.CurrentCampaignConfig.SpellMinLevel, player != null && player.gameInfo != null ? player.gameInfo.NewSpells : null);
        }
    }

    /// <summary>
    /// The flag and index are set only on the first unlock, but the auto-upgrades run on every
    /// call.
    /// </summary>
    public void UnlockLevel(LevelConfig level)
    {
        if (!IsLevelUnlocked(level.GetLevelName()))
        {
            UnlockedLevels[level.GetLevelName()] = 1;
            maxUnlockedLevelIndex = Mathf.Max(maxUnlockedLevelIndex, level.Index);
        }
        AutoUpgradeBuildings(level);
    }

    /// <summary>
    /// Requires an entry for the current campaign; the change is broadcast to resource listeners
    /// and the upgrade screen.
    /// </summary>
    public void AddGold(int amount)
    {
        Gold[CurrentCampaign] += amount;
        NotifyGoldAndRubies();
    }

    public void NotifyGoldAndRubies()
    {
        GuiBase.UpdateResourceListeners();
        if (UpgradeScreen.GetInstance() != null)
        {
            UpgradeScreen.GetInstance().UnlockScreenNotifyGoldChange();
        }
    }

    /// <summary>
    /// No balance check is made here; ConsumeGold is the checked path.
    /// </summary>
    public void WithdrawGold(int amount)
    {
        Gold[CurrentCampaign] -= amount;
        NotifyGoldAndRubies();
    }

    /// <summary>
    /// Applies a won level once per game, guarded by WinLevelCalled. One-time gold and experience
    /// are taken before CompleteLevel, because both drop to 0 once the level counts as completed,
    /// and the old star count is read at the same point. Levels are then unlocked in list order
    /// while the previous one is completed, so the first level and the one after each completed run
    /// get unlocked. Example: with A and B completed and C not, A, B and C are unlocked and D is
    /// not.
    /// </summary>
    public void WinLevel()
    {
        if (The.gameLogic.WinLevelCalled) return;
        The.gameLogic.WinLevelCalled = true;

        gameInfo.lastWinGoldOnce = AddWinGoldOnce();
        gameInfo.lastWinGoldEveryWin = AddWinGoldEveryWin();
        gameInfo.lastWinExpOnce = AddWinExpOnce();
        gameInfo.RewardStarsOld = GetEarnedStarsForLevel(Session.CurrentLevel);
        CompleteLevel(Session.CurrentLevel);
        bool previousLevelCompleted = true;
        foreach (var item in Session.CurrentCampaignConfig.Levels)
        {
            if (previousLevelCompleted)
            {
                UnlockLevel(item);
            }
            previousLevelCompleted = IsLevelCompleted(item.GetLevelName());
        }
        // Difference between the stars after the win and the stars read before it.
        gameInfo.RewardStars = GetEarnedStarsForLevel(Session.CurrentLevel) - The.Players.Local.gameInfo.RewardStarsOld;
    }

    /// <summary>
    /// An endless level gives 4 stars once the campaign's endless record reaches its index; a
    /// campaign level gives the stars for its best difficulty through Session.ToStars.
    /// </summary>
    private int GetEarnedStarsForLevel(LevelConfig level)
    {
        if (level.IsEndless())
        {
            return (int)CompletedEndlessCount[level.Campaign] >= level.EndlessIndex ? 4 : 0;
        }
        else
        {
            DifficultyLevel dif;
            if (CompletedLevels.TryGetValue(level.GetLevelName(), out dif))
            {
                return Session.ToStars(dif);
            }
            return 0;
        }
    }

    private int AddWinGoldEveryWin()
    {
        int amount = GetWinGoldEveryWin(DifficultyLevel, Session.CurrentLevel);
        AddGold(amount);
        return amount;
    }

    public int GetWinGoldEveryWin(DifficultyLevel dl, LevelConfig level)
    {
        return level.GetWinGoldEveryWin(dl);
    }

    /// <summary>
    /// Paid only while the level is not yet completed; the running total per level is kept in
    /// WinGoldByLevel.
    /// </summary>
    private int AddWinGoldOnce()
    {
        int amount = GetLeftWinGoldOnce(DifficultyLevel, Session.CurrentLevel);
        if (amount > 0)
        {
            AddGold(amount);
            if (!WinGoldByLevel.ContainsKey(Session.GetCurrentLevelName())) WinGoldByLevel.Add(Session.GetCurrentLevelName(), 0);
            WinGoldByLevel[Session.GetCurrentLevelName()] += amount;
        }
        return amount;
    }
    /// <summary>
    /// Experience passes through Wisdom, so more than the base amount may be added, while the
    /// per-level total records only the base amount.
    /// </summary>
    private int AddWinExpOnce()
    {
        int amount = GetLeftWinExpOnce(DifficultyLevel, Session.CurrentLevel);
        if (amount > 0)
        {
            AddExpUsingWisdom(amount, false);
            if (!WinExpByLevel.ContainsKey(Session.GetCurrentLevelName())) WinExpByLevel.Add(Session.GetCurrentLevelName(), 0);
            WinExpByLevel[Session.GetCurrentLevelName()] += amount;
        }
        return amount;
    }

    public int GetLeftWinGoldOnce(DifficultyLevel dl, LevelConfig level)
    {
        if (IsLevelCompleted(level.GetLevelName()))
        {
            return 0;
        }
        return level.GetWinGoldOnce(dl);
    }

    public int GetLeftWinExpOnce(DifficultyLevel dl, LevelConfig level)
    {
        if (IsLevelCompleted(level.GetLevelName()))
        {
            return 0;
        }
        return level.GetWinExpOnce(dl);
    }

    public int GetCompletedLevelsCount(Campaign campaign)
    {
        int result = 0;
        foreach (var item in CampaignSetup.Campaigns[CurrentCampaign].Levels)
        {
            if (IsLevelCompleted(item.GetLevelName()))
            {
                result++;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns false without a current config; a campaign with no levels counts as all completed.
    /// </summary>
    public bool AllLevelsCompleted()
    {
        if (Session.CurrentCampaignConfig == null)
        {
            return false;
        }
        foreach (var item in Session.CurrentCampaignConfig.Levels)
        {
            if (!IsLevelCompleted(item.GetLevelName()))
            {
                return false;
            }
        }
        return true;
    }

    public int GetMaxUnlockedLevel()
    {
        return maxUnlockedLevelIndex;
    }

    /// <summary>
    /// The campaign is set first because the properties Merge uses, and the hero entries its CheckHero
    /// fills, need the campaign group's SessionProgress. Difficulty is set to Insane only after Validate.
    /// </summary>
    public static SessionPlayer CreateDefaultSave(Campaign campaign)
    {
        CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
        SessionPlayer session = new SessionPlayer();
        session.CurrentCampaign = campaign;
        session.CheckCampaign(campaign);
        session.Merge(campaignConfig.InitialHumanPlayer);
        session.SetupForCampaign(campaign);
        session.CheckCampaignsForUnlock();
        session.Validate();
        session.DifficultyLevel = global::DifficultyLevel.Insane;
        return session;
    }

    /// <summary>
    /// Selects the campaign group and creates the group progress, StarsBought and ConsumedRubies
    /// entries if they are missing; most accessors depend on this having run for the current
    /// campaign.
    /// </summary>
    private void CheckCampaign(Campaign campaign)
    {
        CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
        CurrentCampaignGroup = campaignConfig.CampaignGroup;
        if (!SessionProgress.ContainsKey(CurrentCampaignGroup)) SessionProgress.Add(CurrentCampaignGroup, new SessionProgress());
        if (!StarsBought.ContainsKey(campaign)) StarsBought.Add(campaign, 0);
        if (!ConsumedRubies.ContainsKey(campaign)) ConsumedRubies.Add(campaign, 0);
    }

    /// <summary>
    /// Recreates missing dictionaries first, then checks every configured campaign; this path only
    /// adds unlocks.
    /// </summary>
    private void CheckCampaignsForUnlock()
    {
        if (UnlockedCampaigns == null) UnlockedCampaigns = new Dictionary<Campaign, pint>();
        if (CompletedCampaigns == null) CompletedCampaigns = new Dictionary<Campaign, pint>();
        if (StartedCampaigns == null) StartedCampaigns = new Dictionary<Campaign, pint>();
        foreach (var val in CampaignSetup.Campaigns)
        {
            CheckUnlockRaw(val.Key);
        }
    }

    /// <summary>
    /// A campaign unlocks when every required campaign is completed, and one with no requirements
    /// unlocks at once. Nothing here relocks a campaign.
    /// </summary>
    private void CheckUnlockRaw(Campaign campaign)
    {
        CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
        bool unlock = true;
        foreach (var req in campaignConfig.Requirements)
        {
            unlock = unlock && IsCampaignCompleted(req);
        }
        if (unlock)
        {
            UnlockedCampaigns[campaign] = 1;
        }
    }

    /// <summary>
    /// None values in the config leave the current hero and race unchanged.
    /// </summary>
    public void Merge(InitialProgress config)
    {
        if (config.HeroMonster != MonsterKind.None)
        {
            HeroMonster = config.HeroMonster;
        }
        if (config.Race != Race.None)
        {
            Race = config.Race;
        }
        Merge(config.SessionProgress);
    }

    /// <summary>
    /// Levels are only raised, never lowered, and the hero entries are checked afterwards.
    /// </summary>
    public void Merge(SessionProgress config)
    {
        foreach (var level in config.HeroSpellLevel)
        {
            UnlockSpellRaw(level.Key, level.Value);
        }
        foreach (var level in config.MonsterLevel)
        {
            UnlockMonsterRaw(level.Key, level.Value);
        }
        foreach (var level in config.BuildingLevel)
        {
            UpgradeBuildingRaw(level.Key, level.Value);
        }
        CheckHero();
    }

    /// <summary>
    /// Switches the current campaign and ensures its group entries. It then unlocks the levels
    /// marked unlocked by default, which also runs their auto-upgrades, and creates the campaign's
    /// gold entry.
    /// </summary>
    public void SetupForCampaign(Campaign campaign)
    {
        CurrentCampaign = campaign;
        CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
        CheckCampaign(campaign);
        if (!SessionProgress.ContainsKey(CurrentCampaignGroup)) SessionProgress.Add(CurrentCampaignGroup, new SessionProgress());
        foreach (var level in campaignConfig.Levels)
        {
            if (level.UnlockedByDefault)
            {
                UnlockLevel(level);
            }
        }
        if (!Gold.ContainsKey(campaign)) Gold.Add(campaign, 0);
    }

    /// <summary>
    /// Ensures the current hero has a level (starting at 1), slot lists and a full skill table. A
    /// new hero gets every skill at ExpSetup.InitialSkillLevel, with 0 experience and 0 skill
    /// points. An existing hero has old skills ported and any missing skills added at the initial
    /// level.
    /// </summary>
    public void CheckHero()
    {
        CheckCampaign(CurrentCampaign);
        if (!HeroLevel.ContainsKey(HeroMonster)) HeroLevel[HeroMonster] = 1;
        CheckSlots();
        if (!HeroSkillLevel.ContainsKey(HeroMonster))
        {
            HeroSkillLevel.Add(HeroMonster, new Dictionary<SkillKind, pint>());
            Experience[HeroMonster] = 0;
            SkillPoints[HeroMonster] = 0;
            foreach (SkillKind skillKind in Enum.GetValues(typeof(SkillKind)))
            {
                HeroSkillLevel[HeroMonster].Add(skillKind, ExpSetup.InitialSkillLevel);
            }
        }
        else
        {
            PortSkills();
            Dictionary<SkillKind, pint> skills = HeroSkillLevel[HeroMonster];
            foreach (SkillKind skillKind in Enum.GetValues(typeof(SkillKind)))
            {
                if (!skills.ContainsKey(skillKind))
                {
                    Debug.Log("Add skill " + skillKind + " to " + HeroMonster);
                    skills.Add(skillKind, ExpSetup.InitialSkillLevel);
                }
            }
        }
    }

    /// <summary>
    /// Adds experience scaled by the combined Wisdom value and splits the bonus for statistics.
    /// Example: exp 100, hero Wisdom 1.2, artifact Wisdom 0.1 and a combined 1.3 give 130 added,
    /// with 20 credited to the hero skill and 10 to artifacts. Unless the hero is at max level, one
    /// level is gained per loop pass while cumulative experience reaches the next threshold, with a
    /// soft save each time this is the session save; the UI is updated when the loop ends.
    /// </summary>
    public void AddExpUsingWisdom(int exp, bool forKill)
    {
        float wisdomFromHero = GetSkillValueFromHero(SkillKind.Wisdom, 0);
        float wisdomFromArtifacts = GetSkillModifierFromArtifacts(SkillKind.Wisdom);
        float wisdomSummary = GetSkillValue(SkillKind.Wisdom);

        int upgradedExpStatistics = Mathf.RoundToInt(exp * wisdomSummary);
        // Hero Wisdom below 1.0001 counts as no bonus, and artifact Wisdom below 0.0001 does the
        // same.
        int expByHeroSkill = wisdomFromHero < 1.0001f ? 0 : Mathf.RoundToInt((wisdomFromHero - 1) * exp);
        int expByArtifacts = wisdomFromArtifacts < 0.0001f ? 0 : (upgradedExpStatistics - expByHeroSkill - exp);

        gameInfo.AddExpByArtifact += expByArtifacts;
        gameInfo.AddExpByHeroSkill += expByHeroSkill;
        gameInfo.TotalAddedExp += upgradedExpStatistics;
        if (forKill)
        {
            gameInfo.ExpForKillsWithoutBonusses += exp;
        }

        Experience[HeroMonster] += upgradedExpStatistics;
        if (!IsHeroAtMaxLevel())
        {
            if (The.Players.Local.Hero != null) The.ui.AccumulateExperienceText(exp);
            while (true)
            {
                float expForNextLevel = GetExpForNextLevel();
                if (Experience[HeroMonster] >= expForNextLevel)
                {
                    if (Experience[HeroMonster] >= expForNextLevel)
                    {
                        Music.Play(MusicTrackKind.LevelUp);
                        The.Players.Local.OnHeroLevelUp();
                        OnHeroLevelUp();
                        if (this == Session.Save)
                        {
                            Session.SoftSave();
                        }
                    }
                }
                else
                {
                    UpdateExpirience();
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Threshold for the next level minus the cumulative experience.
    /// </summary>
    public int GetLeftExpTillLevelup()
    {
        return GetExpForNextLevel() - CurrentExperience;
    }

    internal void UpdateExpirience()
    {
        if (expListener != null)
        {
            float expForNextLevel = GetExpForNextLevel();
            float expForPrevLevel = GetExpForPrevLevel();
            expListener.UpdateData(CurrentExperience, expForPrevLevel, expForNextLevel,
                CurrentHeroLevel, CurrentSkillPoints);
        }
    }

    /// <summary>
    /// Each level gives one skill point and a new skill offer; the skill pick popup opens only
    /// while the game has not ended.
    /// </summary>
    private void OnHeroLevelUp()
    {
        HeroLevel[HeroMonster]++;
        SkillPoints[HeroMonster]++;
        RollSkillsForUpgrade();
        StatisticCollector.HeroLevelReceived(HeroLevel[HeroMonster]);
        if (Session.IntegrationServiceExists()) Session.IntegrationService.OnLevelUp(HeroMonster, HeroLevel[HeroMonster]);
        if (!The.gameLogic.GameEnded) GuiBase.OpenSkillPickPopup(true);
        if (player != null) player.ApplySpellConfigs();
    }

    /// <summary>
    /// Spends a point, reapplies skills and rolls a new offer; the experience display is refreshed
    /// even when the upgrade is refused.
    /// </summary>
    internal void UpgradeSkill(SkillKind skill)
    {
        if (CanUpgradeSkill(skill))
        {
            CurrentHeroSkillLevel[skill]++;
            SkillPoints[HeroMonster]--;
            ApplySkills();
            StatisticCollector.HeroSkillUpgraded(skill, CurrentHeroSkillLevel[skill], CurrentHeroLevel);
            RollSkillsForUpgrade();
        }
        else
        {
            Debug.Log("Cannot upgrade " + skill);
        }
        UpdateExpirience();
    }

    /// <summary>
    /// Needs a skill config for the campaign, a free skill point, and a current level below the
    /// config maximum.
    /// </summary>
    private bool CanUpgradeSkill(SkillKind skill)
    {
        SkillConfig skillConfig = SkillsSetup.GetSkillConfig(CurrentCampaign, skill);
        if (skillConfig == null) return false;
        return CurrentSkillPoints > 0 && CurrentHeroSkillLevel[skill] < skillConfig.MaxLevel;
    }

    private bool IsHeroAtMaxLevel()
    {
        return CurrentHeroLevel >= ExpSetup.MaxHeroLevel;
    }

    /// <summary>
    /// Thresholds are cumulative and indexed by the level being reached.
    /// </summary>
    internal int GetExpForNextLevel()
    {
        return ExpSetup.ExpForLevel.GetIntValue(CurrentHeroLevel + 1);
    }

    /// <summary>
    /// Returns the current level's threshold, used as the lower end of the experience bar. If that
    /// threshold is above the current experience, it steps down one level at a time, at most
    /// BackupCountLimit times, until the threshold is not above the experience or reaches 0. Level
    /// 1 and below give 0.
    /// </summary>
    internal float GetExpForPrevLevel()
    {
        if (CurrentHeroLevel <= 1)
        {
            return 0;
        }
        float result = ExpSetup.ExpForLevel.GetValue(CurrentHeroLevel);
        int expForNextLevel = 0;
        while (result > CurrentExperience && result > 0 && expForNextLevel < BackupCountLimit)
        {
            expForNextLevel++;
            result = ExpSetup.ExpForLevel.GetValue(CurrentHeroLevel - expForNextLevel);
        }
        return result;
    }

    /// <summary>
    /// The hero comes from MultiplayerSetup for the race.
    /// </summary>
    public void SetRace(Race race)
    {
        Race = race;
        HeroMonster = MultiplayerSetup.HeroMonster[Race];
    }

    /// <summary>
    /// Sets up a race for skirmish or multiplayer, and None picks a random race. The friendly side
    /// uses the normal hero table and the enemy side a separate one. Spells and units are replaced
    /// by the race's allowed sets, while buildings are only raised. The hero ends at level 1,
    /// because UnlockMonsterRaw(HeroMonster) stores 1 and that value is copied to HeroLevel.
    /// Validate runs last.
    /// </summary>
    public void SetSkirmishOrMultiplayerRace(Race newRace, bool friendly)
    {
        if (newRace == Race.None)
        {
            newRace = MultiplayerSetup.GetRandomRace();
        }
        Race = newRace;
        Debug.Log(Race);
        if (friendly)
        {
            HeroMonster = MultiplayerSetup.HeroMonster[Race];
        }
        else
        {
            HeroMonster = MultiplayerSetup.HeroMonsterEnemy[Race];//Чтобы роль героя не повторялась на противнике
        }

        HeroSpellLevel.Clear();
        UnlockSpellsRaw(MultiplayerSetup.AllowedSpells[Race]);

        MonsterLevel.Clear();
        UnlockMonstersRaw(MultiplayerSetup.AllowedMobs[Race]);
        UnlockMonsterRaw(HeroMonster);
        HeroLevel[HeroMonster] = MonsterLevel[HeroMonster];

        UnlockBuildingsRaw(MultiplayerSetup.AllowedBuildings[newRace]);
        Validate();
    }

    /// <summary>
    /// The campaign is available when any test passes, checked in this order: None campaign, hero
    /// above level 1, a completed level, already started, no VIP requirement, a premium account,
    /// enough rubies, or enough friends.
    /// </summary>
    public bool IsCampaignAvailable(Campaign campaign)
    {
        if (campaign == Campaign.None)
        {
            Debug.Log("'None' campaign is available");
            return true;
        }
        if (CurrentHeroLevel > 1)
        {
            return true;
        }
        if (GetCompletedLevelsCount(campaign) > 0)
        {
            return true;
        }
        if (IsCampaignStarted(campaign))
        {
            return true;
        }
        if (!CampaignSetup.Campaigns[campaign].NeededVip)
        {
            return true;
        }

        if (CampaignSetup.Campaigns[campaign].NeededVip && Session.IntegrationServiceExists() && Session.IntegrationService.IsPremiumAccount())
        {
            return true;
        }
        if (Session.IntegrationServiceExists() && Session.IntegrationService.Get(WealthType.RUBIES) >= CampaignSetup.Campaigns[campaign].NeededRuby)
        {
            return true;
        }
        if (Session.IntegrationServiceExists() && Session.IntegrationService.GetFriends().Count >= CampaignSetup.Campaigns[campaign].NeededFriends)
        {
            return true;
        }
        return false;
    }

    private bool IsCampaignStarted(Campaign campaign)
    {
        return StartedCampaigns.ContainsKey(campaign) && StartedCampaigns[campaign] == 1;
    }

    /// <summary>
    /// Needs both the unlock flag and presence in GlobalSetup.AllowedCampaigns.
    /// </summary>
    public bool IsCampaignUnlocked(Campaign campaign)
    {
        if (UnlockedCampaigns.ContainsKey(campaign) && UnlockedCampaigns[campaign] == 1)
        {
            return GlobalSetup.AllowedCampaigns.Contains(campaign);
        }
        return false;
    }

    public bool IsCampaignCompleted(Campaign campaign)
    {
        return CompletedCampaigns.ContainsKey(campaign) && CompletedCampaigns[campaign] == 1;
    }

    /// <summary>
    /// Marks the campaign as selected, and only a different campaign is set up and merged with its
    /// initial player. Pending login bonuses are applied and then cleared so they are not applied
    /// again. Validate always runs last.
    /// </summary>
    public void ChangeCampaign(Campaign newCampaign)
    {
        CampaignSelected = true;
        if (newCampaign != CurrentCampaign)
        {
            SetupForCampaign(newCampaign);
            Merge(CampaignSetup.Campaigns[newCampaign].InitialHumanPlayer);
        }
        if (Session.IntegrationServiceExists())
        {
            foreach (BonusResponse bonusResponse in Session.IntegrationService.LoginData.bonuses)
            {
                ApplyBonus(bonusResponse);
            }
            Session.IntegrationService.LoginData.bonuses.Clear();
        }

        Validate();
    }

    /// <summary>
    /// Pre-increments, so a generator at 0 gives serial 1.
    /// </summary>
    public int GenerateArtifactSerial()
    {
        return ArtifactSerialGenerator += 1;
    }

    /// <summary>
    /// An unowned artifact is destroyed without payment and false is returned; an owned one pays
    /// its sell price before it is destroyed.
    /// </summary>
    public bool SellArtifact(Artifact artifact)
    {
        if (!OwnsArtifact(artifact))
        {
            Debug.Log("Destroyed artifact");
            DestroyArtifact(artifact);
            return false;
        }

        int price = artifact.GetSellPrice();
        AddGold(price);
        DestroyArtifact(artifact);
        StatisticCollector.ReportArtifactSell(artifact.ArtifactKind, artifact.Level);
        return true;
    }

    /// <summary>
    /// Runs only when the backpack list is longer than BackpackSize. Non-empty entries are moved
    /// forward to close the gaps, and the list is then cut to the larger of BackpackSize and the
    /// item count. Example: BackpackSize 3 and [5,0,7,0,9] become [5,7,9,0,0] and then [5,7,9].
    /// </summary>
    private void PackBackpack()
    {
        Debug.Log("PackBackpack");
        if (BackpackSize < Backpack.Count)
        {
            int slotPosItem = 0;
            int normalizedPosItem = 0;
            for (; slotPosItem < Backpack.Count; slotPosItem++)
            {
                if (Backpack[slotPosItem] != 0)
                {
                    if (slotPosItem != normalizedPosItem)
                    {
                        Artifact art = GetArtifact(Backpack[slotPosItem]);
                        // The move is forced, so the target position is always within range; each
                        // move frees its source position.
                        MoveArtifactToSlotPos(art, ArtifactSlot.None, normalizedPosItem, true);
                        Debug.Log("Resizing backpak: moving " + slotPosItem + " -> " + normalizedPosItem);
                    }
                    normalizedPosItem++;
                }
            }
            if (normalizedPosItem < slotPosItem)
            {
                List<int> items = Backpack;
                int newSize = Mathf.Max(BackpackSize, normalizedPosItem);
                while (items.Count < newSize)
                {
                    items.Add(0);
                }
                while (items.Count > newSize)
                {
                    items.RemoveAt(items.Count - 1);
                }
                EquippedArtifacts[HeroMonster][ArtifactSlot.None] = items;
                Debug.Log("Resized backpak " + slotPosItem + " -> " + newSize);
            }
        }
    }

    private List<int> Backpack
    {
        get { return EquippedArtifacts[HeroMonster][ArtifactSlot.None]; }
    }

    /// <summary>
    /// Returns false for null, a negative serial, or no artifacts at all; otherwise ownership means
    /// the serial is present in Artifacts.
    /// </summary>
    internal bool OwnsArtifact(Artifact artifact)
    {
        if (artifact == null)
        {
            Debug.LogWarning("Owning null is not posibljuuu");
            return false;
        }
        if (artifact.Serial < 0)
        {
            Debug.LogWarning("Artifact with serial <0!");
            return false;
        }
        if (Artifacts == null || Artifacts.Count == 0)
        {
            Debug.LogWarning("No artifacts found for session player!");
            return false;
        }

        return Artifacts.ContainsKey(artifact.Serial);
    }

    /// <summary>
    /// Not forced, so it fails when the chosen position in the working slot is taken.
    /// </summary>
    public bool EquipArtifact(Artifact artifact, int newArtifactSlotPos = 0)
    {
        bool result = MoveArtifactToSlotPos(artifact, artifact.GetWorkingSlot(), newArtifactSlotPos, false);
        return result;
    }

    /// <summary>
    /// An artifact that is already unequipped counts as success; otherwise the first free backpack
    /// position is used.
    /// </summary>
    public bool UnequipArtifact(Artifact artifact, bool forced)
    {
        if (!IsEquipped(artifact))
        {
            return true;
        }
        bool result = MoveArtifactToSlot(artifact, ArtifactSlot.None, forced);
        return result;
    }

    /// <summary>
    /// Wears down equipped artifacts by elapsed game time: the time since the last check, divided
    /// by DurabilityLifeTime, is subtracted. Example: a 600 s lifetime with 150 s elapsed takes
    /// 0.25, so 1 becomes 0.75. Artifacts that stop working are recorded, forced into the backpack,
    /// and skills are reapplied. The check time is reset for all, and the repair button shows if
    /// any broke.
    /// </summary>
    public void CheckBrokenArtifacts()
    {
        Artifact artifact;
        bool wasBroken = false;
        // A copy is iterated because unequipping changes the slot lists behind the iterator.
        foreach (var artifact1 in new List<Artifact>(GetEquippedArtifacts()))
        {
            artifact = artifact1;
            float lifeTime = artifact.Config.DurabilityLifeTime;
            float usedDurability = (Time.time - artifact.LastDurabilityCheck) / lifeTime;
            artifact.Durability = Mathf.Clamp01(artifact.Durability - usedDurability);
            if (!artifact.IsWorking(this))
            {
                gameInfo.BrokenArtifacts.Add(artifact);
                UnequipArtifact(artifact, true);

                ApplySkills();
                Debug.Log("Artifact is broken:" + artifact);
                wasBroken = true;
            }
            artifact.DurabilityChecked();
        }
        if (wasBroken)
        {
            GameUIPanel.ShowRepairButton();
        }
    }

    /// <summary>
    /// Payment is taken first, either in rubies converted from the gold cost or in gold, and it is
    /// kept whatever the result. A roll below the upgrade probability raises the level; otherwise
    /// durability drops to 0 and the artifact is forced into the backpack. Example: a probability
    /// of 0.7 and a roll of 0.65 succeed.
    /// </summary>
    public bool TryToUpgradeArtifact(Artifact artifact, bool forRubies = false)
    {
        if (!OwnsArtifact(artifact)) return false;
        int cost = artifact.GetUpgradeCost();
        if (forRubies)
        {
            int rubiesCost = IntegrationService.GetGoldCostInRubies(cost);
            if (!Session.IntegrationService.Consume(WealthType.RUBIES, rubiesCost, TransactionType.UpgradeArtifact))
            {
                return false;
            }
        }
        else if (!ConsumeGold(cost))
        {
            return false;
        }
        float prob = GetArtifactUpgradeProbability(artifact);
        float ran = Random.value;
        if (ran < prob)
        {
            UpgradeArtifactRaw(artifact);
            StatisticCollector.ReportSuccessfulUpgrade(artifact.ArtifactKind, artifact.Level);
            return true;
        }
        else
        {
            artifact.Durability = 0;
            ArtifactItemSlots.UpgradeArtifact(artifact);
            UnequipArtifact(artifact, true);
            StatisticCollector.ReportFailedUpgrade(artifact.ArtifactKind, artifact.Level);
            return false;
        }
    }

    private void UpgradeArtifactRaw(Artifact artifact)
    {
        artifact.IncreaseLevel();
        ArtifactItemSlots.UpgradeArtifact(artifact);
        ApplySkills();
    }

    /// <summary>
    /// Adds the UpgradeChance skill to the artifact's own chance; a total above 1 makes every roll
    /// succeed.
    /// </summary>
    public float GetArtifactUpgradeProbability(Artifact artifact)
    {
        return artifact.GetUpgradeProbability() + GetSkillValue(SkillKind.UpgradeChance);
    }

    /// <summary>
    /// Fails for unowned artifacts and for those already at full durability; payment in rubies or
    /// gold sets durability back to 1.
    /// </summary>
    public bool RepairArtifact(Artifact artifact, bool repairForRubies = true)
    {
        if (!OwnsArtifact(artifact))
        {
            return false;
        }
        if (artifact.Durability > 0.9999f)
        {
            Debug.Log("Already repaired!");
            return false;
        }
        if (repairForRubies)
        {
            int rubiesCost = artifact.GetRepairPriceRubies();
            if (Session.IntegrationService.Consume(WealthType.RUBIES, rubiesCost, TransactionType.RepairArtifact))
            {
                Debug.Log("Repaired!");
                artifact.Durability = 1;
                ArtifactItemSlots.RepairArtifact(artifact);
                ArtifactItemSlots.UpdateButtons();
                return true;
            }
            else
            {
                Debug.Log("Dont fits! repaired!");
                return false;
            }
        }
        else
        {
            int cost = artifact.GetRepairPriceGold();
            if (ConsumeGold(cost))
            {
                Debug.Log("Repaired for gold!");
                artifact.Durability = 1;
                ArtifactItemSlots.RepairArtifact(artifact);
                ArtifactItemSlots.UpdateButtons();
                return true;
            }
            else
            {
                Debug.Log("Dont fits gold!! Not repaired!");
                ArtifactItemSlots.UpdateButtons();
                return false;
            }
        }
    }

    /// <summary>
    /// Analytics logs only the first completion. Endless mode unlocks when the campaign config
    /// enables it; then dependent campaigns are checked and the completion is reported.
    /// </summary>
    public void CompleteCurrentCampaign()
    {
        if (!IsCampaignCompleted(CurrentCampaign) && GoogleAnalytics.instance != null)
        {
            GoogleAnalytics.instance.LogScreen("CompleteCampaign " + CurrentCampaign);
        }
        CompletedCampaigns[CurrentCampaign] = 1;
        if (CampaignSetup.Campaigns[CurrentCampaign].IsEndlessEnabled())
        {
            EndlessUnlocked[CurrentCampaign] = 1;
        }
        OnFinishCampaign(CurrentCampaign);
    }

    private void OnFinishCampaign(Campaign campaign)
    {
        CheckCampaignsForUnlock();
        if (Session.IntegrationServiceExists())
        {
            Session.IntegrationService.ReportCampaignCompleted(campaign);
        }
    }

    /// <summary>
    /// Throws when the campaign has no entry, whereas GetNextEndlessLevel returns -1 in that case.
    /// </summary>
    public int GetCompletedEndlessCount()
    {
        return CompletedEndlessCount[CurrentCampaign];
    }

    public int GetNextEndlessLevel()
    {
        if (!CompletedEndlessCount.ContainsKey(CurrentCampaign))
        {
            Debug.LogWarning("CompletedEndlessCount empty for campaign:" + CurrentCampaign);
            return -1;
        }
        return CompletedEndlessCount[CurrentCampaign] + 1;
    }

    public bool WasFinalScreenShowed()
    {
        return FinalScreenShowed.ContainsKey(CurrentCampaign) && FinalScreenShowed[CurrentCampaign] == 1;
    }

    public bool IsEndlessUnlocked()
    {
        return EndlessUnlocked.ContainsKey(CurrentCampaign) && EndlessUnlocked[CurrentCampaign] == 1;
    }

    /// <summary>
    /// Builds a one-line summary of the current campaign: completed levels, stars, campaign, gold
    /// with any bonus gold, the sum of spell and unit levels, and, after "Hero:", the sum of hero
    /// skill levels. Missing gold or skill data show as "?".
    /// </summary>
    public string GetDescription()
    {
        int totalLevelsComleted = GetCompletedLevelsCount(CurrentCampaign);
        int levelSum = 0;
        foreach (var item in HeroSpellLevel)
        {
            levelSum += item.Value;
        }
        int unitsSum = 0;
        foreach (var item in MonsterLevel)
        {
            unitsSum += item.Value;
        }
        int heroSkillLevel = 0;
        Dictionary<SkillKind, pint> skillKinds;
        if (HeroSkillLevel.TryGetValue(HeroMonster, out skillKinds))
        {
            foreach (var item in skillKinds)
            {
                heroSkillLevel += item.Value;
            }
        }
        return string.Format("Completed: {1} ({0}) {2} ${3}{6} Upgrades: {4} Hero: {5} lvl",
            GetEarnedStars(CurrentCampaign),
            totalLevelsComleted,
            CurrentCampaign,
            Gold.ContainsKey(CurrentCampaign) ? Gold[CurrentCampaign].ToString() : "?",
            levelSum + unitsSum,
            HeroSkillLevel.ContainsKey(HeroMonster) ? heroSkillLevel.ToString() : "?",
            BonusGold > 0 ? "+" + BonusGold : string.Empty);
    }

    /// <summary>
    /// Builds the description stored next to each save. It starts with the date and device, then
    /// per-campaign gold, completed levels and stars as comma lists, then the sums of spell, unit
    /// and building levels, then the unlocked campaign names. GetDescriptionFromText reads the
    /// first two ';'-separated fields as date and device, so those two must stay first.
    /// </summary>
    public string GetPackedNiceDescription()
    {
        StringBuilder result = new StringBuilder();
        Utils.AppendSemicolon(result, string.Format("{0:yyyy-MM-dd HH:mm}", DateTime.Now));
        Utils.AppendSemicolon(result, Utils.GetDeviceName());

        // The gold, completed-level and star lists each add one entry for every campaign in
        // PackedUnlockedCampaigns, in the same order, so their entries line up by position.
        result.Append(string.Join(",", GetGoldByCampaign().ToArray()));
        result.Append(";");
        result.Append(string.Join(",", GetCompletedLevelsByCampaign().ToArray()));
        result.Append(";");
        result.Append(string.Join(",", GetStarsByCampaign().ToArray()));
        result.Append(";");

        int levelSum = 0;
        foreach (var item in HeroSpellLevel)
        {
            levelSum += item.Value;
        }

        Utils.AppendSemicolon(result, levelSum.ToString());
        int unitsSum = 0;
        foreach (var item in MonsterLevel)
        {
            unitsSum += item.Value;
        }

        Utils.AppendSemicolon(result, unitsSum.ToString());
        int buildingSum = 0;
        foreach (var item in BuildingLevel)
        {
            buildingSum += item.Value;
        }

        Utils.AppendSemicolon(result, buildingSum.ToString());
        bool first = true;
        foreach (Campaign campaign in PackedUnlockedCampaigns())
        {
            if (!first) result.Append(",");
            first = false;
            result.Append(campaign);
        }
        return result.ToString();
    }

    private List<string> GetGoldByCampaign()
    {
        List<string> res = new List<string>();
        foreach (Campaign campaign in PackedUnlockedCampaigns())
        {
            res.Add(Gold.ContainsKey(campaign) ? Gold[campaign].GetValue().ToString() : "0");
        }
        return res;
    }

    private List<string> GetStarsByCampaign()
    {
        List<string> res = new List<string>();
        foreach (Campaign campaign in PackedUnlockedCampaigns())
        {
            res.Add(GetEarnedStars(campaign).ToString());
        }
        return res;
    }

    private List<string> GetCompletedLevelsByCampaign()
    {
        List<string> res = new List<string>();
        foreach (Campaign campaign in PackedUnlockedCampaigns())
        {
            int completedLevels = 0;
            foreach (LevelConfig configLevel in CampaignSetup.Campaigns[campaign].Levels)
            {
                if (IsLevelCompleted(configLevel.GetLevelName()))
                {
                    completedLevels++;
                }
            }
            res.Add(completedLevels.ToString());
        }
        return res;
    }

    /// <summary>
    /// Lists unlocked campaigns other than None and DemoCampaign, in dictionary order, which stays
    /// the same while UnlockedCampaigns is not changed.
    /// </summary>
    private List<Campaign> PackedUnlockedCampaigns()
    {
        List<Campaign> res = new List<Campaign>();
        foreach (KeyValuePair<Campaign, pint> valuePair in UnlockedCampaigns)
        {
            if (valuePair.Key == Campaign.None || valuePair.Key == Campaign.DemoCampaign) continue;
            res.Add(valuePair.Key);
        }
        return res;
    }

    /// <summary>
    /// Skips campaigns without a config, an initial player or a hero level, so this list can be
    /// shorter than the campaign list.
    /// </summary>
    private List<string> GetHeroLevelByCampaign()
    {
        List<string> res = new List<string>();
        foreach (Campaign campaign in PackedUnlockedCampaigns())
        {
            if (CampaignSetup.Campaigns.ContainsKey(campaign))
            {
                pint heroLevel;
                InitialProgress ip = CampaignSetup.Campaigns[campaign].InitialHumanPlayer;
                if (ip != null && HeroLevel.TryGetValue(ip.HeroMonster, out heroLevel))
                {
                    res.Add(heroLevel.ToString());
                }
            }
        }
        return res;
    }

    /// <summary>
    /// Sums the levels of the spells that belong to each campaign's starting race; campaigns
    /// without an initial player add no entry.
    /// </summary>
    private List<string> GetSpellsByCampaign()
    {
        List<string> res = new List<string>();
        foreach (Campaign campaign in PackedUnlockedCampaigns())
        {
            int spell = 0;
            InitialProgress ip = CampaignSetup.Campaigns[campaign].InitialHumanPlayer;
            if (ip != null)
            {
                Race race = ip.Race;

                foreach (KeyValuePair<SpellKind, pint> valuePair in HeroSpellLevel)
                {
                    if (race == SpellsSetup.GetSpellConfig(valuePair.Key).Race)
                    {
                        spell += valuePair.Value.GetValue();
                    }
                }
                res.Add(spell.ToString());
            }
        }
        return res;
    }

    private List<string> GetUnitsByCampaign()
    {
        List<string> res = new List<string>();
        foreach (Campaign campaign in PackedUnlockedCampaigns())
        {
            int unit = 0;
            InitialProgress ip = CampaignSetup.Campaigns[campaign].InitialHumanPlayer;
            if (ip != null)
            {
                Race race = ip.Race;

                foreach (KeyValuePair<MonsterKind, pint> valuePair in MonsterLevel)
                {
                    if (race == MonstersSetup.GetMonsterConfig(valuePair.Key, true).UnitConfig.Race)
                    {
                        unit += valuePair.Value.GetValue();
                    }
                }
                res.Add(unit.ToString());
            }
        }
        return res;
    }

    /// <summary>
    /// Fills the localized "SaveMergeButton" template with the date and device from the stored
    /// description and comma lists of the per-campaign values.
    /// </summary>
    public string GetNiceDescription(SaveNiceDescription description)
    {
        List<string> stars = GetStarsByCampaign();
        List<string> golds = GetGoldByCampaign();
        List<string> heroes = GetHeroLevelByCampaign();
        List<string> spells = GetSpellsByCampaign();
        List<string> units = GetUnitsByCampaign();
        List<string> campaigns = new List<string>();
        foreach (Campaign campaign in PackedUnlockedCampaigns())
        {
            campaigns.Add(Localization.Get(campaign.ToString()));
        }

        return string.Format(Localization.Get("SaveMergeButton"),
            description.DateTime,
            description.Device,
            string.Join(", ", campaigns.ToArray()),
            string.Join(", ", stars.ToArray()),
            string.Join(", ", golds.ToArray()),
            string.Join(", ", heroes.ToArray()),
            string.Join(", ", spells.ToArray()),
            string.Join(", ", units.ToArray()));
    }

    /// <summary>
    /// True once the level has any win recorded at that difficulty.
    /// </summary>
    public bool IsLevelCompletedAt(string levelName, DifficultyLevel mode)
    {
        if (!CompletedLevelsByDifficulty.ContainsKey(levelName))
        {
            return false;
        }
        return CompletedLevelsByDifficulty[levelName].ContainsKey(mode);
    }

    /// <summary>
    /// Each endless mission counts StarsPerEndlessMission stars, and each completed level adds 1 to
    /// 4 by its best difficulty. Example: 2 endless missions plus levels won on Easy and Hard give
    /// 8+1+3 = 12.
    /// </summary>
    public int GetEarnedStars(Campaign campaign)
    {
        int result = 0;
        {
            pint current;
            if (CompletedEndlessCount.TryGetValue(campaign, out current))
            {
                result += current * StarsPerEndlessMission;
            }
        }
        foreach (LevelConfig levelConfig in CampaignSetup.Campaigns[campaign].Levels)
        {
            if (CompletedLevels.ContainsKey(levelConfig.GetLevelName()))
            {
                switch (CompletedLevels[levelConfig.GetLevelName()])
                {
                    case DifficultyLevel.Easy:
                        result += 1;
                        break;
                    case DifficultyLevel.Normal:
                        result += 2;
                        break;
                    case DifficultyLevel.Hard:
                        result += 3;
                        break;
                    case DifficultyLevel.Insane:
                        result += 4;
                        break;
                    default:
                        break;
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Never less than the campaign's configured total.
    /// </summary>
    public int GetTotalStars(Campaign campaign)
    {
        return Mathf.Max(GetTotalStarsEarnedAndBought(campaign), CampaignSetup.Campaigns[campaign].GetTotalStars());
    }

    /// <summary>
    /// Creates the StarsBought entry if it is missing, so this read has a side effect.
    /// </summary>
    public int GetTotalStarsEarnedAndBought(Campaign campaign)
    {
        if (!StarsBought.ContainsKey(campaign))
        {
            StarsBought.Add(campaign, 0);
        }
        return GetEarnedStars(campaign) + StarsBought[campaign];
    }

    /// <summary>
    /// Raises a completed level by the given number of difficulty steps, leaving None and Insane
    /// unchanged. The raise is recorded as a win at the new difficulty.
    /// </summary>
    private void IncreaseStarsCount(string levelName, int leftAmount)
    {
        if (CompletedLevels.ContainsKey(levelName))
        {
            switch (CompletedLevels[levelName])
            {
                case DifficultyLevel.None:
                    break;
                case DifficultyLevel.Easy:
                case DifficultyLevel.Normal:
                case DifficultyLevel.Hard:
                    UpdateLevelStars(levelName, CompletedLevels[levelName] + leftAmount);
                    break;
                case DifficultyLevel.Insane:
                    break;
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Applies bought stars to completed levels, stores what is left over, and notifies the
    /// integration service that rubies changed.
    /// </summary>
    public void AssignBoughtStars(int amount)
    {
        int rem = AssignStars(amount);
        StarsBought[CurrentCampaign] += rem;
        Session.IntegrationService.OnRubiesChanged();
    }


    /// <summary>
    /// Spends stars raising the current campaign's completed levels in list order: an Easy level
    /// takes up to 3 steps, a Normal one 2, and a Hard one 1. Each level subtracts its full gap
    /// even when fewer stars were left, and the result is floored at 0. Example: 4 stars with
    /// levels Easy, Hard, Normal raise the first by 3 steps (1 left) and the second by 1 step (0
    /// left), and leave the third.
    /// </summary>
    private int AssignStars(int amount)
    {
        foreach (LevelConfig configLevel in CampaignSetup.Campaigns[CurrentCampaign].Levels)
        {
            if (amount > 0 && CompletedLevels.ContainsKey(configLevel.GetLevelName()))
            {
                switch (CompletedLevels[configLevel.GetLevelName()])
                {
                    case DifficultyLevel.Easy:
                        IncreaseStarsCount(configLevel.GetLevelName(), Math.Min(amount, 3));
                        amount -= 3;
                        break;
                    case DifficultyLevel.Normal:
                        IncreaseStarsCount(configLevel.GetLevelName(), Math.Min(amount, 2));
                        amount -= 2;
                        break;
                    case DifficultyLevel.Hard:
                        IncreaseStarsCount(configLevel.GetLevelName(), Math.Min(amount, 1));
                        amount--;
                        break;
                    case DifficultyLevel.Insane:
                        break;
                }
            }
        }
        return Mathf.Max(0, amount);
    }

    /// <summary>
    /// Levels not found in the campaign need no stars.
    /// </summary>
    public bool IsStarsEnoughtForLevel(string levelName, Campaign campaign)
    {
        LevelConfig level = CampaignSetup.Campaigns[campaign].GetLevelByName(levelName);
        if (level != null)
        {
            return IsStarsEnoughtForLevel(level.Index, campaign);
        }
        return true;
    }

    private bool IsStarsEnoughtForLevel(int levelIndex, Campaign campaign)
    {
        return GetTotalStarsEarnedAndBought(campaign) >= CampaignSetup.Campaigns[campaign].GetNeededStartForLevel(levelIndex);
    }

    /// <summary>
    /// The value is the config value at the skill level plus a bonus by hero level; addLevel
    /// previews a higher skill level. A missing config logs an error and returns 0.
    /// </summary>
    public float GetSkillValueFromHero(SkillKind skillKind, int addLevel)
    {
        int skillLevel = CurrentHeroSkillLevel[skillKind] + addLevel;
        SkillConfig skillConfig = SkillsSetup.GetSkillConfig(CurrentCampaign, skillKind);
        if (skillConfig == null)
        {
            Debug.LogError("No such skill " + skillKind + " for campaign: " + CurrentCampaign);
            return 0;
        }
        return skillConfig.Value.GetValue(skillLevel, DifficultyLevel.None) + skillConfig.ValueByHeroLevel.GetValue(CurrentHeroLevel, DifficultyLevel.None);
    }

    /// <summary>
    /// UpgradeChance is shown as a percent of its value (0.15 gives "+15%"), Luck and Wisdom as the
    /// percent above 1 (1.25 gives "+25%"), and other skills with up to two decimals.
    /// </summary>
    public string GetSkillValueFromHeroVisual(SkillKind skillKind)
    {
        float value = GetSkillValueFromHero(skillKind, 0);
        switch (skillKind)
        {
            case SkillKind.UpgradeChance:
                return string.Format("+{0:0}%", value * 100);
            case SkillKind.Luck:
            case SkillKind.Wisdom:
                return string.Format("+{0:0}%", ((value - 1) * 100));
            default:
                return string.Format("{0:0.##}", value);
        }
    }

    /// <summary>
    /// Reads the cache that RecalculateSkills fills. The cache is null before the first ApplySkills
    /// or RecalculateSkills call, and a skill missing for the campaign throws.
    /// </summary>
    public float GetSkillValue(SkillKind skillKind)
    {
        return actualSkillValues[skillKind];
    }

    /// <summary>
    /// Rolls an offer first when none is stored for the hero.
    /// </summary>
    public IEnumerable<SkillKind> GetSkillsForUpgrade()
    {
        if (!SessionProgress[CurrentCampaignGroup].SkillsForUpgrade.ContainsKey(HeroMonster))
        {
            RollSkillsForUpgrade();
        }
        foreach (int skill in CurrentSkillsForUpgrade)
        {
            yield return (SkillKind)skill;
        }
    }

    /// <summary>
    /// Builds an offer of up to three skills. Mandatory skills that have a value at the current
    /// hero level come first, if they can still be upgraded. The rest are drawn by weight, without
    /// repeats, from the campaign's upgradeable skills. The list is cut to three and stored as ints
    /// for the hero.
    /// </summary>
    private void RollSkillsForUpgrade()
    {
        List<SkillKind> chosenSkills = new List<SkillKind>();
        foreach (var skillWeight in ExpSetup.MandatorySkillsForLevelup)
        {
            if (skillWeight.Value.GetIntValue(CurrentHeroLevel).HasValue && CanUpgradeSkill(skillWeight.Key))
            {
                chosenSkills.Add(skillWeight.Key);
            }
        }

        while (chosenSkills.Count < 3)
        {
            Dictionary<SkillKind, float> probabilitiesTemp = new Dictionary<SkillKind, float>();
            float allWeight = 0;
            foreach (var skillWeight in SkillsSetup.SkillsWeightForLevelup)
            {
                if (!SkillsSetup.GetSkillsForCampaign(CurrentCampaign).ContainsKey(skillWeight.Key) || !CanUpgradeSkill(skillWeight.Key) || chosenSkills.Contains(skillWeight.Key))
                {
                    continue;
                }
                float weight = skillWeight.Value.GetValue(CurrentHeroLevel);
                allWeight += weight;
                probabilitiesTemp.Add(skillWeight.Key, weight);
            }

            // Stops early when nothing more can be offered, so the offer may hold fewer than three
            // skills.
            if (probabilitiesTemp.Count == 0)
            {
                break;
            }

            // Weighted pick: the ticket walks the weights in order. Example: weights A=1 and B=3
            // with a ticket of 2.5 pass A (leaving 1.5) and pick B. A ticket equal to the total
            // picks nothing, and the loop draws again.
            float ticket = Random.Range(0f, allWeight);
            foreach (var skillWeight in probabilitiesTemp)
            {
                if (ticket < skillWeight.Value)
                {
                    chosenSkills.Add(skillWeight.Key);
                    break;
                }
                else
                {
                    ticket -= skillWeight.Value;
                }
            }
        }
        if (chosenSkills.Count > 3)
        {
            chosenSkills.RemoveRange(3, chosenSkills.Count - 3);
        }


        List<int> newValue = new List<int>(chosenSkills.Count);
        foreach (var x in chosenSkills)
        {
            newValue.Add((int)x);
        }
        SessionProgress[CurrentCampaignGroup].SkillsForUpgrade[HeroMonster] = newValue;
    }

    public float GetDropMultiplier()
    {
        return GetSkillValue(SkillKind.Luck);
    }

    public void SetCurrentHeroLevel(int heroLevel)
    {
        HeroLevel[HeroMonster] = heroLevel;
    }

    public void SetCurrentHeroSkillLevel(SkillKind skill, int skillLevel)
    {
        HeroSkillLevel[HeroMonster][skill] = skillLevel;
    }

    /// <summary>
    /// True when the count table holds no artifact of that kind.
    /// </summary>
    public bool CanDropArtifact(ArtifactKind artifact)
    {
        int count;
        if (ArtifactCount != null && ArtifactCount.TryGetValue(artifact, out count))
        {
            return count <= 0;
        }
        return true;
    }

    /// <summary>
    /// Ruby rewards are not handled here. Stars and gold are applied and then soft-saved. An item
    /// reward names an artifact kind and is given at level amount (at least 1), collected forced as
    /// a gift. A bad item name or a creation error is logged, and an unknown reward type throws.
    /// </summary>
    public void ApplyBonus(BonusResponse bonus)
    {
        switch (bonus.rewardType)
        {
            case RewardType.RUBIES:
                break;
            case RewardType.STARS:
                AssignBoughtStars(bonus.amount);
                Session.SoftSave();
                break;
            case RewardType.GOLD:
                AddGold(bonus.amount);
                Session.SoftSave();
                break;
            case RewardType.ITEM:

                try
                {
                    ArtifactKind kind = (ArtifactKind)Enum.Parse(typeof(ArtifactKind), bonus.name);
                    Artifact artifact = CreateArtifact(kind, Mathf.Max(1, bonus.amount));
                    CollectArtifact(artifact, ArtifactCollectType.GotAsGift, true);
                    Session.SoftSave();
                }
                catch (Exception e)
                {
                    Debug.LogError("Wrong artifact name in bonus:" + bonus.name + " exception:" + e);
                }

                break;
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    public bool LoadUpgradeScreenOrNextLevel()
    {
        return GuiBase.ShowDifficultySelectorOrLoadLevel(Session.DetectNextUnlockedOrEndlessLevel(), true);
    }

    /// <summary>
    /// Only for campaign games; true when some completed or default-unlocked level does not
    /// suppress the upgrade screen.
    /// </summary>
    public bool CanShowUpgradeScreen()
    {
        if (Session.GameType != GameType.Campaign)
        {
            return false;
        }
        foreach (var item in CampaignSetup.Campaigns[CurrentCampaign].Levels)
        {
            if (IsLevelCompleted(item.GetLevelName()) || item.UnlockedByDefault)
            {
                if (!item.DontShowUpgradeScreen)
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Returns the last level in list order that is unlocked but not completed, or null.
    /// </summary>
    public LevelConfig DetectNextUnlockedLevel()
    {
        LevelConfig result = null;
        foreach (var item in CampaignSetup.Campaigns[CurrentCampaign].Levels)
        {
            if (IsLevelUnlocked(item.GetLevelName()) && !IsLevelCompleted(item.GetLevelName()))
            {
                result = item;
            }
        }
        return result;
    }

    /// <summary>
    /// Returns the last completed level in list order, or null.
    /// </summary>
    public LevelConfig DetectLastCompletedLevel()
    {
        LevelConfig result = null;
        foreach (var item in CampaignSetup.Campaigns[CurrentCampaign].Levels)
        {
            if (IsLevelCompleted(item.GetLevelName()))
            {
                result = item;
            }
        }
        return result;
    }

    /// <summary>
    /// Before a campaign is chosen, gold is parked in BonusGold, which is saved, and ApplyGoldBonus
    /// moves it in later.
    /// </summary>
    public void AddBonusGold(int amount)
    {
        if (CampaignSelected)
        {
            AddGold(amount);
        }
        else
        {
            BonusGold += amount;
        }
    }

    public bool ApplyGoldBonus()
    {
        if (BonusGold > 0)
        {
            Gold[CurrentCampaign] += BonusGold;
            Debug.Log("Adding bonus gold " + BonusGold + " to " + CurrentCampaign + " Total = " + Gold[CurrentCampaign]);
            BonusGold = 0;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Neutral artifacts fit every race; others must match the current campaign's starting race,
    /// which needs an initial player.
    /// </summary>
    public bool IsArtifactsFitsRace(Artifact art)
    {
        return (art.Config.Race == Race.Neutral || (art.Config.Race == CampaignSetup.Campaigns[CurrentCampaign].InitialHumanPlayer.Race));
    }

    /// <summary>
    /// Clears the campaign's level results and per-campaign records. It also clears the starting
    /// hero's data in the group progress, along with the starting race's spells, units, artifacts
    /// and buildings. The campaign is then set up again from its initial player and revalidated.
    /// UnlockedCampaigns and StartedCampaigns are kept.
    /// </summary>
    public void ResetCampaign(Campaign campaign)
    {
        CampaignConfig campaignConfig = CampaignSetup.Campaigns[campaign];
        foreach (var item in campaignConfig.Levels)
        {
            CompletedLevels.Remove(item.GetLevelName());
            CompletedLevelsByDifficulty.Remove(item.GetLevelName());
            UnlockedLevels.Remove(item.GetLevelName());
            WinGoldByLevel.Remove(item.GetLevelName());
        }
        Gold.Remove(campaign);
        CompletedCampaigns.Remove(campaign);
        EndlessUnlocked.Remove(campaign);
        CompletedEndlessCount.Remove(campaign);
        FinalScreenShowed.Remove(campaign);
        StarsBought.Remove(campaign);
        ConsumedRubies.Remove(campaign);

        // Progress is shared by the group, so this also clears the starting race's data for other
        // campaigns in the same group.
        SessionProgress sessionProgress = SessionProgress[campaignConfig.CampaignGroup];
        sessionProgress.HeroLevel.Remove(campaignConfig.InitialHumanPlayer.HeroMonster);
        sessionProgress.SkillPoints.Remove(campaignConfig.InitialHumanPlayer.HeroMonster);
        sessionProgress.Experience.Remove(campaignConfig.InitialHumanPlayer.HeroMonster);
        sessionProgress.HeroSkillLevel.Remove(campaignConfig.InitialHumanPlayer.HeroMonster);
        sessionProgress.EquippedArtifacts.Remove(campaignConfig.InitialHumanPlayer.HeroMonster);
        sessionProgress.SkillsForUpgrade.Remove(campaignConfig.InitialHumanPlayer.HeroMonster);

        foreach (var spell in TiersSetup.GetSpells(campaignConfig.InitialHumanPlayer.Race, int.MaxValue))
        {
            sessionProgress.HeroSpellLevel.Remove(spell);
        }

        foreach (var unit in TiersSetup.GetMonsters(campaignConfig.InitialHumanPlayer.Race, int.MaxValue))
        {
            sessionProgress.MonsterLevel.Remove(unit);
        }
        List<KeyValuePair<int, Artifact>> artifacts = new List<KeyValuePair<int, Artifact>>(sessionProgress.Artifacts);
        foreach (var artifact in artifacts)
        {
            if (artifact.Value.Config.Race == campaignConfig.InitialHumanPlayer.Race)
            {
                sessionProgress.Artifacts.Remove(artifact.Key);
            }
        }
        foreach (BuildingKind buildingKind in Enum.GetValues(typeof(BuildingKind)))
        {
            if (buildingKind != BuildingKind.None && BuildingsSetup.GetBuildingConfig(buildingKind).UnitConfig.Race == campaignConfig.InitialHumanPlayer.Race)
            {
                sessionProgress.BuildingLevel.Remove(buildingKind);
            }
        }
        SetupForCampaign(campaign);
        Merge(CampaignSetup.Campaigns[campaign].InitialHumanPlayer);
        Validate();
        Debug.Log("camoaign Progress Reset: " + campaign);
    }

    /// <summary>
    /// Splits the packed description on ';': the first field is the date, and the second, when
    /// present, is the device.
    /// </summary>
    public static SaveNiceDescription GetDescriptionFromText(string descr)
    {
        SaveNiceDescription result = new SaveNiceDescription();
        string[] values = descr.Split(';');
        if (values.Length > 0)
        {
            result.DateTime = values[0];
        }
        else
        {
            result.DateTime = descr.Substring(0, 17);
        }
        if (values.Length > 1)
        {
            result.Device = values[1];
        }
        return result;
    }

    public bool HasArtifact(ArtifactKind artifactKind)
    {
        foreach (var item in Artifacts)
        {
            if (item.Value.ArtifactKind == artifactKind)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// For Luck, Wisdom and UpgradeChance, returns the absolute gain ×100 (1.20 to 1.25 gives 5);
    /// for other skills, returns the relative gain (10 to 12 gives 20).
    /// </summary>
    public int GetSkillVisualUpgradePercent(SkillKind skillKind)
    {
        float value1 = GetSkillValueFromHero(skillKind, 0);
        float value2 = GetSkillValueFromHero(skillKind, 1);

        switch (skillKind)
        {
            case SkillKind.Luck:
            case SkillKind.Wisdom:
            case SkillKind.UpgradeChance:
                return Mathf.RoundToInt((value2 - value1) * 100);
            default:
                return Mathf.RoundToInt((value2 - value1) / value1 * 100);
        }
    }

    public void OnRubiesConsumed(int value)
    {
        ConsumedRubies[CurrentCampaign] += value;
    }

    /// <summary>
    /// Extra enemy level: the part from rubies spent in the campaign plus the part from the
    /// player's wins on the current level.
    /// </summary>
    public int GetMonsterAddLevel()
    {
        int addLevelByRubies = DifficultyLevelsSetup.GetAddMonsterLevelBySpentRubies(CurrentConsumedRubies);
        int wins = GetWinCount(Session.CurrentLevel);
        int addLevelByWins = DifficultyLevelsSetup.GetAddMonsterLevelByEveryWin(wins);
        return addLevelByRubies + addLevelByWins;
    }

    /// <summary>
    /// Total wins across all difficulties; 0 for a null or never-won level.
    /// </summary>
    private int GetWinCount(LevelConfig level)
    {
        int result = 0;
        Dictionary<DifficultyLevel, pint> itemDifficulties;
        if (level != null && CompletedLevelsByDifficulty.TryGetValue(level.GetLevelName(), out itemDifficulties))
        {
            foreach (KeyValuePair<DifficultyLevel, pint> difficulty in itemDifficulties)
            {
                result += difficulty.Value;
            }
        }
        return result;
    }

    /// <summary>
    /// Sums the AddSkills values of each working artifact at that artifact's level.
    /// </summary>
    public float GetSkillModifierFromArtifacts(SkillKind skill)
    {
        float result = 0;
        foreach (var item in GetWorkingArtifacts())
        {
            Dictionary<SkillKind, lfloat> skills = item.Config.AddSkills;
            lfloat value;
            if (skills != null && skills.TryGetValue(skill, out value))
            {
                result += value.GetValue((int)item.Level);
            }
        }
        return result;
    }

    /// <summary>
    /// Rejects ids of 11 and above, then makes sure the event has OfferMaskCount mask words so the
    /// bit index below can be read.
    /// </summary>
    private bool CheckOffer(OfferEvent offerEvent, OfferId id)
    {
        if ((int)id >= 11)
        {
            Debug.LogError("Offer id is too big " + id);
            return false;
        }
        if (!ShowedOffers.ContainsKey(offerEvent))
        {
            ShowedOffers.Add(offerEvent, new List<int>(OfferSetup.OfferMaskCount));
        }
        List<int> masks = ShowedOffers[offerEvent];
        while (masks.Count < OfferSetup.OfferMaskCount)
        {
            masks.Add(0);
        }
        return true;
    }

    public bool ShowedOffer(OfferEvent offerEvent, OfferId id)
    {
        if (!CheckOffer(offerEvent, id)) return false;

        int i = (int)id;
        // Example: id 5 reads word 0 with bit 1<<5 = 32.
        return (ShowedOffers[offerEvent][i / 32] & (1 << (i % 32))) != 0;
    }

    public void CancelShowOffer(OfferEvent offerEvent, OfferId id)
    {
        if (!CheckOffer(offerEvent, id)) return;

        int i = (int)id;
        ShowedOffers[offerEvent][i / 32] &= ~(1 << (i % 32));
    }

    public void SetOfferShown(OfferEvent offerEvent, OfferId id)
    {
        if (!CheckOffer(offerEvent, id)) return;

        int i = (int)id;
        ShowedOffers[offerEvent][i / 32] |= (1 << (i % 32));
    }

    /// <summary>
    /// Cache of final skill values read by GetSkillValue and GetHeroConfigRaw and refreshed by
    /// RecalculateSkills.
    /// </summary>
    private Dictionary<SkillKind, float> actualSkillValues;

    /// <summary>
    /// Starts from the hero values for the campaign's skills and adds working artifact bonuses only
    /// to skills already in that set.
    /// </summary>
    public Dictionary<SkillKind, float> GetActualSkillValues()
    {
        Dictionary<SkillKind, float> result = new Dictionary<SkillKind, float>();
        foreach (KeyValuePair<SkillKind, SkillConfig> skillConfig in SkillsSetup.GetSkillsForCampaign(CurrentCampaign))
        {
            result.Add(skillConfig.Key, GetSkillValueFromHero(skillConfig.Key, 0));
        }
        foreach (var item in GetWorkingArtifacts())
        {
            Dictionary<SkillKind, lfloat> skills = item.Config.AddSkills;
            if (skills != null)
            {
                foreach (KeyValuePair<SkillKind, lfloat> valuePair in skills)
                {
                    if (result.ContainsKey(valuePair.Key))
                    {
                        result[valuePair.Key] += valuePair.Value.GetValue((int)item.Level);
                    }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Works on the Clone() of the hero config, overrides its stats from the cached skill values,
    /// and returns its level-1 config. MaxEnergy and MaxBullets both set MaxEnergy.
    /// </summary>
    public MonsterLevelConfig GetHeroConfigRaw()
    {
        MonsterConfig heroMonster = MonstersSetup.GetMonsterConfig(HeroMonster, true).Clone();

        foreach (var item in actualSkillValues)
        {
            switch (item.Key)
            {
                case SkillKind.MaxHp:
                    heroMonster.UnitConfig.MaxHP = item.Value;
                    break;
                case SkillKind.AutoHealSpeed:
                    heroMonster.UnitConfig.AutoHealSpeed = item.Value;
                    break;
                case SkillKind.EnergyRegenSpeed:
                    heroMonster.UnitConfig.EnergyRegenSpeed = item.Value;
                    break;
                case SkillKind.MaxEnergy:
                case SkillKind.MaxBullets:
                    heroMonster.UnitConfig.MaxEnergy = item.Value;
                    break;
                case SkillKind.Armor:
                    heroMonster.UnitConfig.Armor = item.Value;
                    break;
                case SkillKind.Speed:
                    heroMonster.UnitConfig.Speed = item.Value;
                    break;
                case SkillKind.Vision:
                    heroMonster.UnitConfig.VisionRange = item.Value;
                    break;
                default:
                    break;
            }
        }
        return heroMonster.MakeLevel(1);
    }

    public void RecalculateSkills()
    {
        actualSkillValues = GetActualSkillValues();
    }

    /// <summary>
    /// Recalculates the cache, then pushes it to the runtime player if there is one.
    /// </summary>
    public void ApplySkills()
    {
        RecalculateSkills();
        if (player != null) player.ApplySkillsNoCalculate();
    }

	/// <summary>
	/// Returns the owned artifacts that fit the race, iterating a copy of the values.
	/// </summary>
	public List<Artifact> GetArtifactList()
	{
		List<Artifact> validArtifacts = new List<Artifact> ();
        if (Artifacts != null && Artifacts.Count > 0)
        {
            foreach (Artifact artTemp in new List<Artifact>(Artifacts.Values))
            {
                if (IsArtifactsFitsRace(artTemp))
                {
                    validArtifacts.Add(artTemp);
                }
            }
        }
        else
        {
            Debug.Log("No artifacts foudn for player!");
        }

        return validArtifacts;
	}

    /// <summary>
    /// Swaps the artifacts of two UI slots: pretendentOne, from the second slot, goes to the first,
    /// and pretendentTwo, from the first, goes to the second. A swap is allowed within one slot
    /// type, or when each moving artifact goes to the backpack or to its working slot. Both
    /// positions are emptied, the second artifact is placed without saving, then the first, falling
    /// back to any position of the first slot with forced. On failure both are written back to
    /// their original positions.
    /// </summary>
    public bool SwitchArtifactSlots(ArtifactItemSlot firstSlot, ArtifactItemSlot secondSlot)
    {
        ArtifactSlot firstArtifactSlot = firstSlot.artifactSlot;
        int firstArtifactSlotPos = firstSlot.artifactSlotPos;
        ArtifactSlot secondArtifactSlot = secondSlot.artifactSlot;
        int secondArtifactSlotPos = secondSlot.artifactSlotPos;
        Artifact pretendentOne = GetArtifactInSlot(secondArtifactSlot, secondArtifactSlotPos);
        Artifact pretendentTwo = GetArtifactInSlot(firstArtifactSlot, firstArtifactSlotPos);
        bool success = false;
        if (firstArtifactSlot == secondArtifactSlot ||
            (pretendentTwo != null && firstArtifactSlot == ArtifactSlot.None && secondArtifactSlot == pretendentTwo.GetWorkingSlot()) ||
            (pretendentOne != null && secondArtifactSlot == ArtifactSlot.None && firstArtifactSlot == pretendentOne.GetWorkingSlot()) ||
            (pretendentTwo != null && pretendentOne == null && secondArtifactSlot == ArtifactSlot.None) ||
            (pretendentOne != null && pretendentTwo == null && firstArtifactSlot == ArtifactSlot.None) ||
            (pretendentTwo != null && pretendentOne == null && secondArtifactSlot == pretendentTwo.GetWorkingSlot()) ||
            (pretendentOne != null && pretendentTwo == null && firstArtifactSlot == pretendentOne.GetWorkingSlot()))
        {
            if (pretendentOne != null)
            {
                ClearPositionForArtifact(pretendentOne, false);
            }
            if (pretendentTwo != null)
            {
                ClearPositionForArtifact(pretendentTwo, false);
            }
            // With save off, the UI refresh and soft save happen only once, in the second move.
            if (pretendentTwo == null || MoveArtifactToSlotPos(pretendentTwo, secondArtifactSlot, secondArtifactSlotPos, false, false))
            {
                if (pretendentOne != null)
                {
                    if (MoveArtifactToSlotPos(pretendentOne, firstArtifactSlot, firstArtifactSlotPos, false))
                    {
                        Debug.Log("Exchange was succesfullll!");
                        success = true;
                    }
                    else
                    {
                        Debug.LogWarning("Exchange was unsuccesfullll #1!");
                        if (MoveArtifactToSlot(pretendentOne, firstArtifactSlot, true))
                        {
                            Debug.Log("Exchange was succesfullll!");
                            success = true;
                        }
                        else
                        {
                            Debug.LogWarning("Exchange was unsuccesfullll #2!");
                        }
                    }
                }
                else
                {
                    Debug.Log("Exchange was succesfullll4!");
                    success = true;
                }
            }
            else
            {
                Debug.LogWarning("Exchange was unsuccesfullll #3");
            }
            if (!success)
            {
                SetArtifactAtSlot(firstArtifactSlot, firstArtifactSlotPos, pretendentTwo);
                SetArtifactAtSlot(secondArtifactSlot, secondArtifactSlotPos, pretendentOne);
                Debug.LogWarning("Nichego ne poluchilosj, vernuli arti na svoi mesta!");
            }
        }
        else
        {
            Debug.Log("Slots not match:" + firstArtifactSlot + secondArtifactSlot);
        }
        return success;
    }

    /// <summary>
    /// Resets each working artifact's check time at game start, so CheckBrokenArtifacts measures
    /// wear from this point.
    /// </summary>
    public void OnGameStart()
    {
        foreach (var artifact in GetWorkingArtifacts())
        {
            artifact.DurabilityChecked();
        }
    }
}
