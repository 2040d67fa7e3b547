/*
 * Runs a mission in which Atara only appears in the intro, and an allied SawMachineCrystal must be
 * protected while it crawls to MeetingPoint1. StartScenario spawns the hero and starts the main,
 * lose and win coroutines in parallel. The main script plays the intro, then starts the enemy
 * spawner and the crystal escort. The escort also launches a watcher that loses the mission if the
 * crystal's HP drops below 3%. Winning drives the hero right until he is within 5 units of
 * MeetingPoint and plays one closing line.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

internal class Level23scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public Node MonsterSpawn3;
    public Node Spawn1;
    public Node Spawn2;
    public Node Spawn3;

    public AudioClip helloSound;

    /// <summary>
    /// Used only during the intro and destroyed once its dialog lines end.
    /// </summary>
    Monster Atara1;
    /// <summary>
    /// Shared between SawCrystal, which moves and later protects it, and SawCrystalDeath, which
    /// watches its HP.
    /// </summary>
    Monster SawCrystal1;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);

        Atara1 = Spawn(MonsterKind.Atara, Player.Neutral, MeetingPoint2, true); ;
        Atara1.attackable.SetMaxHpCinematic(2500);
        Atara1.attackable.AutoHealSpeed = 50;
        Atara1.graphTraveler.SetSpeed(3.5f);

        yield return new WaitForSeconds(1f);

        Atara1.StartLookAtTarget(hero.attackable);

        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(Atara1, "hum_mis_23_in_01_atara", 2.5f, null, "start")));

        // Atara starts walking away toward MeetingPoint1 while the hero's lines play, then is
        // destroyed.
        Atara1.SetTargetNode(MeetingPoint1);

        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_23_in_02_vince", 2f, null, "start"),
            new DialogConfig(hero, "hum_mis_23_in_03_vince", 3.5f, null, "start")));

        Atara1.Destroy();

        yield return new WaitForSeconds(1f);
        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("hum_mis_23_ig_01_goa");

        StartCoroutine(Creep1());
        StartCoroutine(SawCrystal());
    }

    IEnumerator SawCrystal()
    {
        // The crystal is spawned for the human ally with no node, its next spell blocked and speed
        // 0.5, and is sent to MeetingPoint1.
        SawCrystal1 = Spawn(MonsterKind.SawMachineCrystal, Player.HumanAlly);
        SawCrystal1.SpellContainer.AllowNextSpell = false;
        SawCrystal1.graphTraveler.SetSpeed(0.5f);
        SawCrystal1.SetTargetNode(MeetingPoint1);

        // The death watcher starts before the crystal arrives, so it can lose the mission during
        // the trip.
        StartCoroutine(SawCrystalDeath());

        // Only after arriving within 2 of MeetingPoint1 is the crystal made invulnerable, stopped
        // and given a hidden health bar, so from then on the death watcher no longer fires through
        // damage.
        yield return StartCoroutine(WaitForUnitAppearsAt(SawCrystal1, MeetingPoint1, 2f));
        SawCrystal1.attackable.SetInvul();
        SawCrystal1.attackable.AutoHealSpeed = 50;
        SawCrystal1.healthBar.visible = false;
        SawCrystal1.StopMove();
        SawCrystal1.ai.Disable();

        The.ui.SetGoal(string.Empty);

        // Yielding the returned value makes each line finish before the next one starts.
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_23_ig_01_vince", 2.5f, null, "crystal"));
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_23_ig_02_vince", 3.5f, null, "crystal"));

        yield return new WaitForSeconds(0.5f);
        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3);
        Lose();
    }

    /// <summary>
    /// Once the crystal's HP falls below 3%, freezes it and follows it with the camera. After 1.5
    /// seconds it plays the death animation, shows the loss goal, and calls Lose 2 seconds later.
    /// </summary>
    IEnumerator SawCrystalDeath()
    {
        yield return StartCoroutine(WaitForUnitHpLessPercent(SawCrystal1.attackable, 0.03f));

        The.ui.SetCinematicMode(true);
        SawCrystal1.StopMove();
        SawCrystal1.ai.Disable();
        The.ui.CameraFollow(SawCrystal1.transform, 30);

        yield return new WaitForSeconds(1.5f);
        SawCrystal1.animator.Death = true;

        The.ui.SetGoal("los_goa_01");

        yield return new WaitForSeconds(2f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        PreWin();

        // Unlike the two levels above, the monsters are sent right here, and the hero walks toward
        // MeetingPoint.
        MoveAllMonstersToRight();
        The.ui.SetCinematicMode(true);
        GameLogic.CollectAllResources();

        yield return new WaitForSeconds(1.5f);

        // move hero until arrive
        while (hero != null && Vector3.Distance(hero.transform.position, MeetingPoint.transform.position) > 5)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_23_ou_01_vince", 3f, null, "start")));

        yield return new WaitForSeconds(1f);
        Win();
    }

    /// <summary>
    /// Spawns four elf units and three eagles for the computer all at once when the main script
    /// starts it.
    /// </summary>
    IEnumerator Creep1()
    {
        Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn, true);
        Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn1, true);
        Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, true);
        Spawn(MonsterKind.Druid, Player.Computer, MonsterSpawn3, true);

        Spawn(MonsterKind.EagleSmall, Player.Computer, Spawn1, true);
        Spawn(MonsterKind.Eagle, Player.Computer, Spawn2, true);
        Spawn(MonsterKind.EagleSmall, Player.Computer, Spawn3, true);
        yield break;
    }
}
