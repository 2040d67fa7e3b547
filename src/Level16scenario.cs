/*
 * Runs a level in which the hero must reach MeetingPoint, after a short intro, before the enemy
 * waves start. StartScenario spawns the hero and starts five coroutines at once. SideScenario and
 * SideScenario2 walk neutral ants, with hidden health bars and AI off, from two spawn nodes to
 * MeetingPoint2; their number depends on the quality level. When the hero arrives, MainScenario
 * starts four parallel AntWave coroutines and Creep1's hostile Ents. LoseCondition and
 * WinCondition end the level after the base class checks.
 */
using System.Collections;
using UnityEngine;

internal class Level16scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node MeetingPoint;
    public Node MeetingPoint2;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node SpawnPoint1;
    public Node SpawnPoint2;
    public Node SpawnPoint3;
    public Node SpawnPoint4;
    public Node Antpoint1;
    public Node Antpoint2;
    public Node Antpoint3;
    public Node Antpoint4;
    public Node CrSpawn1;
    public Node CrSpawn2;
    public Node CrSpawn3;
    public Node CrSpawn4;
    public Node CrSpawn5;
    public Node CrSpawn6;
    public AudioClip helloSound;


    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        // Both side coroutines start before the intro dialog, so their ants are already walking
        // while cinematic mode is on.
        StartCoroutine(SideScenario());
        StartCoroutine(SideScenario2());
        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true, false);
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "hum_mis_16_in_01_vince", 3.5f, null, "start")
        ));
        yield return new WaitForSeconds(0.5f);
        The.ui.SetCinematicMode(false, false);
        The.ui.SetGoal("tut_step_07R_goa_02");
        // The ant waves and the Ents below exist only after the hero comes within 3 of
        // MeetingPoint.
        yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint, 3));
        StartCoroutine(AntWave());
        StartCoroutine(AntWave2());
        StartCoroutine(AntWave3());
        StartCoroutine(AntWave4());
        StartCoroutine(Creep1());
    }

    IEnumerator SideScenario()
    {
        // consts for quality check
        const int level_alpha_count = 0;
        const int level_beta_count = 0;
        const int level_safe_count = 0;
        const int level_hard_count = 2;
        const int level_ultimate_count = 4;
        const int level_extreme_count = 8;

        // spawn small ants
        int[] antDelay = new[] { 1, 1, 3, 1, 5, 1, 1, 0};
        float[] antScale = new[] { 0.15f, 0.2f, 0.15f, 0.15f, 0.2f, 0.15f, 0.2f, 0.15f };
        // Seven entries, one for each value of QualityDetection.GetLevel() from 0 to 6, and the
        // last two both use the extreme count. For example, level 3 gives 2 ants, scaled 0.15 and
        // 0.2, with a 1 second wait after each; levels 0 to 2 give 0, so the loop never runs.
        int[] antCount = new[] { level_alpha_count, level_beta_count, level_safe_count, level_hard_count, level_ultimate_count, level_extreme_count, level_extreme_count};

        var cnt = antCount[QualityDetection.GetLevel()];
        for (int i = 0; i < cnt; i++)
        {
            Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Neutral, MonsterSpawn);
            Ant.SetScale(antScale[i]);
            Ant.healthBar.visible = false;
            // With AI off and movement stopped, SetTargetNode is what sends the ant to
            // MeetingPoint2.
            Ant.ai.Disable();
            Ant.StopMove();
            Ant.SetTargetNode(MeetingPoint2);
            // The wait comes after each spawn. At level 4 the four ants appear 1, 1 and 3 seconds
            // apart, and the coroutine ends 1 second after the last one.
            yield return new WaitForSeconds(antDelay[i]);
        }
    }

    /// <summary>
    /// Same scheme as SideScenario, but the ants start at MonsterSpawn1 and use larger scales of
    /// 0.2 to 0.25.
    /// </summary>
    IEnumerator SideScenario2()
    {
        // consts for quality check
        const int level_alpha_count = 0;
        const int level_beta_count = 0;
        const int level_safe_count = 0;
        const int level_hard_count = 2;
        const int level_ultimate_count = 4;
        const int level_extreme_count = 8;

        // spawn small ants
        int[] antDelay = new[] { 1, 1, 3, 1, 5, 1, 1, 0};
        float[] antScale = new[] { 0.2f, 0.25f, 0.2f, 0.25f, 0.2f, 0.2f, 0.25f, 0.2f };
        int[] antCount = new[] { level_alpha_count, level_beta_count, level_safe_count, level_hard_count, level_ultimate_count, level_extreme_count, level_extreme_count};

        var cnt = antCount[QualityDetection.GetLevel()];
        for (int i = 0; i < cnt; i++)
        {
            Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Neutral, MonsterSpawn1);
            Ant.SetScale(antScale[i]);
            Ant.healthBar.visible = false;
            Ant.ai.Disable();
            Ant.StopMove();
            Ant.SetTargetNode(MeetingPoint2);
            yield return new WaitForSeconds(antDelay[i]);
        }
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        // Both outro lines are spoken by the hero; no extra unit is spawned for the ending.
        yield return DefaultWinCondition();
        PreWin();
        The.ui.SetCinematicMode(true, false);
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "hum_mis_16_ou_01_vince", 2f, null, "end"),
            new DialogConfig(hero, "hum_mis_16_ou_02_vince", 2.5f, null, "end")
        ));
        yield return new WaitForSeconds(1.5f);
        Win();
    }

    /// <summary>
    /// All six Ents are spawned at once, one full-size Ent at CrSpawn3 and five EntSmall on the
    /// other CrSpawn nodes.
    /// </summary>
    IEnumerator Creep1()
    {
        Spawn(MonsterKind.Ent, Player.Computer, CrSpawn3);
        Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn1);
        Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn2);
        Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn4);
        Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn5);
        Spawn(MonsterKind.EntSmall, Player.Computer, CrSpawn6);
        yield break;
    }

    /// <summary>
    /// Spawns four Computer ants one after another at SpawnPoint1, each sent toward HeroSpawn and
    /// invulnerable until it comes within 1 of Antpoint1. The next ant spawns only after the
    /// previous one reaches that point, so an ant that never arrives holds back the rest of this
    /// wave.
    /// </summary>
    IEnumerator AntWave()
    {
        Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
        Ant.SetScale(0.55f);
        Ant.attackable.SetInvul();
        // Scale and cinematic max HP rise together across the four ants: 0.55 with 50, 0.6 with
        // 65, 0.65 with 85 and 0.7 with 100. The spawn order is 50, 65, 100, 85.
        Ant.attackable.SetMaxHpCinematic(50);
        Ant.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint1, 1));
        // Invulnerability is lifted only here, which covers the whole walk from SpawnPoint1 to
        // Antpoint1.
        Ant.attackable.ClearInvul();
        Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
        Ant1.SetScale(0.6f);
        Ant1.attackable.SetInvul();
        Ant1.attackable.SetMaxHpCinematic(65);
        Ant1.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint1, 1));
        Ant1.attackable.ClearInvul();
        Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
        Ant2.SetScale(0.7f);
        Ant2.attackable.SetInvul();
        Ant2.attackable.SetMaxHpCinematic(100);
        Ant2.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint1, 1));
        Ant2.attackable.ClearInvul();
        Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint1);
        Ant3.SetScale(0.65f);
        Ant3.attackable.SetInvul();
        Ant3.attackable.SetMaxHpCinematic(85);
        Ant3.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint1, 1));
        Ant3.attackable.ClearInvul();
        yield break;
    }

    /// <summary>
    /// Same as AntWave, but from SpawnPoint2 with Antpoint2 as the checkpoint.
    /// </summary>
    IEnumerator AntWave2()
    {
        Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
        Ant.SetScale(0.55f);
        Ant.attackable.SetInvul();
        Ant.attackable.SetMaxHpCinematic(50);
        Ant.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint2, 1));
        Ant.attackable.ClearInvul();
        Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
        Ant1.SetScale(0.6f);
        Ant1.attackable.SetInvul();
        Ant1.attackable.SetMaxHpCinematic(65);
        Ant1.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint2, 1));
        Ant1.attackable.ClearInvul();
        Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
        Ant2.SetScale(0.7f);
        Ant2.attackable.SetInvul();
        Ant2.attackable.SetMaxHpCinematic(100);
        Ant2.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint2, 1));
        Ant2.attackable.ClearInvul();
        Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint2);
        Ant3.SetScale(0.65f);
        Ant3.attackable.SetInvul();
        Ant3.attackable.SetMaxHpCinematic(85);
        Ant3.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint2, 1));
        Ant3.attackable.ClearInvul();
        yield break;
    }

    /// <summary>
    /// Same as AntWave, but from SpawnPoint3 with Antpoint3 as the checkpoint; together the four
    /// waves spawn 16 ants.
    /// </summary>
    IEnumerator AntWave3()
    {
        Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
        Ant.SetScale(0.55f);
        Ant.attackable.SetInvul();
        Ant.attackable.SetMaxHpCinematic(50);
        Ant.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint3, 1));
        Ant.attackable.ClearInvul();
        Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
        Ant1.SetScale(0.6f);
        Ant1.attackable.SetInvul();
        Ant1.attackable.SetMaxHpCinematic(65);
        Ant1.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint3, 1));
        Ant1.attackable.ClearInvul();
        Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
        Ant2.SetScale(0.7f);
        Ant2.attackable.SetInvul();
        Ant2.attackable.SetMaxHpCinematic(100);
        Ant2.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint3, 1));
        Ant2.attackable.ClearInvul();
        Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint3);
        Ant3.SetScale(0.65f);
        Ant3.attackable.SetInvul();
        Ant3.attackable.SetMaxHpCinematic(85);
        Ant3.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint3, 1));
        Ant3.attackable.ClearInvul();
        yield break;
    }

    /// <summary>
    /// Same as AntWave, but from SpawnPoint4 with Antpoint4 as the checkpoint.
    /// </summary>
    IEnumerator AntWave4()
    {
        Monster Ant = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
        Ant.SetScale(0.55f);
        Ant.attackable.SetInvul();
        Ant.attackable.SetMaxHpCinematic(50);
        Ant.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant, Antpoint4, 1));
        Ant.attackable.ClearInvul();
        Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
        Ant1.SetScale(0.6f);
        Ant1.attackable.SetInvul();
        Ant1.attackable.SetMaxHpCinematic(65);
        Ant1.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant1, Antpoint4, 1));
        Ant1.attackable.ClearInvul();
        Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
        Ant2.SetScale(0.7f);
        Ant2.attackable.SetInvul();
        Ant2.attackable.SetMaxHpCinematic(100);
        Ant2.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant2, Antpoint4, 1));
        Ant2.attackable.ClearInvul();
        Monster Ant3 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, SpawnPoint4);
        Ant3.SetScale(0.65f);
        Ant3.attackable.SetInvul();
        Ant3.attackable.SetMaxHpCinematic(85);
        Ant3.SetTargetNode(HeroSpawn);
        yield return StartCoroutine(WaitForUnitAppearsAt(Ant3, Antpoint4, 1));
        Ant3.attackable.ClearInvul();
        yield break;
    }
}
