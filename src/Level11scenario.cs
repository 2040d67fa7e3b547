/*
 * Plays mission 11's script. The hero is spawned, then an intro cutscene, a win watcher and a lose
 * watcher run side by side as coroutines. The intro pans over the human main building, walks the
 * hero out, and calls in five squads of allied Human monsters one after another, each answered by
 * a line from a monster of that kind. The squad coroutines spawn their units and hand each one the
 * hero's graph traveler through Follow. The win and lose watchers each wait on a base-class
 * condition and then end the mission with a short closing sequence.
 */
using UnityEngine;
using System.Collections;

internal class Level11scenario : NativeScenario {
    public Node HeroSpawn;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public AudioClip helloSound;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        // The three coroutines run concurrently, so the win or lose sequence can start while the
        // intro is still playing.
        StartCoroutine(MainScenario());
        StartCoroutine(WinCondition());
        StartCoroutine(LoseCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);
        // The main building is looked up once and reused as the camera target and as the reference
        // point for the walk-out loop below.
        Building HumanMain = The.gameLogic
            .FindAnyBuilding(Player.Human, BuildingRole.Main);
        The.ui.CameraFollow(HumanMain.transform, 30f, 0f);
        The.ui.LockCamera();
        yield return new WaitForSeconds(1.5f);
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_11_in_01_vince", 3f, null));
        // Drives the hero right one frame at a time until it is at least 12 units from the main
        // building or the hero is gone. For example, a hero spawned 5 units away keeps walking for
        // about 7 more units.
        while (hero != null &&
            Vector3.Distance(hero.transform.position, HumanMain.transform.position) < 12f)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }
        // Each squad coroutine is started without waiting on it. The 0.5 s pause that follows lets
        // it spawn its units before FindAnyMonster looks for a speaker of that kind.
        StartCoroutine(GirlSquad1());
        yield return new WaitForSeconds(0.5f);
        // FindAnyMonster takes any Human monster of the kind, which need not be one of the squad
        // just spawned.
        Monster SL1 = The.gameLogic
            .FindAnyMonster(Player.Human, MonsterKind.RevoGirl);
        yield return ShowDialog(new DialogConfig(SL1, "hum_mis_11_in_02_squad", 1.5f, null));
        StartCoroutine(HammerSquad1());
        yield return new WaitForSeconds(0.5f);
        Monster SL2 = The.gameLogic
            .FindAnyMonster(Player.Human, MonsterKind.Hammer);
        yield return ShowDialog(new DialogConfig(SL2, "hum_mis_11_in_03_squad", 1.5f, null));
        StartCoroutine(SawSquad1());
        yield return new WaitForSeconds(0.5f);
        Monster SL3 = The.gameLogic
            .FindAnyMonster(Player.Human, MonsterKind.SawMachine);
        yield return ShowDialog(new DialogConfig(SL3, "hum_mis_11_in_04_squad", 1.5f, null));
        StartCoroutine(CopterSquad1());
        yield return new WaitForSeconds(0.5f);
        Monster SL4 = The.gameLogic
            .FindAnyMonster(Player.Human, MonsterKind.SteamoCopter);
        // The copter squad gets an extra 0.5 s before its line, 1 s in all.
        yield return new WaitForSeconds(0.5f);
        yield return ShowDialog(new DialogConfig(SL4, "hum_mis_11_in_05_squad", 1.5f, null));
        StartCoroutine(TankSquad1());
        yield return new WaitForSeconds(0.5f);
        Monster SL5 = The.gameLogic
            .FindAnyMonster(Player.Human, MonsterKind.SteamTank);
        // The camera is unlocked before being retargeted at the tank and then locked again, so the
        // last squad line is framed on that tank.
        The.ui.UnlockCamera();
        The.ui.CameraFollow(SL5.transform, 30f, 0f);
        The.ui.LockCamera();
        yield return ShowDialog(new DialogConfig(SL5, "hum_mis_11_in_06_squad", 1.5f, null));
        yield return new WaitForSeconds(0.5f);
        // Control returns to the player here, so the two final lines play during normal gameplay
        // rather than in the cutscene.
        The.ui.SetCinematicMode(false);
        The.ui.UnlockCamera();
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_11_ig_01_vince", 3.5f, null));
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_11_ig_02_vince", 4f, null));
    }

    IEnumerator GirlSquad1()
    {
        // Waiting zero seconds still defers the spawning to a later frame instead of running it
        // inside the StartCoroutine call.
        yield return new WaitForSeconds(0f);
        Monster Girl1 = Spawn(MonsterKind.RevoGirl, Player.Human);
        // The girls alternate 2 and 1 as the second Follow argument, so consecutive members get
        // different values.
        Girl1.Follow(hero.graphTraveler, 2f);
        Monster Girl2 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl2.Follow(hero.graphTraveler, 1f);
        Monster Girl3 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl3.Follow(hero.graphTraveler, 2f);
        Monster Girl4 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl4.Follow(hero.graphTraveler, 1f);
        Monster Girl5 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl5.Follow(hero.graphTraveler, 2f);
        Monster Girl6 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl6.Follow(hero.graphTraveler, 1f);
        Monster Girl7 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl7.Follow(hero.graphTraveler, 2f);
        Monster Girl8 = Spawn(MonsterKind.RevoGirl, Player.Human);
        Girl8.Follow(hero.graphTraveler, 1f);
    }

    IEnumerator HammerSquad1()
    {
        yield return new WaitForSeconds(0f);
        // Same pattern as the girls, with values rising from 2 through 6 across the five hammers.
        Monster Hammer1 = Spawn(MonsterKind.Hammer, Player.Human);
        Hammer1.Follow(hero.graphTraveler, 2f);
        Monster Hammer2 = Spawn(MonsterKind.Hammer, Player.Human);
        Hammer2.Follow(hero.graphTraveler, 3f);
        Monster Hammer3 = Spawn(MonsterKind.Hammer, Player.Human);
        Hammer3.Follow(hero.graphTraveler, 4f);
        Monster Hammer4 = Spawn(MonsterKind.Hammer, Player.Human);
        Hammer4.Follow(hero.graphTraveler, 5f);
        Monster Hammer5 = Spawn(MonsterKind.Hammer, Player.Human);
        Hammer5.Follow(hero.graphTraveler, 6f);
    }

    IEnumerator SawSquad1()
    {
        yield return new WaitForSeconds(0f);
        Monster Saw1 = Spawn(MonsterKind.SawMachine, Player.Human);
        Saw1.Follow(hero.graphTraveler, 2f);
        Monster Saw2 = Spawn(MonsterKind.SawMachine, Player.Human);
        Saw2.Follow(hero.graphTraveler, 4f);
    }

    IEnumerator CopterSquad1()
    {
        yield return new WaitForSeconds(0f);
        Monster Copter1 = Spawn(MonsterKind.SteamoCopter, Player.Human);
        Copter1.Follow(hero.graphTraveler, 6f);
        Monster Copter2 = Spawn(MonsterKind.SteamoCopter, Player.Human);
        Copter2.Follow(hero.graphTraveler, 3f);
    }

    IEnumerator TankSquad1()
    {
        yield return new WaitForSeconds(0f);
        Monster Tank1 = Spawn(MonsterKind.SteamTank, Player.Human);
        Tank1.Follow(hero.graphTraveler, 3f);
        Monster Tank2 = Spawn(MonsterKind.SteamTank, Player.Human);
        Tank2.Follow(hero.graphTraveler, 6f);
    }

    IEnumerator LoseCondition()
    {
        // DefaultLoseCondition runs as a nested coroutine. Only after it finishes does the screen
        // go cinematic, and Lose fires 3 s later.
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        // Once the default win check completes, PreWin is called first. Then resources are
        // collected and every monster is sent right before the closing dialogs.
        yield return DefaultWinCondition();
        PreWin();
        The.ui.SetCinematicMode(true);
        GameLogic.CollectAllResources();
        MoveAllMonstersToRight();
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_11_ou_01_vince", 2f, null, "end"),
            new DialogConfig(hero, "hum_mis_11_ou_02_vince", 2.5f, null, "end")));
        // The goal text is cleared only after both outro lines have played, just before Win.
        The.ui.ClearGoal();
        Win();
    }
}
