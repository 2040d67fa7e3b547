/*
 * Runs a level script with a scripted intro, an ambush and a win or lose outro. StartScenario sets
 * the night colour, spawns the hero and starts MainScenario. MainScenario walks the hero toward a
 * neutral elf boss, plays the intro dialog and then calls Ambush, which fills the six archer
 * fields. Only after that does it start the scorpion drop and the win and lose watchers. The
 * archer fields are shared state: Ambush must run before MainScenario re-enables their spells, or
 * those fields are still null.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Debug = UnityEngine.Debug;

class Level07scenario : Tutorial
{
    public Node HeroSpawn;
    public Node MeetingPoint;
    public Node SpawnPoint;
    public Node SpawnPoint2;
    public Node SpawnPoint3;
    public Node SpawnPoint4;
    public Node Point;
    public Node ElfSpawn01;
    public Node ElfSpawn02;
    public Node ElfSpawn03;
    public Node ElfWait01;
    public Node ElfWait02;
    public Node ElfWait03;
    public Node ElfWait04;
    public Node ElfWait05;
    public Node ElfWait06;
    public Node AntTrapPoint;
    public Node AntP01;
    public Node AntP02;
    public Node AntP03;
    public Node AntP04;
    public Node AntP05;
    public Node AntP06;
    public Node LastPoint;
    public Node ElfSpawnPoint;
    public Node ElfGoPoint;
    public AudioClip helloSound;
    /// <summary>
    /// These fields are set only by Ambush and are read later in MainScenario to release the
    /// archers' spells; they are null until Ambush runs.
    /// </summary>
    Monster archer01;
    Monster archer02;
    Monster archer03;
    Monster archer04;
    Monster archer05;
    Monster archer06;
    public Slot NatureMain;

    protected override void StartScenario()
    {
        // Applies the night tint at once, before the hero exists, so the level never shows in
        // daylight.
        this.SetNightImmediate(new Color(0.260637105f, 0.2798707f, 0.388059676f));
        SpawnHero(Player.Human, HeroSpawn);
        // StartScenario returns straight away; everything after this runs inside the coroutine
        // across frames.
        StartCoroutine(MainScenario());
    }



    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true, false, null);

        // The intro boss is neutral, invulnerable, AI-disabled and stopped, so it stands still
        // facing the hero and cannot be fought during the cutscene.
        Monster ElfArcher2 = this.Spawn(MonsterKind.ElfArcherBoss, Player.Neutral, this.SpawnPoint4, true);
        ElfArcher2.attackable.SetInvul();
        ElfArcher2.ai.Disable();
        ElfArcher2.StopMove();
        ElfArcher2.StartLookAtTarget(NativeScenario.hero.attackable);

        yield return new WaitForSeconds(1.5f);

        // Drives the hero right one frame at a time until it is within 9 units of the boss. The
        // loop also ends if the hero object is destroyed, so the dialog that follows can start
        // without a hero.
        while (NativeScenario.hero && Vector3.Distance(NativeScenario.hero.transform.position, ElfArcher2.transform.position)>9)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);


        yield return StartCoroutine(ShowDialogsList(0.5f,
			new DialogConfig(ElfArcher2, "hum_mis_07_in_01_ator", 5f, null, "start"),
			new DialogConfig(NativeScenario.hero, "hum_mis_07_in_02_vince", 3.5f, null, "start"),
			new DialogConfig(ElfArcher2, "hum_mis_07_in_03_ator", 3.5f, null, "start"),
			new DialogConfig(NativeScenario.hero, "hum_mis_07_in_04_vince", 3.5f, null, "start"),
			new DialogConfig(ElfArcher2, "hum_mis_07_in_05_ator", 4f, null, "start")
           )
        );

        // Ambush has to come before the spell-release block below, which dereferences the archer
        // fields. The win and lose watchers start only here, so neither is checked during the
        // intro.
        Ambush();
        ElfArcher2.StopLookAt();
        ElfArcher2.SetTargetNode(LastPoint);
        this.StartCoroutine(AntDrop());
        this.StartCoroutine(LoseCondition1());
        this.StartCoroutine(WinCondition());

        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(NativeScenario.hero, "hum_mis_07_in_06_vince", 2.5f, null, "start")

               )
            );

		// The archers were spawned with spells blocked, so they cannot cast until the hero's last
		// intro line has finished.
		archer01.SpellContainer.AllowNextSpell = true;
		archer02.SpellContainer.AllowNextSpell = true;
		archer03.SpellContainer.AllowNextSpell = true;
		archer04.SpellContainer.AllowNextSpell = true;
		archer05.SpellContainer.AllowNextSpell = true;
		archer06.SpellContainer.AllowNextSpell = true;
		// The boss becomes damageable only after it has been sent toward LastPoint.
		ElfArcher2.attackable.ClearInvul();

        
        // Runs separately so MainScenario can go on to leave cinematic mode without waiting for
        // the boss to arrive.
        this.StartCoroutine(WaitForArcherReachesFinalPoint(ElfArcher2));
        
        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("tut_step_07R_goa_02");

        // After 65 seconds of play, starts the upgrade-tier hint, keeping the same goal key as the
        // one set above.
        yield return new WaitForSeconds(65);
        this.StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_02_ig_03_vince", "tut_step_07R_goa_02"));
    }


    /// <summary>
    /// Waits until the given unit reaches LastPoint, hides it by force, then destroys it 3 seconds
    /// later.
    /// </summary>
    IEnumerator WaitForArcherReachesFinalPoint(Monster ElfArcher){
        yield return StartCoroutine(WaitForUnitAppearsAt(ElfArcher, LastPoint, 1f));

        ElfArcher.attackable.HideForced();
        yield return new WaitForSeconds(3);
        ElfArcher.Destroy();
    }

    IEnumerator LoseCondition1()
    {
        // Once the base loss check completes, switches back to cinematic mode and holds for 3
        // seconds before Lose.
        yield return StartCoroutine(DefaultLoseCondition());
        The.ui.SetCinematicMode(true, false, null);
        yield return new WaitForSeconds(3f);

        Lose();
    }

    IEnumerator WinCondition()
    {
        // Yields the enumerator directly instead of through StartCoroutine; Unity still runs it as
        // a nested coroutine and resumes here when it ends.
        yield return DefaultWinCondition();

        PreWin();
        // A fresh boss instance is spawned for the outro; the intro one may already be destroyed
        // by WaitForArcherReachesFinalPoint.
        Monster ElfArcher2 = this.Spawn(MonsterKind.ElfArcherBoss, Player.Neutral, this.ElfSpawnPoint, false);
        ElfArcher2.attackable.SetInvul();
        ElfArcher2.ai.Disable();
        ElfArcher2.StopMove();
        ElfArcher2.StartLookAtTarget(NativeScenario.hero.attackable);
        The.ui.SetCinematicMode(true, false, null);
        // StopMove above halts the boss first, and this target then sets its walk to ElfGoPoint;
        // the next line waits for it to arrive there.
        ElfArcher2.SetTargetNode(ElfGoPoint);

        yield return StartCoroutine(WaitForUnitAppearsAt(ElfArcher2, ElfGoPoint, 2f));

        MoveAllMonstersToRight();

        // The camera locks on the boss for its line, then unlocks and returns to the hero before
        // the hero replies.
        The.ui.CameraFollow(ElfArcher2.transform, 30, 0);
        The.ui.LockCamera();

        yield return new WaitForSeconds(1);

        yield return ShowDialog(new DialogConfig(ElfArcher2, "hum_mis_07_ou_01_ator", 3f), false);
        ElfArcher2.StartMove(GraphDirection.Right, true);

        The.ui.UnlockCamera();
        The.ui.CameraFollow(NativeScenario.hero.transform, 30, 0);

        yield return ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_07_ou_02_vince", 2.5f), false);

        yield return new WaitForSeconds(2f);

        Win();
    }

    void Ambush()
    {
        // Each spawn node feeds two archers, each sent to its own wait node: ElfSpawn01 feeds
        // ElfWait01 and 02, ElfSpawn02 feeds 03 and 04, and ElfSpawn03 feeds 05 and 06.
        archer01 = this.Spawn(MonsterKind.ElfArcher, Player.Computer, this.ElfSpawn01, false);
        archer01.SetTargetNode(this.ElfWait01);
        archer02 = this.Spawn(MonsterKind.ElfArcher, Player.Computer, this.ElfSpawn01, false);
        archer02.SetTargetNode(this.ElfWait02);
        archer03 = this.Spawn(MonsterKind.ElfArcher, Player.Computer, this.ElfSpawn02, false);
        archer03.SetTargetNode(this.ElfWait03);
        archer04 = this.Spawn(MonsterKind.ElfArcher, Player.Computer, this.ElfSpawn02, false);
        archer04.SetTargetNode(this.ElfWait04);
        archer05 = this.Spawn(MonsterKind.ElfArcher, Player.Computer, this.ElfSpawn03, false);
        archer05.SetTargetNode(this.ElfWait05);
        archer06 = this.Spawn(MonsterKind.ElfArcher, Player.Computer, this.ElfSpawn03, false);
        archer06.SetTargetNode(this.ElfWait06);

        // Spells stay blocked until MainScenario sets these flags back to true.
        archer01.SpellContainer.AllowNextSpell = false;
        archer02.SpellContainer.AllowNextSpell = false;
        archer03.SpellContainer.AllowNextSpell = false;
        archer04.SpellContainer.AllowNextSpell = false;
        archer05.SpellContainer.AllowNextSpell = false;
        archer06.SpellContainer.AllowNextSpell = false;
    }


    IEnumerator AntDrop()
    {
        // Each scorpion is spawned at its landing node, detached from the graph and moved to a
        // scene object found by name, then frozen and made invulnerable. The scene must contain
        // objects named AntSpawn1 to AntSpawn6, because GameObject.Find returns null for a missing
        // name.
        Monster Ant01 = this.Spawn(MonsterKind.Scorpion, Player.Computer, this.AntP01, true);
        Ant01.graphTraveler.Detach();
        Ant01.transform.position = GameObject.Find("AntSpawn1").transform.position;
        Ant01.ai.Disable();
        // Health and scale differ per scorpion: 150/0.7, 175/0.75, 100/0.67, 200/0.8, 165/0.73 and
        // 185/0.77.
        Ant01.attackable.SetMaxHpCinematic(150f);
        Ant01.SetScale(0.7f);
        Ant01.attackable.SetInvul();
        Ant01.StopMove();
        Monster Ant02 = this.Spawn(MonsterKind.Scorpion, Player.Computer, this.AntP02, true);
        Ant02.graphTraveler.Detach();
        Ant02.transform.position = GameObject.Find("AntSpawn2").transform.position;
        Ant02.ai.Disable();
        Ant02.attackable.SetMaxHpCinematic(175f);
        Ant02.SetScale(0.75f);
        Ant02.attackable.SetInvul();
        Ant02.StopMove();
        Monster Ant03 = this.Spawn(MonsterKind.Scorpion, Player.Computer, this.AntP03, true);
        Ant03.graphTraveler.Detach();
        Ant03.transform.position = GameObject.Find("AntSpawn3").transform.position;
        Ant03.ai.Disable();
        Ant03.attackable.SetMaxHpCinematic(100f);
        Ant03.SetScale(0.67f);
        Ant03.attackable.SetInvul();
        Ant03.StopMove();
        Monster Ant04 = this.Spawn(MonsterKind.Scorpion, Player.Computer, this.AntP04, true);
        Ant04.graphTraveler.Detach();
        Ant04.transform.position = GameObject.Find("AntSpawn4").transform.position;
        Ant04.ai.Disable();
        Ant04.attackable.SetMaxHpCinematic(200f);
        Ant04.SetScale(0.8f);
        Ant04.attackable.SetInvul();
        Ant04.StopMove();
        Monster Ant05 = this.Spawn(MonsterKind.Scorpion, Player.Computer, this.AntP05, true);
        Ant05.graphTraveler.Detach();
        Ant05.transform.position = GameObject.Find("AntSpawn5").transform.position;
        Ant05.ai.Disable();
        Ant05.attackable.SetMaxHpCinematic(165f);
        Ant05.SetScale(0.73f);
        Ant05.attackable.SetInvul();
        Ant05.StopMove();
        Monster Ant06 = this.Spawn(MonsterKind.Scorpion, Player.Computer, this.AntP06, true);
        Ant06.graphTraveler.Detach();
        Ant06.transform.position = GameObject.Find("AntSpawn6").transform.position;
        Ant06.ai.Disable();
        Ant06.attackable.SetMaxHpCinematic(185f);
        Ant06.SetScale(0.77f);
        Ant06.attackable.SetInvul();
        Ant06.StopMove();
        // The scorpions stay hidden and inert until the hero reaches AntTrapPoint.
        yield return StartCoroutine(WaitForHeroAppearsAt(AntTrapPoint, 1f));


        // Each scorpion is dropped onto its node, given its AI back and made vulnerable, with 0.2
        // seconds between drops, so the sixth lands 1.0 second after the first.
        Ant01.Drop(this.AntP01.transform.position);
        Ant01.ai.Enable();
        Ant01.attackable.ClearInvul();
        yield return new WaitForSeconds(0.2f);
        Ant02.Drop(this.AntP02.transform.position);
        Ant02.ai.Enable();
        Ant02.attackable.ClearInvul();
        yield return new WaitForSeconds(0.2f);
        Ant03.Drop(this.AntP03.transform.position);
        Ant03.ai.Enable();
        Ant03.attackable.ClearInvul();
        yield return new WaitForSeconds(0.2f);
        Ant04.Drop(this.AntP04.transform.position);
        Ant04.ai.Enable();
        Ant04.attackable.ClearInvul();
        yield return new WaitForSeconds(0.2f);
        Ant05.Drop(this.AntP05.transform.position);
        Ant05.ai.Enable();
        Ant05.attackable.ClearInvul();
        yield return new WaitForSeconds(0.2f);
        Ant06.Drop(this.AntP06.transform.position);
        Ant06.ai.Enable();
        Ant06.attackable.ClearInvul();
    }

}
