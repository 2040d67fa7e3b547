/*
 * Runs mission 12. The hero is spawned, pairs of stationary archers are placed on each Archers
 * node, and the intro, lose watcher and win watcher start as coroutines. The intro stages a
 * neutral soldier who stares at a hidden decoy until the hero walks up, then starts a countdown
 * goal. Either the countdown ending or the default win condition starts the outro WinCondition2,
 * and the shared flags Win1 and Win2 let only the first of the two start it. The outro walks the
 * hero near the spawn, has the soldier follow him and drop crystals, then calls Win.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

internal class Level12scenario : NativeScenario {
    public Node HeroSpawn;
    public Node MeetingPoint;
    public Node SoldierSpawn;
    public Node Soldierlooking;
    public Node MeetingPoint1;
    public Node MeetingPoint2;
    public List<Node> Archers;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public Node MonsterSpawn3;
    public Node MonsterSpawn4;
    public Node MonsterSpawn5;
    public Node MonsterSpawn6;
    public Node MonsterSpawn7;
    public Node MonsterSpawn8;
    public Node MonsterSpawn9;
    public Node MonsterSpawn10;
    public Node MonsterSpawn11;
    public Node MonsterSpawn12;
    public Node MonsterSpawn13;
    public Node MonsterSpawn14;
    public AudioClip helloSound;

    /// <summary>
    /// Created in MainScenario and used again by WinCondition2 for the camera, the follow and the
    /// crystal drop.
    /// </summary>
    Monster soldier;

    protected override void StartScenario ()
    {
        SpawnHero(Player.Human, HeroSpawn);
        // Archers are placed synchronously, before any coroutine runs.
        ArcherTowers ();
        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);
		// A huge cinematic max HP, invulnerability, disabled AI and a hidden bar keep the soldier
		// a passive prop during the scene.
		soldier = Spawn(MonsterKind.Hammer, Player.Neutral, SoldierSpawn);
        soldier.attackable.SetMaxHpCinematic(100000f);
        soldier.ai.Disable();
        soldier.healthBar.visible = false;
        soldier.attackable.SetInvul();
        soldier.StopMove();
        // The RevoGirl is hidden with HideForced and serves only as something for the soldier to
        // look at.
        Monster SoldierLookingAt = Spawn(MonsterKind.RevoGirl, Player.Neutral, Soldierlooking);
        SoldierLookingAt.attackable.SetMaxHpCinematic(100000f);
        SoldierLookingAt.ai.Disable();
        SoldierLookingAt.healthBar.visible = false;
        SoldierLookingAt.attackable.SetInvul();
        SoldierLookingAt.attackable.HideForced();
        soldier.StartLookAtTarget(SoldierLookingAt.attackable);

        yield return new WaitForSeconds(1.5f);
        // Walks the hero right each frame until it is within 4 units of the soldier or the hero is
        // gone.
        while (hero != null &&
            Vector3.Distance(hero.transform.position, soldier.transform.position) > 4f) {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }
        yield return StartCoroutine(WaitForHeroAppearsAt(MonsterSpawn, 6f));
        yield return new WaitForSeconds(1f);
        hero.StartLookAtTarget(soldier.attackable);
        soldier.StartLookAtTarget(hero.attackable);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_12_in_01_vince", 2f, null),
            new DialogConfig(soldier, "hum_mis_12_in_02_since", 1.5f, null)));
        soldier.SetTargetNode(Soldierlooking);
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "hum_mis_12_in_03_vince", 2.5f, null)));
        yield return new WaitForSeconds(1f);
        The.ui.SetCinematicMode(false);
        // Started by name so that WinCondition can stop it with StopCoroutine("Timer"). A
        // coroutine started from an IEnumerator would not stop by name.
        StartCoroutine("Timer");

        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.MastadontBoss, 8f));
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_12_ig_01_vince", 4f, null, "mid"));
        yield return ShowDialog(new DialogConfig(soldier, "hum_mis_12_ig_02_since", 3f, null, "mid"));
    }

    IEnumerator Timer()
    {
        // The timer is polled once a second, so the goal text refreshes once per second.
        Timer timer = new Timer(279);
        while (!timer.IsEnded())
        {
            The.ui.SetInstantGoal("hum_mis_12_goa_01", timer.LeftString());
            yield return new WaitForSeconds(1f);
        }
        // Reaching the end of the countdown counts as a win. Win1 is set first, and WinCondition2
        // starts only if the other path has not already started it.
        PreWin();
        Win1 = true;
        if (!Win2)
        {
            StartCoroutine(WinCondition2());
        }
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3f);
        Lose();
    }

    /// <summary>
    /// Win1 marks a timer win and Win2 a default-condition win. Each path sets its own flag before
    /// checking the other's.
    /// </summary>
    bool Win1;
    bool Win2;
    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        PreWin();
        Win2 = true;
        if (!Win1)
        {
            StartCoroutine(WinCondition2());
            // Stopping the timer keeps it from reaching its end and starting a second
            // WinCondition2.
            StopCoroutine("Timer");
        }
    }

    IEnumerator WinCondition2()
    {
        The.ui.ClearGoal();
        // The outro is skipped if the hero or the local main building is dead, and this path then
        // never calls Win.
        if (!Monster.IsAlive(hero) || !Building.IsAlive(The.Players.Local.Main))
            yield break;
        The.ui.SetCinematicMode(true);

        // Two loops bring the hero to about 28 units from HeroSpawn. A hero 40 units out walks
        // left until it is 28 away, and the second loop runs only if that stop landed just under
        // 28. A hero starting closer than 28 skips this loop and walks right out to 28.
        while (hero != null &&
            Vector3.Distance(hero.transform.position, HeroSpawn.transform.position) > 28f) {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
            yield return null;
        }
        The.ui.CameraFollow(soldier.transform, 6f);
        The.ui.LockCamera();
        while (hero != null &&
            Vector3.Distance(hero.transform.position, HeroSpawn.transform.position) < 28f) {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }
        soldier.Follow(hero.graphTraveler, 3f);
        MoveAllMonstersToLeft();
        yield return ShowDialog(new DialogConfig(soldier, "hum_mis_12_ou_01_since", 3.5f, null, "time"));
        // 2000 crystals are dropped at the soldier's current graph position.
        The.gameLogic.DropResource(ResourceType.Crystal, 2000, soldier.graphTraveler.graphPosition, 8);
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_12_ou_02_vince", 3f, null, "time"));
        yield return new WaitForSeconds(1.5f);
        Win();
    }

    /// <summary>
    /// Each Archers node gets two archers, so three nodes yield six, and an empty list spawns none.
    /// </summary>
    private void ArcherTowers()
    {
		foreach (Node archer in Archers)
		{
			for (int i = 0; i < 2; i++)
			{
				Monster eArcher = Spawn(MonsterKind.ElfArcher, Player.ComputerAlly, archer);
				eArcher.attackable.SetFlying();
				eArcher.SetScale(0.8f);
				eArcher.SetSimpleAi();
				// AllowMove is cleared before Enable, so the archers act as fixed towers.
				eArcher.ai.AllowMove = false;
				eArcher.ai.Enable();
			}
		}
    }
}
