/*
 * Converts a per-session progress record to and from JSON using the Boomlagoon.JSON object model.
 * The record holds hero, skill, spell, building and backpack values as pint, a map of numbered
 * Artifact objects, and lists of artifact and skill ids. DeserializeJson and SerializeJson walk
 * the same sections in the same order. Enum keys are written as their ToString() names and parsed
 * back with Enum.Parse, and artifact keys are written as numbers. Every pint read or written is
 * bracketed by a PintHelper.PushMemberName/PopMemberName pair, nested one level deeper for each
 * inner map.
 */
using Boomlagoon.JSON;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Each public dictionary is one JSON section whose name equals the field name. A new instance
/// starts with empty dictionaries, so a section missing from the input leaves an empty map, not
/// null.
/// </summary>
public class SessionProgress
{
    public Dictionary<MonsterKind,pint> HeroLevel = new Dictionary<MonsterKind, pint>();
    public Dictionary<MonsterKind,pint> SkillPoints = new Dictionary<MonsterKind, pint>();
    public Dictionary<MonsterKind,pint> Experience = new Dictionary<MonsterKind, pint>();
    public Dictionary<MonsterKind,pint> MonsterLevel = new Dictionary<MonsterKind, pint>();
    public Dictionary<BuildingKind,pint> BuildingLevel = new Dictionary<BuildingKind, pint>();
    public Dictionary<SpellKind,pint> HeroSpellLevel = new Dictionary<SpellKind, pint>();
    /// <summary>
    /// Two-level map from hero kind to skill kind to value. It is serialized as a JSON object of
    /// JSON objects.
    /// </summary>
    public Dictionary<MonsterKind,Dictionary<SkillKind, pint>> HeroSkillLevel = new Dictionary<MonsterKind, Dictionary<SkillKind, pint>>();
    /// <summary>
    /// Keyed by artifact number rather than an enum; in JSON the keys are the decimal strings of
    /// these numbers.
    /// </summary>
    public Dictionary<int,Artifact> Artifacts = new Dictionary<int, Artifact>();
    /// <summary>
    /// Lists are expected to hold keys of Artifacts, per hero and slot. Neither method checks that
    /// those keys actually exist.
    /// </summary>
    public Dictionary<MonsterKind,Dictionary<ArtifactSlot,List<int>>> EquippedArtifacts = new Dictionary<MonsterKind, Dictionary<ArtifactSlot, List<int>>>();
    /// <summary>
    /// Per hero, a list of plain int ids stored as a JSON array of numbers.
    /// </summary>
    public Dictionary<MonsterKind,List<int>> SkillsForUpgrade = new Dictionary<MonsterKind, List<int>>();
    /// <summary>
    /// Has no initializer, so it is null on a new instance, and neither Serialize nor Deserialize
    /// reads or writes it.
    /// </summary>
    internal Dictionary<ArtifactKind,int> ArtifactCount;
    public Dictionary<MonsterKind,pint> BackpackSize = new Dictionary<MonsterKind, pint>();
    
    public SessionProgress()
    {
    }

    /// <summary>
    /// Parses text and hands the resulting JsonObject to DeserializeJson, so a null parse result
    /// yields a null SessionProgress.
    /// </summary>
    public static SessionProgress Deserialize(string s)
    {
        return DeserializeJson( JsonObject.Parse(s) );
    }

    /// <summary>
    /// Builds a SessionProgress section by section. Absent sections keep the constructor's empty
    /// dictionaries, present ones replace them wholesale. Keys that fail to parse are logged and
    /// mapped to the enum's None (or 0 for artifacts) instead of aborting the load.
    /// </summary>
    public static SessionProgress DeserializeJson(JsonObject source)
    {
        // A null source gives null rather than an empty record, so callers must null-check.
        if( source == null ) return null;
        SessionProgress result = new SessionProgress();
        // GetObject yields null when the section is absent, which the check below treats as "keep
        // the default".
        var heroLevelJson = source.GetObject("HeroLevel");
        if( heroLevelJson != null )
        {
            result.HeroLevel = new Dictionary<MonsterKind, pint>();
            foreach( var kv in heroLevelJson )
            {
                // None is the fallback key whenever the decoded name is empty or Enum.Parse
                // throws.
                MonsterKind k = MonsterKind.None;
                try
                {
                    // The key text is passed through Utils.DecodeEncodedNonAsciiCharacters before
                    // parsing; an empty result skips parsing entirely.
                    string s = Utils.DecodeEncodedNonAsciiCharacters(kv.Key);
                    if( s != string.Empty )
                    {
                        // Enum.Parse is case-sensitive and also accepts numeric strings: "Dragon"
                        // must match a member name exactly, while "7" yields the value 7 even if
                        // no member has it. A key that matches neither throws, and that exception
                        // is caught below.
                        k = (MonsterKind) Enum.Parse(typeof(MonsterKind), s );
                    }
                }catch(Exception e)
                {
                    // The exception is only logged; the loop continues with k still None.
                    Debug.LogError("Enum parse error "+e);
                }
                // The key name is pushed before pint.Parse and popped right after, so the parse
                // runs with this entry's name on top of PintHelper's stack.
                PintHelper.PushMemberName(k.ToString());
                pint v = pint.Parse(kv.Value.Obj);
                PintHelper.PopMemberName();
                // Dictionary.Add throws if a second entry maps to the same key. For example, two
                // unparsable names in one section both become None, and the second Add throws.
                result.HeroLevel.Add( k, v );
            }
        }
        var skillPointsJson = source.GetObject("SkillPoints");
        if( skillPointsJson != null )
        {
            result.SkillPoints = new Dictionary<MonsterKind, pint>();
            foreach( var kv in skillPointsJson )
            {
                MonsterKind k = MonsterKind.None;
                try
                {
                    string s = Utils.DecodeEncodedNonAsciiCharacters(kv.Key);
                    if( s != string.Empty )
                    {
                        k = (MonsterKind) Enum.Parse(typeof(MonsterKind), s );
                    }
                }catch(Exception e)
                {
                    Debug.LogError("Enum parse error "+e);
                }
                PintHelper.PushMemberName(k.ToString());
                pint v = pint.Parse(kv.Value.Obj);
                PintHelper.PopMemberName();
                result.SkillPoints.Add( k, v );
            }
        }
        var experienceJson = source.GetObject("Experience");
        if( experienceJson != null )
        {
            result.Experience = new Dictionary<MonsterKind, pint>();
            foreach( var kv in experienceJson )
            {
                MonsterKind k = MonsterKind.None;
                try
                {
                    string s = Utils.DecodeEncodedNonAsciiCharacters(kv.Key);
                    if( s != string.Empty )
                    {
                        k = (MonsterKind) Enum.Parse(typeof(MonsterKind), s );
                    }
                }catch(Exception e)
                {
                    Debug.LogError("Enum parse error "+e);
                }
                PintHelper.PushMemberName(k.ToString());
                pint v = pint.Parse(kv.Value.Obj);
                PintHelper.PopMemberName();
                result.Experience.Add( k, v );
            }
        }
        var monsterLevelJson = source.GetObject("MonsterLevel");
        if( monsterLevelJson != null )
        {
            result.MonsterLevel = new Dictionary<MonsterKind, pint>();
            foreach( var kv in monsterLevelJson )
            {
                MonsterKind k = MonsterKind.None;
                try
                {
                    string s = Utils.DecodeEncodedNonAsciiCharacters(kv.Key);
                    if( s != string.Empty )
                    {
                        k = (MonsterKind) Enum.Parse(typeof(MonsterKind), s );
                    }
                }catch(Exception e)
                {
                    Debug.LogError("Enum parse error "+e);
                }
                PintHelper.PushMemberName(k.ToString());
                pint v = pint.Parse(kv.Value.Obj);
                PintHelper.PopMemberName();
                result.MonsterLevel.Add( k, v );
            }
        }
        var buildingLevelJson = source.GetObject("BuildingLevel");
        if( buildingLevelJson != null )
        {
            result.BuildingLevel = new Dictionary<BuildingKind, pint>();
            foreach( var kv in buildingLevelJson )
            {
                // Same decode-and-parse pattern as the MonsterKind sections, with
                // BuildingKind.None as the fallback.
                BuildingKind k = BuildingKind.None;
                try
                {
                    string s = Utils.DecodeEncodedNonAsciiCharacters(kv.Key);
                    if( s != string.Empty )
                    {
                        k = (BuildingKind) Enum.Parse(typeof(BuildingKind), s );
                    }
                }catch(Exception e)
                {
                    Debug.LogError("Enum parse error "+e);
                }
                PintHelper.PushMemberName(k.ToString());
                pint v = pint.Parse(kv.Value.Obj);
                PintHelper.PopMemberName();
                result.BuildingLevel.Add( k, v );
            }
        }
        var heroSpellLevelJson = source.GetObject("HeroSpellLevel");
        if( heroSpellLevelJson != null )
        {
            result.HeroSpellLevel = new Dictionary<SpellKind, pint>();
            foreach( var kv in heroSpellLevelJson )
            {
                // SpellKind.None is the fallback when the spell name cannot be parsed.
                SpellKind k = SpellKind.None;
                try
                {
                    string s = Utils.DecodeEncodedNonAsciiCharacters(kv.Key);
                    if( s != string.Empty )
                    {
                        k = (SpellKind) Enum.Parse(typeof(SpellKind), s );
                    }
                }catch(Exception e)
                {
                    Debug.LogError("Enum parse error "+e);
                }
                PintHelper.PushMemberName(k.ToString());
                pint v = pint.Parse(kv.Value.Obj);
                PintHelper.PopMemberName();
                result.HeroSpellLevel.Add( k, v );
            }
        }
        var heroSkillLevelJson = source.GetObject("HeroSkillLevel");
        if( heroSkillLevelJson != null )
        {
            result.HeroSkillLevel = new Dictionary<MonsterKind, Dictionary<SkillKind, pint>>();
            foreach( var kv in heroSkillLevelJson )
            {
                // The outer hero key stays pushed for the whole inner loop. Each skill entry
                // pushes its own name on top of it, giving a two-deep stack while each pint is
                // parsed.
                MonsterKind k = MonsterKind.None;
                try
                {
                    string s = Utils.DecodeEncodedNonAsciiCharacters(kv.Key);
                    if( s != string.Empty )
                    {
                        k = (MonsterKind) Enum.Parse(typeof(MonsterKind), s );
                    }
                }catch(Exception e)
                {
                    Debug.LogError("Enum parse error "+e);
                }
                PintHelper.PushMemberName(k.ToString());
                // A fresh inner map is built per hero, so duplicate skill keys only collide within
                // one hero.
                Dictionary<SkillKind,pint> skills = new Dictionary<SkillKind, pint>();
                foreach( var kv1 in kv.Value.Obj )
                {
                    SkillKind k1 = SkillKind.None;
                    try
                    {
                        string s = Utils.DecodeEncodedNonAsciiCharacters(kv1.Key);
                        if( s != string.Empty )
                        {
                            k1 = (SkillKind) Enum.Parse(typeof(SkillKind), s );
                        }
                    }catch(Exception e)
                    {
                        Debug.LogError("Enum parse error "+e);
                    }
                    PintHelper.PushMemberName(k1.ToString());
                    pint v1 = pint.Parse(kv1.Value.Obj);
                    PintHelper.PopMemberName();
                    skills.Add( k1, v1 );
                }
                // Pops the hero name pushed above, after all inner pops, keeping the stack
                // balanced before the next hero.
                PintHelper.PopMemberName();
                result.HeroSkillLevel.Add( k, skills );
            }
        }
        var artifactsJson = source.GetObject("Artifacts");
        if( artifactsJson != null )
        {
            result.Artifacts = new Dictionary<int, Artifact>();
            foreach( var kv in artifactsJson )
            {
                // Int32.TryParse sets k to 0 on failure, so unparsable keys all land on 0.
                int k = 0;
                // Leading '+' characters are trimmed first: "++12" becomes "12" and gives 12,
                // while "x5" fails and gives 0.
                Int32.TryParse(kv.Key.TrimStart(new char[]{'+'}),out k);
                PintHelper.PushMemberName(k.ToString());
                // Artifact.DeserializeJson receives the entry's object. Whatever it returns, null
                // included, is stored under k.
                Artifact v = Artifact.DeserializeJson(kv.Value.Obj);
                PintHelper.PopMemberName();
                result.Artifacts.Add( k, v );
            }
        }
        var equippedArtifactsJson = source.GetObject("EquippedArtifacts");
        if( equippedArtifactsJson != null )
        {
            result.EquippedArtifacts = new Dictionary<MonsterKind, Dictionary<ArtifactSlot, List<int>>>();
            foreach( var kv in equippedArtifactsJson )
            {
                MonsterKind k = MonsterKind.None;
                try
                {
                    string s = Utils.DecodeEncodedNonAsciiCharacters(kv.Key);
                    if( s != string.Empty )
                    {
                        k = (MonsterKind) Enum.Parse(typeof(MonsterKind), s );
                    }
                }catch(Exception e)
                {
                    Debug.LogError("Enum parse error "+e);
                }
                PintHelper.PushMemberName(k.ToString());
                Dictionary<ArtifactSlot,List<int>> slots = new Dictionary<ArtifactSlot, List<int>>();
                // Inner keys are ArtifactSlot names, each holding a JSON array of numeric artifact
                // ids.
                foreach( var kv1 in kv.Value.Obj )
                {
                    ArtifactSlot k1 = ArtifactSlot.None;
                    try
                    {
                        string s = Utils.DecodeEncodedNonAsciiCharacters(kv1.Key);
                        if( s != string.Empty )
                        {
                            k1 = (ArtifactSlot) Enum.Parse(typeof(ArtifactSlot), s );
                        }
                    }catch(Exception e)
                    {
                        Debug.LogError("Enum parse error "+e);
                    }
                    PintHelper.PushMemberName(k1.ToString());
                    List<int> v1 = new List<int>();
                    // Each array element is read as a long. The slot name is pushed again around
                    // each element, so it sits twice on the stack during the conversion.
                    foreach( var v2 in kv1.Value.Array )
                    {
                        PintHelper.PushMemberName(k1.ToString());
                        // The long is cast to int without an overflow check (unchecked by
                        // default), so only its low 32 bits survive. For example, 4294967297
                        // becomes 1.
                        int artifactId = (int) v2.Long;
                        PintHelper.PopMemberName();
                        v1.Add(artifactId);
                    }
                    PintHelper.PopMemberName();
                    slots.Add( k1, v1 );
                }
                PintHelper.PopMemberName();
                // The slot map is added only after its push/pop pairs are balanced, so an
                // exception in Add leaves the stack already popped back to empty.
                result.EquippedArtifacts.Add( k, slots );
            }
        }
        var skillsForUpgradeJson = source.GetObject("SkillsForUpgrade");
        if( skillsForUpgradeJson != null )
        {
            result.SkillsForUpgrade = new Dictionary<MonsterKind, List<int>>();
            foreach( var kv in skillsForUpgradeJson )
            {
                MonsterKind k = MonsterKind.None;
                try
                {
                    string s = Utils.DecodeEncodedNonAsciiCharacters(kv.Key);
                    if( s != string.Empty )
                    {
                        k = (MonsterKind) Enum.Parse(typeof(MonsterKind), s );
                    }
                }catch(Exception e)
                {
                    Debug.LogError("Enum parse error "+e);
                }
                PintHelper.PushMemberName(k.ToString());
                List<int> v = new List<int>();
                // The elements are ids read as longs and cast to int in the same way as equipped
                // artifact ids.
                foreach( var v1 in kv.Value.Array )
                {
                    PintHelper.PushMemberName(k.ToString());
                    int skillId = (int) v1.Long;
                    PintHelper.PopMemberName();
                    v.Add(skillId);
                }
                PintHelper.PopMemberName();
                result.SkillsForUpgrade.Add( k, v );
            }
        }
        var backpackSizeJson = source.GetObject("BackpackSize");
        if( backpackSizeJson != null )
        {
            // BackpackSize is read last, matching its position in SerializeJson.
            result.BackpackSize = new Dictionary<MonsterKind, pint>();
            foreach( var kv in backpackSizeJson )
            {
                MonsterKind k = MonsterKind.None;
                try
                {
                    string s = Utils.DecodeEncodedNonAsciiCharacters(kv.Key);
                    if( s != string.Empty )
                    {
                        k = (MonsterKind) Enum.Parse(typeof(MonsterKind), s );
                    }
                }catch(Exception e)
                {
                    Debug.LogError("Enum parse error "+e);
                }
                PintHelper.PushMemberName(k.ToString());
                pint v = pint.Parse(kv.Value.Obj);
                PintHelper.PopMemberName();
                result.BackpackSize.Add( k, v );
            }
        }
        // Fields not covered by any section, such as ArtifactCount, come back in their constructor
        // state.
        return result;
    }

    public string Serialize()
	{
		return "/*json*/"+SerializeJson().ToString();
	}

    /// <summary>
    /// Writes a "_t" type tag and then one section per non-null dictionary, in field order.
    /// DeserializeJson ignores "_t" and reads sections by name, so their order does not affect
    /// loading.
    /// </summary>
    public JsonObject SerializeJson()
    {
        JsonObject output = new JsonObject();
        output.Add("_t","SessionProgress");
        // A null dictionary is omitted from the output. Reading it back then leaves the default
        // empty dictionary, so null becomes empty after a round trip.
        if( this.HeroLevel != null )
        {
            JsonObject heroLevelJson = new JsonObject();
            foreach( var kv in HeroLevel )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                // Keys use the enum's ToString(). An undefined numeric value prints as digits,
                // which Enum.Parse reads back to the same value. The stored value is whatever
                // EncryptForSave returns, computed while the key name is on PintHelper's stack.
                heroLevelJson.Add(kv.Key.ToString(), kv.Value.EncryptForSave());
                PintHelper.PopMemberName();
            }
            output.Add("HeroLevel",heroLevelJson);
        }
        if( this.SkillPoints != null )
        {
            JsonObject skillPointsJson = new JsonObject();
            foreach( var kv in SkillPoints )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                skillPointsJson.Add(kv.Key.ToString(), kv.Value.EncryptForSave());
                PintHelper.PopMemberName();
            }
            output.Add("SkillPoints",skillPointsJson);
        }
        if( this.Experience != null )
        {
            JsonObject experienceJson = new JsonObject();
            foreach( var kv in Experience )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                experienceJson.Add(kv.Key.ToString(), kv.Value.EncryptForSave());
                PintHelper.PopMemberName();
            }
            output.Add("Experience",experienceJson);
        }
        if( this.MonsterLevel != null )
        {
            JsonObject monsterLevelJson = new JsonObject();
            foreach( var kv in MonsterLevel )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                monsterLevelJson.Add(kv.Key.ToString(), kv.Value.EncryptForSave());
                PintHelper.PopMemberName();
            }
            output.Add("MonsterLevel",monsterLevelJson);
        }
        if( this.BuildingLevel != null )
        {
            JsonObject buildingLevelJson = new JsonObject();
            foreach( var kv in BuildingLevel )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                buildingLevelJson.Add(kv.Key.ToString(), kv.Value.EncryptForSave());
                PintHelper.PopMemberName();
            }
            output.Add("BuildingLevel",buildingLevelJson);
        }
        if( this.HeroSpellLevel != null )
        {
            JsonObject heroSpellLevelJson = new JsonObject();
            foreach( var kv in HeroSpellLevel )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                heroSpellLevelJson.Add(kv.Key.ToString(), kv.Value.EncryptForSave());
                PintHelper.PopMemberName();
            }
            output.Add("HeroSpellLevel",heroSpellLevelJson);
        }
        if( this.HeroSkillLevel != null )
        {
            JsonObject heroSkillLevelJson = new JsonObject();
            foreach( var kv in HeroSkillLevel )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                // Builds one inner JSON object per hero. The hero name stays pushed while each
                // skill's EncryptForSave runs under the skill name.
                JsonObject skillsJson = new JsonObject();
                foreach( var kv1 in kv.Value )
                {
                    PintHelper.PushMemberName(kv1.Key.ToString());
                    skillsJson.Add(kv1.Key.ToString(), kv1.Value.EncryptForSave());
                    PintHelper.PopMemberName();
                }
                heroSkillLevelJson.Add(kv.Key.ToString(), skillsJson);
                // The pop comes after the outer Add here, whereas DeserializeJson pops before its
                // Add; both orders leave the stack balanced.
                PintHelper.PopMemberName();
            }
            output.Add("HeroSkillLevel",heroSkillLevelJson);
        }
        if( this.Artifacts != null )
        {
            JsonObject artifactsJson = new JsonObject();
            foreach( var kv in Artifacts )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                // Null artifacts are skipped rather than written, so a null entry disappears on
                // the next load instead of coming back as null.
                if(kv.Value!=null)artifactsJson.Add(kv.Key.ToString(), kv.Value.SerializeJson());
                PintHelper.PopMemberName();
            }
            output.Add("Artifacts",artifactsJson);
        }
        if( this.EquippedArtifacts != null )
        {
            JsonObject equippedArtifactsJson = new JsonObject();
            foreach( var kv in EquippedArtifacts )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                JsonObject slotsJson = new JsonObject();
                foreach( var kv1 in kv.Value )
                {
                    PintHelper.PushMemberName(kv1.Key.ToString());
                    // Ids go into a JSON array as longs; DeserializeJson casts them back to int,
                    // which restores any value that started as an int.
                    JSONArray idsJson = new JSONArray();
                    foreach( var v2 in kv1.Value )
                    {
                        // The elements are plain ints, not pint, so no push/pop pair or
                        // EncryptForSave is needed per element.
                        idsJson.Add((long)v2);
                    }
                    slotsJson.Add(kv1.Key.ToString(), idsJson);
                    PintHelper.PopMemberName();
                }
                equippedArtifactsJson.Add(kv.Key.ToString(), slotsJson);
                PintHelper.PopMemberName();
            }
            output.Add("EquippedArtifacts",equippedArtifactsJson);
        }
        if( this.SkillsForUpgrade != null )
        {
            JsonObject skillsForUpgradeJson = new JsonObject();
            foreach( var kv in SkillsForUpgrade )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                JSONArray idsJson = new JSONArray();
                foreach( var v1 in kv.Value )
                {
                    // Skill ids are widened to long for the JSON array, the inverse of the (int)
                    // cast used on load.
                    idsJson.Add((long)v1);
                }
                skillsForUpgradeJson.Add(kv.Key.ToString(), idsJson);
                PintHelper.PopMemberName();
            }
            output.Add("SkillsForUpgrade",skillsForUpgradeJson);
        }
        if( this.BackpackSize != null )
        {
            JsonObject backpackSizeJson = new JsonObject();
            foreach( var kv in BackpackSize )
            {
                PintHelper.PushMemberName(kv.Key.ToString());
                // Written with the same EncryptForSave call and key naming as HeroLevel, so
                // pint.Parse on load handles it the same way.
                backpackSizeJson.Add(kv.Key.ToString(), kv.Value.EncryptForSave());
                PintHelper.PopMemberName();
            }
            output.Add("BackpackSize",backpackSizeJson);
        }
        return output;
    }
}
