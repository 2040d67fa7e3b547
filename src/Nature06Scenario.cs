/*
 * Runs the sixth nature mission around a Neutral EntBoss named Ape. TrapedUnits spawns Ape and a
 * hidden, invulnerable, AI-disabled GiantAntSmall, then hands Ape to HumanAlly once Cage1's
 * building is destroyed. Creep spawns a SawMachineBoss; if it reaches MeetingPoint2, it also frees
 * Ape. Ape's death triggers LoseCondition2, while a win with Ape alive plays Ape's closing dialog.
 * Patrol1 and Patrol2 add two SteamoCopters on opposite loops once the intro ends.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

class Nature06Scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node SpawnPoint;
    public Node SpawnPoint1;
    public Node SpawnPoint2;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;

    public BuildingSpawn Cage1;

    public AudioClip helloSound;

    Monster Cr1;
    Monster Cr2;
    Monster Saw;
    Monster Ape;
    Monster CageBreak;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(Creep());
        // TrapedUnits assigns Ape before its first yield, and it is started ahead of
        // LoseCondition2 and WinCondition, which read Ape. Saw is assigned by Creep, which is
        // started even earlier.
        StartCoroutine(TrapedUnits());
        StartCoroutine(LoseCondition());
        StartCoroutine(LoseCondition2());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true, false, null);
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "nature_mis_6_in_1_atara", 4.5f, null, "start", false)
        ));

        yield return new WaitForSeconds(0.5f);
        The.ui.SetCinematicMode(false, false, null);
        The.ui.SetGoal("tut_step_07R_goa_02");

        Patrol1();

        yield return new WaitForSeconds(3f);

        Patrol2();
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true, false, null);
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator LoseCondition2()
    {
        // Whichever path frees Ape, its death leads to this failure sequence.
        yield return StartCoroutine(WaitForDeath(Ape));
        The.ui.SetGoal("los_goa_01");
        // The hero is made invulnerable before the 2 s wait and the failure dialog play out.
        hero.attackable.SetInvul();
        yield return new WaitForSeconds(2f);
        The.ui.SetCinematicMode(true, false, null);
        yield return StartCoroutine(ShowDialogsList(
            0.5f,

                      new DialogConfig(hero, "nature_mis_6_ou_1_atara", 1.5f, null, "end2" , false),
            new DialogConfig(hero, "nature_mis_6_ou_2_atara", 3f, null, "end2", false)
        ));
        yield return new WaitForSeconds(1.5f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();

        PreWin();
        The.ui.SetCinematicMode(true, false, null);
        // If Ape has died, this coroutine stops after PreWin and the cinematic mode without
        // calling Win, and LoseCondition2 finishes the mission.
        if (Ape.IsAlive())
        {
            GameLogic.CollectAllResources();
            MoveAllMonstersToRight();
            yield return new WaitForSeconds(1.5f);
            Ape.StartLookAtTarget(hero.attackable);
            yield return new WaitForSeconds(1.5f);
            yield return StartCoroutine(ShowDialogsList(
                0.5f,
                new DialogConfig(Ape, "nature_mis_6_ou_3_ape", 4.5f, null, "end", false),
                new DialogConfig(hero, "nature_mis_6_ou_5_atara", 3.5f, null, "end", false)
            ));
            yield return new WaitForSeconds(2f);
            Win();
        }
    }

    IEnumerator TrapedUnits()
    {
        Ape = Spawn(MonsterKind.EntBoss, Player.Neutral, SpawnPoint);
        CageBreak = Spawn(MonsterKind.GiantAntSmall, Player.ComputerAlly, SpawnPoint2);
        CageBreak.attackable.SetInvul();
        CageBreak.ai.Disable();
        CageBreak.attackable.HideForced();

        // The wait has a limit of 10 on arrival at MeetingPoint2. This is the same node Creep
        // watches for the Saw.
        yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint2, 10f));

        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(Ape, "nature_mis_6_ig_1_ape", 2.5f, null, "mid", false),
            new DialogConfig(hero, "nature_mis_6_ig_2_atara", 2.5f, null, "mid", false),
            new DialogConfig(Ape, "nature_mis_6_ig_3_ape", 3f, null, "mid", false)
        ));

        // Only after the dialog is the cage building given to ComputerAlly. The next wait then
        // lasts until that building at Cage1's slot is destroyed.
        Cage1.slot.buildingSpawn.building.attackable.SetPlayer(The.Players.ComputerAlly);

        yield return StartCoroutine(WaitForBuildingDestructedAtSlot(Cage1));

        // Creep may already have set Ape to HumanAlly, so the ownership is changed only if it
        // differs.
        if (Ape.attackable.player != The.Players.HumanAlly)
        {
            Ape.SetPlayer(The.Players.HumanAlly);
        }

        CageBreak.attackable.ClearInvul();
        Ape.StartMove(GraphDirection.Right, true);

        // The Saw is moved only if it is alive.
        if (Saw.IsAlive())
        {
            Saw.StartMove(GraphDirection.Left, true);
        }

        yield return new WaitForSeconds(1f);

        ShowDialog(new DialogConfig(Ape, "nature_mis_6_ig_4_ape", 3.5f));

        The.ui.SetGoal("nature_mis_6_ig_1_goa");
    }

    void Patrol1()
    {
        // No spawn node is passed. The two copters run the same two nodes in opposite order, and
        // the second starts 3 s after the first.
        Cr1 = Spawn(MonsterKind.SteamoCopter, Player.ComputerAlly);
        Patrol(Cr1, new Node[] { MeetingPoint, MeetingPoint1 });
    }

    void Patrol2()
    {
        Cr2 = Spawn(MonsterKind.SteamoCopter, Player.ComputerAlly);
        Patrol(Cr2, new Node[] { MeetingPoint1, MeetingPoint });
    }

    IEnumerator Creep()
    {
        Saw = Spawn(MonsterKind.SawMachineBoss, Player.ComputerAlly, SpawnPoint1);

        // The limit here is 9. When the wait ends, the ant's invulnerability is cleared and Ape,
        // if alive, becomes HumanAlly, just as it does when the cage is destroyed.
        yield return StartCoroutine(WaitForUnitAppearsAt(Saw, MeetingPoint2, 9f));

        CageBreak.attackable.ClearInvul();

        if (Ape.IsAlive() && Ape.attackable.player != The.Players.HumanAlly)
        {
            Ape.SetPlayer(The.Players.HumanAlly);
        }
    }
}
