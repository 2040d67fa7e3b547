/*
 * Builds, once per process, a fixed table of per-level spawn settings and lets callers look one up
 * by level name. A static constructor fills the public Waves list with 51 WaveConfig objects:
 * level01–level24, nature01–nature24 and demo01–demo03. Each object carries lists of wave and
 * trigger objects, and their monster kinds mostly come from the private MonsterKind aliases
 * declared at the top. GetConfig scans that list in order and returns the first stored instance
 * whose LevelName matches, or null. The table is built before the first use of any static member,
 * so no setup call is needed. SpellWaveConfig is a separate factory that does not touch the table.
 */
using System.Collections.Generic;

/// <summary>
/// A static class cannot be instantiated, and its only state is the Waves list, which every caller
/// in the process shares. GetConfig returns the WaveConfig object stored in that list, not a new
/// one. A caller that edits the returned config or its inner lists therefore changes what every
/// later GetConfig call for that level returns, for as long as the process runs.
/// </summary>
public static class WavesSetup
{
    /// <summary>
    /// These are private compile-time aliases for MonsterKind members, in three groups of seven.
    /// Because they are const, every use in the table is fixed at compile time, and re-pointing an
    /// alias changes every entry that names it at once. Expressions such as Archer1+100 use C#
    /// enum-plus-integer addition. The result is still a MonsterKind whose underlying value is the
    /// aliased member's value plus 100, also computed at compile time. Re-pointing Archer1
    /// therefore also moves every Archer1+100. C# does not require that sum to equal a named
    /// member.
    /// </summary>
    const MonsterKind Bear1   = MonsterKind.Mastadont;
    /// <summary>
    /// Archer1 is used plain in level01–level06, level08–level11, nature08, demo01 and demo02. It
    /// is used as Archer1+100 in level07, level13, level24, nature21 (on both sides), demo01 and
    /// demo02. Both the plain and the offset forms follow this one alias.
    /// </summary>
    const MonsterKind Archer1 = MonsterKind.ElfArcher;
    /// <summary>
    /// Ant1 is used plain in level01–level03, level06, level19, demo01 and demo02. It is used as
    /// Ant1+100 in level06, level12 (as a timed Wave), level14, level18, level24, nature20,
    /// nature21, demo01, and on the human side of nature12 and demo03. In level06 and demo01, the
    /// plain and offset forms sit in the same config.
    /// </summary>
    const MonsterKind Ant1    = MonsterKind.Scorpion;
    /// <summary>
    /// Eagle1 is used plain in most entries from level07 to level23, and in nature08 and nature21.
    /// It is used as Eagle1+100 in level24, nature20, nature21 and the human side of nature12. In
    /// nature20 and nature21, Eagle1+100 is the only main-trigger entry, and it is built without
    /// any curve.
    /// </summary>
    const MonsterKind Eagle1  = MonsterKind.Eagle;
    /// <summary>
    /// Ent1 is used plain in many level entries and in nature08. It is used as Ent1+100 in several
    /// places. In level09 it is a main trigger with no curve. In level12 it is a timed Wave. In
    /// level18 it is a building trigger with two curves, the second ending in -1. It also appears
    /// in level24, nature20, nature21, and on the human side of nature12 and demo03.
    /// </summary>
    const MonsterKind Ent1    = MonsterKind.Ent;
    /// <summary>
    /// Druid1 is only ever used without the +100 offset, in level14 through level19, nature08 and
    /// nature21. In nature21 it appears twice on each side, once with a curve starting at 4 and
    /// once with a curve starting at 5, as two separate objects.
    /// </summary>
    const MonsterKind Druid1  = MonsterKind.Druid;
    /// <summary>
    /// Dragon1 is used only plain and only in building-trigger lists: level24, nature20, and both
    /// sides of nature21. Each time it has a single curve whose first two values equal the highest
    /// first value in its list: 6 in level24 and 5 in the two nature entries.
    /// </summary>
    const MonsterKind Dragon1 = MonsterKind.Dragon;
    
    /// <summary>
    /// This is the second group of seven aliases. It is not confined to nature* entries: level21
    /// and level22 use Saw1, Tank1 and Copter1, and level12's human side uses Cannon1+100 and
    /// Tank1. Girl1 is only used plain, in nature01–nature07, nature09–nature11, nature18 and
    /// demo03. demo03 lists two identical Girl1 main-trigger entries, which are two distinct
    /// objects.
    /// </summary>
    const MonsterKind Girl1   = MonsterKind.RevoGirl;
    /// <summary>
    /// Hammer1 is used plain in nature01–nature03, nature05–nature07, nature09, nature11, nature18,
    /// nature19 and demo03, and as Hammer1+100 in nature23 and nature24. nature02 gives it a timed
    /// Wave whose WaveCurve is the only one in the table with non-zero values. nature07 lists plain
    /// Hammer1 three times in its building triggers, with curves starting at 1, 2 and 3.
    /// </summary>
    const MonsterKind Hammer1 = MonsterKind.Hammer;
    /// <summary>
    /// Saw1 is used plain and as Saw1+100 across many nature entries, and plain in level21 and
    /// level22. nature03 uses it as a timed Wave. nature14 and nature24 list both the plain and the
    /// offset form in the same building-trigger list. That is possible because these lists accept
    /// any number of entries, including repeated kinds.
    /// </summary>
    const MonsterKind Saw1    = MonsterKind.SawMachine;
    /// <summary>
    /// Copter1 is used plain in many nature entries, level21, level22 and demo03. It is used as
    /// Copter1+100 in nature12–nature14, nature23 and nature24. In nature12 and nature14 the offset
    /// form is also the main trigger. nature09 lists plain Copter1 twice in its building triggers
    /// with different curves, and nature24 lists Copter1+100 twice.
    /// </summary>
    const MonsterKind Copter1 = MonsterKind.SteamoCopter;
    /// <summary>
    /// Tank1 is used plain as a main trigger in most nature entries from nature07 on, as well as
    /// level21, level22, and the human side of level12. It is used as Tank1+100 in nature09,
    /// nature14, nature23 and nature24. In nature07 its main-trigger entry has no curve. In demo03
    /// its building trigger has two curves, the second with negative values.
    /// </summary>
    const MonsterKind Tank1   = MonsterKind.SteamTank;
    /// <summary>
    /// Cannon1 is used plain in nature11, nature16, nature17, nature19 and demo03. It is used as
    /// Cannon1+100 in nature12, nature23, nature24 and the human side of level12. nature18 names
    /// MonsterKind.CannonSmall directly, so changing this alias does not affect that entry.
    /// </summary>
    const MonsterKind Cannon1 = MonsterKind.Cannon;
    /// <summary>
    /// Ship1 is used only plain and only in building triggers, in nature14, nature23 and nature24.
    /// Each time its curve starts at the highest first value in its list: 4 in nature14 and 6 in
    /// the other two.
    /// </summary>
    const MonsterKind Ship1   = MonsterKind.Airship;

    /// <summary>
    /// This is the third group of seven aliases, each naming one MonsterKind member. Being private
    /// consts, they affect the table only where an entry names them.
    /// </summary>
    const MonsterKind Mine1    = MonsterKind.WalkingMine;
    const MonsterKind Alien1   = MonsterKind.AlienWithGun;
    const MonsterKind Replic1  = MonsterKind.Interceptor;
    const MonsterKind Ball1    = MonsterKind.DeathBall;
    const MonsterKind Disen1   = MonsterKind.Disenergizer;
    const MonsterKind Controller1 = MonsterKind.MindController;
    const MonsterKind Ufo1 = MonsterKind.Ufo;

    /// <summary>
    /// This field holds the table built by the static constructor: 51 WaveConfig objects in the
    /// order written, with no two sharing a LevelName. It is public and not readonly, so GetConfig
    /// reads whatever list the field holds at the moment of the call. If an entry is added with a
    /// name that already exists, whichever comes first in list order wins. Inside the object
    /// initializers below, "Waves =" assigns the WaveConfig.Waves property, a List&lt;Wave&gt;, not
    /// this field.
    /// </summary>
    public static List<WaveConfig> Waves;

    /// <summary>
    /// GetConfig looks up a level's settings by exact name. For example, GetConfig("nature07")
    /// returns the nature07 entry itself, so changes made to it persist for later lookups. A name
    /// that matches no entry returns null, and callers must handle that. This includes a name with
    /// different case or a trailing space, and a null name.
    /// </summary>
    public static WaveConfig GetConfig(string name)
    {
        // The lookup is a linear scan in list order, costing up to 51 comparisons. level01 matches
        // on the first step, and demo03 only on the last. Order would matter only if two entries
        // shared a name, and none of the listed ones do.
        foreach (var c in Waves)
        {
            // The name text must match exactly, including case, so "Level01" does not find
            // "level01". Returning from inside the loop stops at the first match, and the rest of
            // the list is not examined.
            if (c.LevelName == name)
                return c;
        }
        // This line is reached only when no entry matched, including when the list is empty. "Not
        // found" is reported by returning null rather than by throwing.
        return null;
    }

    /// <summary>
    /// This convenience factory builds a SpellWaveConfig from a spell kind and two float timings.
    /// It neither reads nor changes the Waves table, and each call returns a new object. The method
    /// shares its name with the type it returns. In the return type and after "new", C# resolves
    /// that name as the type, so the body does not call itself.
    /// </summary>
    public static SpellWaveConfig SpellWaveConfig(SpellKind spellKind, float startTime, float interval)
    {
        // The arguments are forwarded in the same order, with no checks here. Zero or negative
        // times and intervals reach the constructor unchanged.
        return new SpellWaveConfig(spellKind, startTime, interval);
    }

    /// <summary>
    /// The runtime runs this static constructor exactly once, before the first access to any static
    /// member of WavesSetup, so Waves is filled before GetConfig's first scan. If any constructor
    /// or Add call in the table throws, the runtime raises a TypeInitializationException. Every
    /// later use of WavesSetup in that process then fails the same way. An edit that breaks one
    /// entry therefore breaks lookups for every level.
    /// </summary>
    static WavesSetup()
    {
        // Every entry sets LevelName and ComputerMainTriggerWaves; level24's is an empty list. The
        // other lists are set only where an entry needs them. Some entries assign an empty list
        // instead of leaving the property out: Waves in level06, level09 and nature06, and Spells
        // in level08 and nature08. Code reading these configs can therefore meet both an empty
        // list and an unset property. The braces after each "new ...(...)" are collection
        // initializers: each listed curve goes to that object's Add method in the order written.
        // Entries without braces, such as Tank1 in nature07, get no curves.
        Waves = new List<WaveConfig>()
        {
            new WaveConfig()
            {
                // In each entry, monster kinds come from the aliases above, except in level15
                // (EntSmall) and nature18 (CannonSmall), which name MonsterKind directly. Every
                // Wave and Computer* entry passes Player.Computer, and every Human* entry passes
                // Player.Human. nature21 repeats its ten building-trigger entries on both sides
                // with identical arguments. Some arguments are negative: the -20 spell values in
                // level12 and demo01, and the second curves of level18's Ent1+100 entry and
                // demo03's Tank1 and Cannon1 entries.
                LevelName = "level01",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Archer1, 0.95f, 0.2f, 3, 5, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 2, 1) },
                    new ComputerMainTriggerWave(Ant1, 1f, 0.15f, 4, 5, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 3, 1) },
                }
            },
            new WaveConfig()
            {
                LevelName = "level02",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Archer1, 0.9f, 0.1f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(2, 5, 0, 2, 1) },
                    new ComputerMainTriggerWave(Ant1, 0.95f, 0.1f, 6, 1, 1, Player.Computer) { new CMTriggerCurve(2, 5, 0, 2, 1) },
                }
            },
            new WaveConfig()
            {
                LevelName = "level03",
                Waves = new List<Wave>()
                {
                    new Wave(Bear1, Player.Computer, 20, 10, 10, 1, 20) { new WaveCurve(0, 0, 0, 0, 0) },
                },
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Archer1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 1) },
                    new ComputerMainTriggerWave(Ant1, 0.9f, 0.1f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 0.5f) },
                }
            },
            new WaveConfig()
            {
                LevelName = "level04",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Archer1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 1, 1) },
                    new ComputerMainTriggerWave(Bear1, 0.5f, 0.15f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(0, 0, 0, 0, 0) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 1, 1) },
                    new ComputerBuildingTriggerWave(Bear1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 2, 0.5f) },
                },
                ComputerBuildingTriggerSpells = new List<ComputerBuildingTriggerSpells>()
                {
                    new ComputerBuildingTriggerSpells(SpellKind.Tornado, 1, Player.Computer) { new CBTriggerSpellCurve(1, 3, 10) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level05",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Archer1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 1, 1) },
                    new ComputerMainTriggerWave(Bear1, 0.5f, 0.15f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(0, 0, 0, 0, 0) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 1, 1) },
                    new ComputerBuildingTriggerWave(Bear1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 2, 0.5f) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level06",
                Waves = new List<Wave>(),
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Ant1, 0.95f, 0.25f, 9, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 1, 1) },
                    new ComputerMainTriggerWave(Bear1, 0.7f, 0.15f, 6, 1, 1, Player.Computer) { new CMTriggerCurve(2, 6, 0, 0, 1) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Ant1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 2) },
                    new ComputerBuildingTriggerWave(Archer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 2) },
                    new ComputerBuildingTriggerWave(Bear1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 1) },
                    new ComputerBuildingTriggerWave(Ant1+100,0, 0, Player.Computer) { new CBTriggerCurve(2, 3, 25, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level07",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.25f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 5, 1) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.25f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1+100, 0, 0, Player.Computer) { new CBTriggerCurve(2, 4, 1, 1) },
                    new ComputerBuildingTriggerWave(Bear1+100,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 0, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level08",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.25f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                Spells = new List<SpellWaveConfig>(),
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level09",
                Waves = new List<Wave>(),
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Ent1+100, 0.4f, 0, 1, 0, 1, Player.Computer),
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 1) },
                    new ComputerBuildingTriggerWave(Bear1,   0, 1, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level10",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 1) },
                    new ComputerBuildingTriggerWave(Bear1,   0, 1, Player.Computer) { new CBTriggerCurve(1, 5, 2, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level11",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 1, 1) },
                    new ComputerBuildingTriggerWave(Bear1,   0, 1, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                    new ComputerBuildingTriggerWave(Eagle1,   0, 1, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level12",
                Waves = new List<Wave>()
                {
                    new Wave(Ant1+100, Player.Computer,  60,  1, 20,  3,   0),
                    new Wave(Bear1+100, Player.Computer, 120, 1, 20,  3,   0),
                    new Wave(Ent1+100, Player.Computer,  180, 1, 20,  3,  0)
                },
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Eagle1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 2) },
                    new ComputerBuildingTriggerWave(Ent1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
                HumanBuildingTriggerWaves = new List<HumanBuildingTriggerWave>()
                {
                    new HumanBuildingTriggerWave(Cannon1+100, 0, 0, Player.Human) { new CBTriggerCurve(1, 2, 2, 2) },
                    new HumanBuildingTriggerWave(Tank1, 0, 0, Player.Human) { new CBTriggerCurve(1, 3, 2, 2) },
                },
                ComputerMainTriggerSpells = new List<ComputerMainTriggerSpells>()
                {
                    new ComputerMainTriggerSpells(SpellKind.Earthquake, -20, 0.9f, 0.25f, 3, Player.Computer),
                },
            },
            new WaveConfig()
            {
                LevelName = "level13",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Eagle1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 2) },
                    new ComputerBuildingTriggerWave(Archer1+100,   0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level14",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Druid1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Eagle1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 2) },
                    new ComputerBuildingTriggerWave(Druid1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 1, 1) },
                    new ComputerBuildingTriggerWave(Ant1+100,   0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 1, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level15",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(MonsterKind.EntSmall, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 1) },
                    new ComputerBuildingTriggerWave(Druid1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level16",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Druid1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Eagle1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 2) },
                    new ComputerBuildingTriggerWave(Ent1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level17",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Druid1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 1) },
                    new ComputerBuildingTriggerWave(Ent1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level18",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Druid1, 0, 0, Player.Computer) { new CBTriggerCurve(3, 4, 4, 1) },
                    new ComputerBuildingTriggerWave(Ent1+100, 0, 0, Player.Computer) { new CBTriggerCurve(3, 4, 2, 1), new CBTriggerCurve(4, 4, 2, -1) },
                    new ComputerBuildingTriggerWave(Ant1+100,   0, 0, Player.Computer) { new CBTriggerCurve(2, 4, 2, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level19",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 1) },
                    new ComputerMainTriggerWave(Druid1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Eagle1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 1) },
                    new ComputerBuildingTriggerWave(Ant1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level20",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 1) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Eagle1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 1) },
                    new ComputerBuildingTriggerWave(Bear1+100,   0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 10, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level21",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Saw1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Saw1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 2) },
                    new ComputerBuildingTriggerWave(Copter1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level22",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Saw1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Saw1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 2) },
                    new ComputerBuildingTriggerWave(Copter1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level23",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Eagle1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 2) },
                    new ComputerBuildingTriggerWave(Ent1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "level24",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>(),
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1+100, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 0, 1) },
                    new ComputerBuildingTriggerWave(Eagle1+100,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 0, 1) },
                    new ComputerBuildingTriggerWave(Ant1+100,   0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 0, 1) },
                    new ComputerBuildingTriggerWave(Bear1+100,   0, 0, Player.Computer) { new CBTriggerCurve(4, 4, 0, 1) },
                    new ComputerBuildingTriggerWave(Ent1+100,   0, 0, Player.Computer) { new CBTriggerCurve(5, 5, 0, 1) },
                    new ComputerBuildingTriggerWave(Dragon1,   0, 0, Player.Computer) { new CBTriggerCurve(6, 6, 0, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature01",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Girl1, 0.95f, 0.2f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 2, 1) },
                    new ComputerMainTriggerWave(Hammer1, 1f, 0.15f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 3, 1) },
                }
            },
            new WaveConfig()
            {
                LevelName = "nature02",
                Waves = new List<Wave>()
                {
                    new Wave(Hammer1, Player.Computer, 30, 10, 10, 2, 10) { new WaveCurve(6, 10, 0, 1, 4) },
                },   
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Girl1, 0.8f, 0.2f, 5, 1, 0, Player.Computer) { new CMTriggerCurve(2, 5, 0, 2, 1) },
                    new ComputerMainTriggerWave(Hammer1, 0.95f, 0.2f, 5, 1, 0, Player.Computer) { new CMTriggerCurve(2, 5, 0, 2, 1) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 5, 1) },
                    new ComputerBuildingTriggerWave(Copter1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 15, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature03",
                Waves = new List<Wave>()
                {
                    new Wave(Saw1, Player.Computer, 30, 10, 10, 1, 60) { new WaveCurve(0, 0, 0, 0, 0) },
                },   
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Girl1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 1) },
                    new ComputerMainTriggerWave(Hammer1, 0.9f, 0.1f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 5, 1) },
                    new ComputerBuildingTriggerWave(Copter1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 0, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature04",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Girl1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 1, 1) },
                    new ComputerMainTriggerWave(Saw1, 0.5f, 0.15f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(0, 0, 0, 0, 0) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Girl1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 1, 1) },
                    new ComputerBuildingTriggerWave(Saw1+100,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 0, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature05",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Girl1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 1, 1) },
                    new ComputerMainTriggerWave(Saw1, 0.5f, 0.15f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(0, 0, 0, 0, 0) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 1, 1) },
                    new ComputerBuildingTriggerWave(Girl1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 1, 1) },
                    new ComputerBuildingTriggerWave(Copter1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 5, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature06",
                Waves = new List<Wave>(),
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Hammer1, 0.95f, 0.15f, 9, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 1, 1) },
                    new ComputerMainTriggerWave(Saw1, 0.7f, 0.15f, 6, 1, 1, Player.Computer) { new CMTriggerCurve(2, 6, 0, 0, 1) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 2) },
                    new ComputerBuildingTriggerWave(Girl1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 2) },
                    new ComputerBuildingTriggerWave(Copter1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature07",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1, 0.95f, 0.25f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 5, 1) },
                    new ComputerMainTriggerWave(Tank1, 0.5f, 0.15f, 3, 1, 1, Player.Computer),
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 2, 10) },
                    new ComputerBuildingTriggerWave(Girl1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 2, 10) },
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 2, 10) },
                    new ComputerBuildingTriggerWave(Girl1,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 2, 10) },
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 2, 10) },
                    new ComputerBuildingTriggerWave(Girl1,   0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 2, 10) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature08",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Ent1, 0.8f, 0.25f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                Spells = new List<SpellWaveConfig>(),
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1,  0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 1) },
                    new ComputerBuildingTriggerWave(Eagle1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 1) },
                    new ComputerBuildingTriggerWave(Druid1,   0, 0, Player.Computer) { new CBTriggerCurve(2, 3, 2, 1) },
                    new ComputerBuildingTriggerWave(Ent1,   0, 0, Player.Computer) { new CBTriggerCurve(2, 3, 2, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature09",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 2, 1) },
                    new ComputerBuildingTriggerWave(Girl1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 2) },
                    new ComputerBuildingTriggerWave(Copter1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 10, 2) },
                    new ComputerBuildingTriggerWave(Tank1+100,   0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 0, 1) },
                    new ComputerBuildingTriggerWave(Copter1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 5, 5, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature10",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Girl1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 1) },
                    new ComputerBuildingTriggerWave(Saw1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 5, 5, 1) },
                    new ComputerBuildingTriggerWave(Copter1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 5, 5, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature11",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Tank1, 0.9f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Girl1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 1, 1) },
                    new ComputerBuildingTriggerWave(Hammer1,   0, 0, Player.Computer) { new CBTriggerCurve(2, 4, 1, 1) },
                    new ComputerBuildingTriggerWave(Cannon1,   0, 1, Player.Computer) { new CBTriggerCurve(1, 2, 5, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature12",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1+100, 0.95f, 0.25f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Copter1+100, 0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 2, 2) },
                    new ComputerBuildingTriggerWave(Cannon1+100,   0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 10, 2) },
                    new ComputerBuildingTriggerWave(Saw1+100,   0, 0, Player.Computer) { new CBTriggerCurve(1, 2, 10, 1) },
                },
                HumanBuildingTriggerWaves = new List<HumanBuildingTriggerWave>()
                {
                    new HumanBuildingTriggerWave(Bear1+100, 0, 0, Player.Human) { new CBTriggerCurve(3, 3, 5, 2) },
                    new HumanBuildingTriggerWave(Ent1+100, 0, 0, Player.Human) { new CBTriggerCurve(2, 2, 10, 2) },
                    new HumanBuildingTriggerWave(Ant1+100, 0, 0, Player.Human) { new CBTriggerCurve(1, 1, 5, 4) },
                    new HumanBuildingTriggerWave(Eagle1+100, 0, 0, Player.Human) { new CBTriggerCurve(2, 2, 10, 4) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature13",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Copter1+100, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 5, 1) },
                    new ComputerBuildingTriggerWave(Saw1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 5, 5, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature14",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1+100, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Saw1+100, 0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 2, 1) },
                    new ComputerBuildingTriggerWave(Saw1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 2, 10) },
                    new ComputerBuildingTriggerWave(Tank1+100,   0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 0, 1) },
                    new ComputerBuildingTriggerWave(Ship1,   0, 0, Player.Computer) { new CBTriggerCurve(4, 4, 0, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature15",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 4) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 2, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Saw1+100,   0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 35, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature16",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Cannon1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Copter1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 1) },
                    new ComputerBuildingTriggerWave(Tank1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 2, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature17",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Cannon1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 1) },
                    new ComputerBuildingTriggerWave(Tank1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature18",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 1, 15) },
                    new ComputerBuildingTriggerWave(Girl1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 1, 15) },
                    new ComputerBuildingTriggerWave(Saw1, 0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 4, 10) },
                    new ComputerBuildingTriggerWave(MonsterKind.CannonSmall, 0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 5, 5) },
                    new ComputerBuildingTriggerWave(Tank1, 0, 0, Player.Computer) { new CBTriggerCurve(4, 4, 4, 5) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature19",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Copter1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 1) },
                    new ComputerMainTriggerWave(Cannon1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Copter1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 1) },
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature20",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1+100, 0.3f, 0, 1, 0, 1, Player.Computer),
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Ant1+100, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 0, 1) },
                    new ComputerBuildingTriggerWave(Eagle1+100,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 0, 1) },
                    new ComputerBuildingTriggerWave(Bear1+100,   0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 0, 1) },
                    new ComputerBuildingTriggerWave(Ent1+100,   0, 0, Player.Computer) { new CBTriggerCurve(4, 4, 0, 1) },
                    new ComputerBuildingTriggerWave(Dragon1,   0, 0, Player.Computer) { new CBTriggerCurve(5, 5, 0, 1) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature21",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Eagle1+100, 0.3f, 0, 1, 0, 1, Player.Computer),
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Ant1+100, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 0, 1) },
                    new ComputerBuildingTriggerWave(Archer1+100, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 3, 5) },
                    new ComputerBuildingTriggerWave(Eagle1+100,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 0, 1) },
                    new ComputerBuildingTriggerWave(Bear1,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 5, 3) },
                    new ComputerBuildingTriggerWave(Bear1+100,   0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 0, 1) },
                    new ComputerBuildingTriggerWave(Eagle1,   0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 5, 3) },
                    new ComputerBuildingTriggerWave(Ent1+100,   0, 0, Player.Computer) { new CBTriggerCurve(4, 4, 0, 1) },
                    new ComputerBuildingTriggerWave(Druid1,   0, 0, Player.Computer) { new CBTriggerCurve(4, 4, 5, 3) },
                    new ComputerBuildingTriggerWave(Dragon1,   0, 0, Player.Computer) { new CBTriggerCurve(5, 5, 0, 1) },
                    new ComputerBuildingTriggerWave(Druid1,   0, 0, Player.Computer) { new CBTriggerCurve(5, 5, 5, 3) },
                },
                HumanBuildingTriggerWaves = new List<HumanBuildingTriggerWave>()
                {
                    new HumanBuildingTriggerWave(Ant1+100, 0, 0, Player.Human) { new CBTriggerCurve(1, 1, 0, 1) },
                    new HumanBuildingTriggerWave(Archer1+100, 0, 0, Player.Human) { new CBTriggerCurve(1, 1, 3, 5) },
                    new HumanBuildingTriggerWave(Eagle1+100,   0, 0, Player.Human) { new CBTriggerCurve(2, 2, 0, 1) },
                    new HumanBuildingTriggerWave(Bear1,   0, 0, Player.Human) { new CBTriggerCurve(2, 2, 5, 3) },
                    new HumanBuildingTriggerWave(Bear1+100,   0, 0, Player.Human) { new CBTriggerCurve(3, 3, 0, 1) },
                    new HumanBuildingTriggerWave(Eagle1,   0, 0, Player.Human) { new CBTriggerCurve(3, 3, 5, 3) },
                    new HumanBuildingTriggerWave(Ent1+100,   0, 0, Player.Human) { new CBTriggerCurve(4, 4, 0, 1) },
                    new HumanBuildingTriggerWave(Druid1,   0, 0, Player.Human) { new CBTriggerCurve(4, 4, 5, 3) },
                    new HumanBuildingTriggerWave(Dragon1,   0, 0, Player.Human) { new CBTriggerCurve(5, 5, 0, 1) },
                    new HumanBuildingTriggerWave(Druid1,   0, 0, Player.Human) { new CBTriggerCurve(5, 5, 5, 3) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature22",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Saw1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Saw1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 4, 2) },
                    new ComputerBuildingTriggerWave(Copter1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 2, 2) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature23",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Saw1, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Tank1, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Hammer1+100, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 5, 10) },
                    new ComputerBuildingTriggerWave(Copter1+100, 0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 5, 3) },
                    new ComputerBuildingTriggerWave(Saw1+100,   0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 5, 3) },
                    new ComputerBuildingTriggerWave(Cannon1+100,   0, 0, Player.Computer) { new CBTriggerCurve(4, 4, 0, 1) },
                    new ComputerBuildingTriggerWave(Tank1+100,   0, 0, Player.Computer) { new CBTriggerCurve(5, 5, 0, 1) },
                    new ComputerBuildingTriggerWave(Ship1,   0, 0, Player.Computer) { new CBTriggerCurve(6, 6, 5, 3) },
                },
            },
            new WaveConfig()
            {
                LevelName = "nature24",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Saw1+100, 0.95f, 0.15f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 9, 0, 2, 2) },
                    new ComputerMainTriggerWave(Tank1+100, 0.8f, 0.15f, 7, 1, 1, Player.Computer) { new CMTriggerCurve(1, 7, 0, 0, 0.5f) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Hammer1+100, 0, 0, Player.Computer) { new CBTriggerCurve(1, 1, 10, 10) },
                    new ComputerBuildingTriggerWave(Copter1+100, 0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 25, 3) },
                    new ComputerBuildingTriggerWave(Saw1,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 5, 10) },
                    new ComputerBuildingTriggerWave(Saw1+100,   0, 0, Player.Computer) { new CBTriggerCurve(3, 3, 25, 3) },
                    new ComputerBuildingTriggerWave(Copter1,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 15, 3) },
                    new ComputerBuildingTriggerWave(Cannon1+100,   0, 0, Player.Computer) { new CBTriggerCurve(4, 4, 15, 3) },
                    new ComputerBuildingTriggerWave(Hammer1+100,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 10, 5) },
                    new ComputerBuildingTriggerWave(Tank1+100,   0, 0, Player.Computer) { new CBTriggerCurve(5, 5, 15, 3) },
                    new ComputerBuildingTriggerWave(Copter1+100,   0, 0, Player.Computer) { new CBTriggerCurve(2, 2, 20, 3) },
                    new ComputerBuildingTriggerWave(Ship1,   0, 0, Player.Computer) { new CBTriggerCurve(6, 6, 10, 3) },
                },
            },
            new WaveConfig()
            {
                LevelName = "demo01",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Ant1, 0.95f, 0.2f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 1, 1) },
                    new ComputerMainTriggerWave(Archer1, 0.9f, 0.15f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 1, 1) },
                    new ComputerMainTriggerWave(Ant1+100, 0.5f, 0.15f, 1, 1, 1, Player.Computer),
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1+100, 1, 1, Player.Computer),
                },
                ComputerBuildingTriggerSpells = new List<ComputerBuildingTriggerSpells>()
                {
                    new ComputerBuildingTriggerSpells(SpellKind.Tornado, -20, Player.Computer),
                },
            },
            new WaveConfig()
            {
                LevelName = "demo02",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Ant1, 0.95f, 0.2f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 1, 1) },
                    new ComputerMainTriggerWave(Archer1, 1, 0.15f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 1, 1) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Archer1+100, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 1, 1) },
                    new ComputerBuildingTriggerWave(Bear1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 2, 0.5f) },
                },
            },
            new WaveConfig()
            {
                LevelName = "demo03",
                ComputerMainTriggerWaves = new List<ComputerMainTriggerWave>()
                {
                    new ComputerMainTriggerWave(Hammer1, 0.95f, 0.2f, 3, 1, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 1, 1) },
                    new ComputerMainTriggerWave(Girl1, 1, 0.15f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 1, 1) },
                    new ComputerMainTriggerWave(Girl1, 1, 0.15f, 4, 1, 1, Player.Computer) { new CMTriggerCurve(1, 6, 0, 1, 1) },
                },
                HumanBuildingTriggerWaves = new List<HumanBuildingTriggerWave>()
                {
                    new HumanBuildingTriggerWave(Ant1+100, 0, 0, Player.Human) { new CBTriggerCurve(1, 1, 3, 2) },
                    new HumanBuildingTriggerWave(Bear1+100, 0, 0, Player.Human) { new CBTriggerCurve(2, 2, 3, 1) },
                    new HumanBuildingTriggerWave(Ent1+100,   0, 0, Player.Human) { new CBTriggerCurve(3, 3, 3, 1) },
                },
                HumanBuildingTriggerSpells = new List<HumanBuildingTriggerSpells>()
                {
                    new HumanBuildingTriggerSpells(SpellKind.Tornado, 0, Player.Human) { new CBTriggerSpellCurve(1, 1, 0) },
                },
                ComputerBuildingTriggerWaves = new List<ComputerBuildingTriggerWave>()
                {
                    new ComputerBuildingTriggerWave(Hammer1, 0, 0, Player.Computer) { new CBTriggerCurve(1, 4, 2, 1) },
                    new ComputerBuildingTriggerWave(Copter1,   0, 0, Player.Computer) { new CBTriggerCurve(2, 4, 3, 1) },
                    new ComputerBuildingTriggerWave(Saw1,   0, 0, Player.Computer) { new CBTriggerCurve(1, 3, 3, 1) },
                    new ComputerBuildingTriggerWave(Tank1,   0, 0, Player.Computer) { new CBTriggerCurve(2, 3, 3, 1), new CBTriggerCurve(3, 3, -3, -1) },
                    new ComputerBuildingTriggerWave(Cannon1,   0, 0, Player.Computer) { new CBTriggerCurve(2, 3, 3, 1), new CBTriggerCurve(3, 3, -3, -1) },
                },
            },
        };
    }
}
