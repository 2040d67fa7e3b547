/*
 * Scripts a level as a set of coroutines that StartScenario launches together. The hero spawns,
 * walks right in cinematic mode, and is taught to destroy a building and build a new one before
 * waves start. In parallel, fixed enemy creeps spawn, win and lose are watched, and the first
 * human Hammer triggers a cutscene. In that cutscene a hidden Atara fakes a lightning kill, then
 * the Hammers' AI is re-enabled and further tutorials follow. The Mother field is shared only
 * inside that cutscene: it is created there and destroyed there.
 */
using System.Collections;
using UnityEngine;

class Level04scenario : Tutorial
{
    public Node HeroSpawn;
    public Node MeetingPoint;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public Node MonsterSpawn3;
    public Node MastaPlayPoint1;
    public Node MastaPlayPoint2;
    public Node GirlSpot;
    /// <summary>
    /// Each CreepSpawn node, from CreepSpawn through CreepSpawn8, receives exactly one enemy in
    /// Creep1.
    /// </summary>
    public Node CreepSpawn;
    public Node CreepSpawn1;
    public Node CreepSpawn2;
    public Node CreepSpawn3;
    public Node CreepSpawn4;
    public Node CreepSpawn5;
    public Node CreepSpawn6;
    public Node CreepSpawn7;
    public Node CreepSpawn8;
    public Node TrapPoint;

    public AudioClip Lightning;

    /// <summary>
    /// Target of the win outro: the hero is walked right until he is within 5 units of it.
    /// </summary>
    public BuildingSpawn BuildingSpawn;

    /// <summary>
    /// The intro walks the hero until he is within 5 units of this spawn; the player must then
    /// empty it and build on it again.
    /// </summary>
    public BuildingSpawn DestroyBuildingTutorialSpawn;

    /// <summary>
    /// Exists only during WaitForAnyHammer, as an invulnerable, hidden caster for the lightning
    /// animation.
    /// </summary>
    Monster Mother;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);

        // Heal Tutorial
        if (!Healing.wereUsed)
            StartCoroutine(HeroHP(true, true));
        else
            StartCoroutine(HeroHP(false, true));

        // None of these coroutines waits for another, so win or lose can fire while the intro is
        // still running.
        StartCoroutine(MainScenario());
        StartCoroutine(Creep1());
        StartCoroutine(LoseCondition());
        StartCoroutine(WaitForAnyHammer());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);

        // The hero is pushed right one frame at a time; if the hero becomes null, the loop ends
        // instead of spinning forever.
        while (NativeScenario.hero != null && Vector3.Distance(NativeScenario.hero.transform.position, DestroyBuildingTutorialSpawn.transform.position) > 5f)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(NativeScenario.hero, "hum_mis_04_in_01_vince", 3f, null, "dialog01")
        ));
        // Cinematic mode is switched off for the building tutorial so the player can use the build
        // UI.
        The.ui.SetCinematicMode(false);

        yield return StartCoroutine(DestroyBuildingTutorial());

        The.ui.SetCinematicMode(true);


        // The Hammer wave spawned for the human player here is what WaitForAnyHammer can be
        // waiting for.
        StartWaves();

        yield return StartCoroutine(SpawnWave(MonsterKind.Hammer, Player.Human, 1f, 6));

    }
    public override void OnStartLevel()
    {

    }

    /// <summary>
    /// Runs in three phases: open the build menu, destroy the building, then build again. Each
    /// phase polls once per frame until its condition holds.
    /// </summary>
    IEnumerator DestroyBuildingTutorial()
    {
        SimpleDialog dialog = Dialogs.MakeSimple(new DialogConfig(NativeScenario.hero, "hum_mis_04_destroy_tutorial"));
        The.gameLogic.gui.AnimateBuildIcon(true, true);
        while (The.ui.uiStatus != UIStatus.BuildingMode)
        {
            yield return null;
        }
        The.gameLogic.gui.AnimateBuildIcon(false, true);

        The.gameLogic.gui.AnimateSpawnDestroyButton(DestroyBuildingTutorialSpawn, true, true);
        // While the old building stands, building mode is forced back on every frame if the player
        // leaves it. The only exception is when the game GUI has been removed.
        while (DestroyBuildingTutorialSpawn.building != null)
        {
            if (The.ui.uiStatus != UIStatus.BuildingMode
                && The.ui.uiStatus != UIStatus.RemovedGameGui)
            {
                The.ui.ToggleBuildingStatus();
            }
            yield return null;
        }
        The.gameLogic.gui.AnimateSpawnDestroyButton(DestroyBuildingTutorialSpawn, false, true);
        dialog.Close();

        dialog = Dialogs.MakeSimple(new DialogConfig(NativeScenario.hero, "hum_mis_04_destroy_buildnew"));
        The.gameLogic.gui.AnimateSpawnButton(DestroyBuildingTutorialSpawn, BuildingRole.WoodGenerator, true, true);
        // The WoodGenerator button is only highlighted; the loop ends as soon as any building
        // appears on this spawn.
        while (DestroyBuildingTutorialSpawn.building == null)
        {
            yield return null;
        }
        The.gameLogic.gui.AnimateSpawnButton(DestroyBuildingTutorialSpawn, BuildingRole.WoodGenerator, false, true);
        dialog.Close();
    }

    IEnumerator WaitForAnyHammer()
    {
        yield return StartCoroutine(WaitForUnitAppears(The.Players.Human, MonsterKind.Hammer));

        // WaitForUnitAppears has already returned, so at least one human Hammer is expected to
        // exist here.
        Monster HammerOne = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.Hammer);
        HammerOne.healthBar.visible = false;
        The.Players.Human.Vision.UpdateVision(HammerOne.transform, 7f);
        The.ui.CameraFollow(HammerOne.transform, 30, 0);
        The.ui.LockCamera();
        yield return new WaitForSeconds(0.5f);
        ShowDialog(new DialogConfig(HammerOne, "hum_mis_04_in_04_hammer", pauseAfter: 2.5f));
        yield return new WaitForSeconds(1.7f);
        The.ui.CameraFollow(NativeScenario.hero.transform);
        yield return new WaitForSeconds(3f);

        // The lightning is visual from Mother but real from the cast, which is made as the
        // Computer player at the Hammer.
        Mother = Spawn(MonsterKind.Atara, Player.Human, null, true);
        Mother.attackable.SetInvul();
        Mother.attackable.HideForced();
        Mother.healthBar.visible = false;
        Mother.animator.Shooting(SpellKind.GlobalLightning, true, HammerOne.attackable);
        Cast(SpellKind.ChainLightning, Player.Computer, HammerOne.attackable);
        PlayAudio(Lightning);
        yield return new WaitForSeconds(0.05f);
        HammerOne.animator.Death = true;
        yield return new WaitForSeconds(0.05f);
        HammerOne.StopMove();
        // The Hammer is handed to Neutral and its AI is disabled, so it plays dead without being
        // removed; it is destroyed later, after control returns.
        HammerOne.SetPlayer(The.Players.Neutral);
        yield return new WaitForSeconds(0.25f);
        HammerOne.ai.Disable();
        HammerOne.animator.Death = true;
        yield return new WaitForSeconds(0.25f);
        // Every remaining human Hammer is frozen, one every 0.05 seconds.
        foreach (var monster in The.Cells.FindAllMonsters(Player.Human, MonsterKind.Hammer))
        {
            monster.monster.ai.Disable();
            monster.monster.StopMove();
            yield return new WaitForSeconds(0.05f);
        }

        NativeScenario.hero.StartLookAtTarget(HammerOne.attackable);
        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(NativeScenario.hero, "hum_mis_04_in_05_vince", 1, null, "start"),
            new DialogConfig(NativeScenario.hero, "hum_mis_04_in_06_vince", 1.5f, null, "start")
        ));

        // Mother is removed only after the hero's two dialog lines have finished.
        Mother.Destroy();


        // The surviving Hammers first face the hero, then the speaker during its line, then the
        // hero again.
        foreach (var monster in The.Cells.FindAllMonsters(Player.Human, MonsterKind.Hammer))
        {
            monster.monster.StartLookAtTarget(NativeScenario.hero.attackable);
        }

        Monster HammerTwo = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.Hammer);
        The.ui.CameraFollow(HammerTwo.transform);
        The.Players.Human.Vision.UpdateVision(HammerTwo.transform, 7f);
        The.ui.CameraFollow(HammerTwo.transform, 30, 0);
        HammerTwo.animator.Idle = true;
        ShowDialog(new DialogConfig(HammerTwo, "hum_mis_04_in_07_hammer", pauseAfter: 1.5f));
        foreach (var monster in The.Cells.FindAllMonsters(Player.Human, MonsterKind.Hammer))
        {
            monster.monster.StartLookAtTarget(HammerTwo.attackable);
        }
        yield return new WaitForSeconds(2f);
        foreach (var monster in The.Cells.FindAllMonsters(Player.Human, MonsterKind.Hammer))
        {
            monster.monster.StartLookAtTarget(NativeScenario.hero.attackable);
        }
        HammerTwo.StopLookAt();
        The.ui.UnlockCamera();
        The.ui.CameraFollowHero(NativeScenario.hero);
        yield return new WaitForSeconds(1.5f);
        ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_04_in_08_vince", pauseAfter: 4f));
        // The hero keeps walking right until this Timer ends, while the last dialog line plays.
        Timer timer = new Timer(3);
        while (!timer.IsEnded())
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }
        // AI is restored only for Hammers still owned by the human player, which leaves out the
        // neutral HammerOne.
        foreach (var monster in The.Cells.FindAllMonsters(Player.Human, MonsterKind.Hammer))
        {
            monster.monster.ai.Enable();
        }
        yield return new WaitForSeconds(2f);
        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("tut_step_07R_goa_02");
        // The AI tutorial runs only on phones and is not awaited.
        if (UI.IsPhone)
            StartCoroutine(
                Tutorial_Ai("hum_mis_04_ai_tutorial")
            );
        yield return new WaitForSeconds(5f);
        HammerOne.Destroy();
        // The upgrade tutorial starts 10 seconds after the jet pack tutorial, whether or not that
        // tutorial has finished.
        StartCoroutine(Tutorial_LearnJetPack(NativeScenario.hero));
        yield return new WaitForSeconds(10f);
        StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_02_ig_03_vince", "tut_step_07R_goa_02"));

    }

    IEnumerator LoseCondition()
    {
        // After the default lose condition is met, the player gets 3 seconds of cinematic mode
        // before Lose.
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        // Once the win condition holds, the goal is cleared and monsters are sent right before the
        // scripted outro takes control.
        PreWin();
        MoveAllMonstersToRight();
        The.ui.ClearGoal();
        The.ui.SetCinematicMode(true);
        while (Vector3.Distance(BuildingSpawn.transform.position, NativeScenario.hero.transform.position) > 5f)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }
        yield return new WaitForSeconds(1f);

        // The girl is spawned as Neutral and follows the hero's graph traveler during the closing
        // dialog.
        Monster nica = Spawn(MonsterKind.RevoGirl, Player.Neutral, GirlSpot, false);
        nica.Follow(NativeScenario.hero.graphTraveler, 3f);

        yield return new WaitForSeconds(1f);

        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(nica, "hum_mis_04_ou_01_nica", 2.5f, null, "end"),
            new DialogConfig(NativeScenario.hero, "hum_mis_04_ou_02_vince", 2.5f, null, "end"),
            new DialogConfig(nica, "hum_mis_04_ou_03_nica", 3, null, "end")
        ));
        yield return new WaitForSeconds(1f);
        Win();
    }

    /// <summary>
    /// Spawns all nine Computer creeps at once, one per CreepSpawn node; yield break lets it be
    /// started like the other scenario coroutines.
    /// </summary>
    IEnumerator Creep1()
    {
        Spawn(MonsterKind.ScorpionSmall, Player.Computer, CreepSpawn);
        Spawn(MonsterKind.ScorpionSmall, Player.Computer, CreepSpawn1);
        Spawn(MonsterKind.Scorpion, Player.Computer, CreepSpawn2);
        Spawn(MonsterKind.ElfArcher, Player.Computer, CreepSpawn3);
        Spawn(MonsterKind.ElfArcher, Player.Computer, CreepSpawn4);
        Spawn(MonsterKind.MastadontSmall, Player.Computer, CreepSpawn5);
        Spawn(MonsterKind.MastadontSmall, Player.Computer, CreepSpawn6);
        Spawn(MonsterKind.ElfArcher, Player.Computer, CreepSpawn7);
        Spawn(MonsterKind.Mastadont, Player.Computer, CreepSpawn8);
        yield break;
    }
}
