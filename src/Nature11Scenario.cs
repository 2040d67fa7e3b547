/*
 * Runs a mission with the standard intro, lose and win flow plus an ambush. Creep1 spawns a small
 * steam tank that patrols between MeetingPoint and MeetingPoint1. Creep2 builds a Hammer-led
 * column that follows the tank, places three RevoGirls, a hidden high-health Ent ally, and a
 * Hammer, Ham, whose AI starts off. Ham wakes when the hero reaches it at range 6 or when its
 * health drops below the 0.99 threshold. Either wake path, or a 50 s timer, destroys the Ent if it
 * is still alive.
 */
using System.Collections;
using UnityEngine;


internal class Nature11Scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node SpawnPoint, SpawnPoint1, SpawnPoint2, SpawnPoint3, SpawnPoint4;
    public Node MeetingPoint, MeetingPoint1, MeetingPoint2;
    public AudioClip helloSound;
    /// <summary>
    /// Creep1 writes this and Creep2 reads it, since the column's leader follows this tank.
    /// </summary>
    private Monster Cr1;
    private Monster Tree;
    private Monster Ham;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        // Creep1 must start before Creep2: it assigns Cr1 before its first yield, and Creep2
        // dereferences Cr1 at once.
        StartCoroutine(Creep1());
        StartCoroutine(Creep2());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    private IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(1.5f);

        yield return
            StartCoroutine(ShowDialogsList(0.5f,
                new DialogConfig(hero, "nature_mis_11_in_1_atara", 4,
                    audio: "start"),
                new DialogConfig(hero, "nature_mis_11_in_2_atara", 4,
                    audio: "start")));

        yield return new WaitForSeconds(0.5f);

        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    private IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3);
        Lose();
    }

    private IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();

        PreWin();
        The.ui.SetCinematicMode(true);
        GameLogic.CollectAllResources();
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);

        yield return
            StartCoroutine(ShowDialogsList(0.5f,
                new DialogConfig(hero, "nature_mis_11_ou_1_atara", 4.5f,
                    audio: "end")));

        yield return new WaitForSeconds(2);

        Win();
    }

    private IEnumerator Creep1()
    {
        Cr1 = Spawn(MonsterKind.SteamTankSmall, Player.ComputerAlly, null, true);
        Patrol(Cr1, MeetingPoint, MeetingPoint1);
        yield break;
    }

    private IEnumerator Creep2()
    {
        var SL = Spawn(MonsterKind.Hammer, Player.ComputerAlly);
        var SM1 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly);
        var SM2 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly);
        var SM3 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly);
        var SM4 = Spawn(MonsterKind.RevoGirl, Player.ComputerAlly);
        var SM5 = Spawn(MonsterKind.SawMachine, Player.ComputerAlly);

        // The leader trails the tank by 2 and the rest trail the leader; SM5 at 3 sits between SM2
        // and SM3.
        SL.Follow(Cr1.graphTraveler, 2f);
        SM1.Follow(SL.graphTraveler, 1.5f);
        SM2.Follow(SL.graphTraveler, 2.5f);
        SM3.Follow(SL.graphTraveler, 3.5f);
        SM4.Follow(SL.graphTraveler, 4.5f);
        SM5.Follow(SL.graphTraveler, 3f);
       
        //Trees
        Tree = Spawn(MonsterKind.Ent, Player.HumanAlly, SpawnPoint, true);
        // The Ent ally gets 100000 max hp, is hidden and has its AI disabled until one of the
        // removal paths destroys it.
        Tree.attackable.SetMaxHpCinematic(100000);
        Tree.attackable.HideForced();
        Tree.ai.Disable();
        // TreeLife, HamHP and HamTalk run independently; whichever finishes first among the
        // range-6 wait below, HamHP and the 50 s timer destroys Tree.
        StartCoroutine(TreeLife());
        Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1);
        Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint2);
        Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint3);
        Ham = Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint4);
        Ham.ai.Disable();
        StartCoroutine(HamHP());
        StartCoroutine(HamTalk());

        yield return StartCoroutine(WaitForHeroAppearsAt(Ham, 6));
        Ham.ai.Enable();

        // Every Destroy site checks IsAlive first, because any of three coroutines may get there
        // first.
        if (Tree.IsAlive())
        {
            Tree.Destroy();
        }
    }

    private IEnumerator TreeLife()
    {
        yield return new WaitForSeconds(50);
        if (Tree.IsAlive())
        {
            Tree.Destroy();
        }
    }
    private IEnumerator HamHP()
    {
        yield return StartCoroutine(WaitForUnitHpLessPercent(Ham.attackable, 0.99f));
        Ham.ai.Enable();
        if (Tree.IsAlive())
        {
            Tree.Destroy();
        }
    }

    private IEnumerator HamTalk()
    {
        yield return StartCoroutine(WaitForHeroAppearsAt(Ham, 15));
                        // The line is shown at range 15, wider than the range of 6 that wakes Ham.
                        yield return ShowDialog(new DialogConfig(Ham, "nature_mis_11_ig_1_hamm", 3));
    }
}
