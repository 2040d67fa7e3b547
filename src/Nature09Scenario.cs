/*
 * Runs a mission with no scripted fight: an intro dialog pair under cinematic mode, a one-shot
 * spawn of ten computer-ally units, and lose and win watchers running side by side. Winning needs
 * only the default win condition. After it, resources are collected, all monsters are moved right
 * and two closing dialogs play before Win.
 */
using System.Collections;
using UnityEngine;

internal class Nature09Scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node SpawnPoint, SpawnPoint1, SpawnPoint2, SpawnPoint3, SpawnPoint4, SpawnPoint5;
    public Node MeetingPoint, MeetingPoint1, MeetingPoint2;
    public AudioClip helloSound;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        // Creep1 finishes inside this call, so its units exist before the lose and win watchers
        // are started.
        StartCoroutine(Creep1());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    private IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(1.5f);

        yield return
            StartCoroutine(ShowDialogsList(0.5f,
                new DialogConfig(hero, "nature_mis_9_in_1_atara", 2.5f,
                    audio: "start"),
                new DialogConfig(hero, "nature_mis_9_in_2_atara", 3,
                    audio: "start")));
        yield return new WaitForSeconds(0.5f);

        The.ui.SetCinematicMode(false);
        // Control returns to the player only after both intro dialogs and a 0.5 s pause.
        The.ui.SetGoal("tut_step_07R_goa_02");
    }

    private IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        // Cinematic mode stays on for the 3 s before Lose is called.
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
                new DialogConfig(hero, "nature_mis_9_ou_1_atara", 5, audio: "end"),
                new DialogConfig(hero, "nature_mis_9_ou_2_atara", 4, audio: "end")));

        yield return new WaitForSeconds(2);

        Win();
    }

    private IEnumerator Creep1()
    {
        // Six Hammers go two to each of the first three nodes, then three RevoGirls and a
        // SawMachine go to the last three, so SpawnPoint3 receives two units.
        Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);
        Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);
        Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, true);
        Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, true);
        Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint2, true);
        Spawn(MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint2, true);

        Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint3, true);
        Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint4, true);
        Spawn(MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint5, true);
        Spawn(MonsterKind.SawMachine, Player.ComputerAlly, SpawnPoint3, true);

        // No yield comes before this point, so the whole body runs synchronously within the
        // StartCoroutine call.
        yield break;
    }
}
