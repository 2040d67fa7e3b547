/*
 * Scripts the third level. StartScenario spawns the hero and runs four parallel coroutines.
 * MainScenario stages Masta1, the girl and four fixed archers, steers the camera and hero through
 * an intro, then hands control to the player with a lumbermill build goal, a copter wave and the
 * jet-pack tutorial. GirlFollow and GirlHP share the GirlRun flag: GirlHP sets it while the girl
 * retreats, which ends GirlFollow, and restarts GirlFollow by name once she recovers. Losing the
 * hero or the girl ends in Lose, while WinCondition plays a scripted ending with Charlie, Disen
 * and Tarelka before Win.
 */
using UnityEngine;
using System.Collections;
using System;

class Level03scenario : Tutorial {

    public Node AdditionalCameraNode;
    public Node HeroSpawn;
    public Node StartPoint;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;
    public Node MeetingPoint3;
    public Node DeadEnd;
    public Node UFOSpawn;
    public Node WallSpawn;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public Node MonsterSpawn3;
    public Node MonsterSpawn4;
    public Node MonsterSpawn5;
    public Node MonsterSpawn6;
    public Node DisenergizerSpawn;
    public Node DisenFallPoint;
    public Node GirlLastPoint;
    public Node CharlieLastPoint;
    public Node GirlEscapePoint;
    /// <summary>
    /// GirlHP sets this while the girl retreats. While it is true, GirlFollow ends instead of
    /// pulling her back to the hero.
    /// </summary>
    public bool GirlRun;

    public BuildingSpawn BuildingSpawnFirst;
    public BuildingSpawn BuildingSpawn;

    Monster Charlie;
    Monster girl;
    Monster Masta1;
    Monster Disen;
    Monster Tarelka;
    /// <summary>
    /// Masta1 starts with this cinematic HP under a larger maximum. The ratio of the two, 350 /
    /// 1500 ≈ 0.233, is the basis of the threshold MastaGotHit watches.
    /// </summary>
    private float mastaCurrentHp = 350;
    private float mastaMaxHp = 1500;


    protected override void StartScenario() {
        SpawnHero(Player.Human, HeroSpawn, (Vector3?)null);
        
        StartCoroutine(MainScenario());
        StartCoroutine(Reinforcements());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario() {
        The.ui.SetCinematicMode(true);

        // Masta1 steps right for 0.1 seconds and is then frozen, invulnerable with its AI off. It
        // stays that way until the player is given control.
        Masta1 = Spawn(MonsterKind.Mastadont, Player.Computer, MonsterSpawn, true);
        Masta1.attackable.SetMaxHpCinematic(mastaCurrentHp);
        Masta1.attackable.SetMaxHP(mastaMaxHp);
        Masta1.attackable.AutoHealSpeed = 0;
        Masta1.StartMove( GraphDirection.Right, true);
        Masta1.attackable.SetInvul();
        yield return new WaitForSeconds(0.1f);
        Masta1.StopMove();
        Masta1.ai.Disable();
        yield return new WaitForSeconds(0.5f);

        // The girl is on the Human side here, with an auto-heal of 5000 and a base speed of 2.5.
        // GirlFollow and GirlHP both reset her to 2.5 after running at 4.
        girl = Spawn(MonsterKind.RevoGirl, Player.Human, null, true);
        girl.attackable.SetMaxHpCinematic(2500);
        girl.attackable.AutoHealSpeed = 5000;
        girl.graphTraveler.SetSpeed(2.5f);
        StartCoroutine(GirlHP());
        StartCoroutine(LoseCondition2());
        StartCoroutine(HeroHP(true));
        
        // Each archer gets simple AI with AllowMove false, so it fights from its spawn node
        // without walking off. Two archers share MonsterSpawn5 and two share MonsterSpawn6.
        Monster Archer = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn5, true);
        Archer.SetSimpleAi();
        Archer.ai.AllowMove = false;
        Archer.ai.Enable();
        Monster Archer1 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn5, true);
        Archer1.SetSimpleAi();
        Archer1.ai.AllowMove = false;
        Archer1.ai.Enable();
        Monster Archer2 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn6, true);
        Archer2.SetSimpleAi();
        Archer2.ai.AllowMove = false;
        Archer2.ai.Enable();
        Monster Archer3 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn6, true);
        Archer3.SetSimpleAi();
        Archer3.ai.AllowMove = false;
        Archer3.ai.Enable();

        yield return new WaitForSeconds(1.5f);

        girl.Follow(NativeScenario.hero.graphTraveler, 3);

        yield return new WaitForSeconds(2f);
        // Her AI is off while she stops and turns to the hero, then switched back on.
        girl.ai.Disable();
        girl.StopMove();
        girl.StartLookAtTarget(NativeScenario.hero.attackable);
        girl.ai.Enable();

        // Opens vision at radius 20 around Masta1 and locks the camera on it for the first
        // dialogs.
        The.Players.Local.Vision.UpdateVision(Masta1.transform, 20f);
        The.ui.CameraFollow(Masta1.transform, 3);
        The.ui.LockCamera();

        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(NativeScenario.hero, "hum_mis_03_in_01_vince", 4, category: "start"),
            new DialogConfig(girl, "hum_mis_03_in_02_nica", 3.5f, category: "start")
            ));


        // Each change of camera target here unlocks first, follows the new target, then locks
        // again.
        The.ui.UnlockCamera();
        The.ui.CameraFollow(Masta1.transform, 30);
        The.ui.LockCamera();

        // Masta1 is sent towards MeetingPoint1 while it is still invulnerable and its AI is off.
        Masta1.SetTargetNode(MeetingPoint1);

        yield return new WaitForSeconds(1f);

        The.ui.UnlockCamera();
        The.ui.CameraFollow(NativeScenario.hero.transform, 10);
        The.ui.LockCamera();

        // Auto-walks the hero right until it is within 6 units of BuildingSpawn, the same slot the
        // build goal in BaseUpgrade points at.
        while (Vector3.Distance(BuildingSpawn.transform.position, NativeScenario.hero.transform.position) > 6) {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        The.ui.UnlockCamera();

        girl.StartLookAtTarget(Masta1.attackable);

        The.ui.CameraFollow(BuildingSpawn.transform, 3);
        yield return StartCoroutine(ShowDialogsList(0.5f,
                                           new DialogConfig(NativeScenario.hero, "hum_mis_03_in_03_vince", 2.5f, category: "dialog02")
                                          ));

        StartCoroutine(BaseUpgrade());

        The.ui.SetCinematicMode(false);

        // From here the player has control and Masta1 can be hurt. Both MastaGotHit and MastaAIon
        // can clear its target node and switch its AI on.
        Masta1.attackable.ClearInvul();

        WaveInfo Copter = new WaveInfo(MonsterKind.SteamoCopter, The.Players.Human);

        SpawnWave(Copter, 3, 3, 30);

        StartCoroutine(MastaGotHit());
        // GirlFollow is started by name, which is what lets GirlHP stop it with
        // StopCoroutine("GirlFollow"). In Unity, a coroutine started from an IEnumerator is not
        // stopped by its name.
        StartCoroutine("MastaAIon");
        StartCoroutine("GirlFollow");
        StartCoroutine(Tutorial_LearnJetPack(NativeScenario.hero));

        // Bails out if the win or end of the game has already come, so the later dialogs and goal
        // are not shown over it. The same check follows the dialogs.
        if (The.gameLogic.PreWinCalled || The.gameLogic.GameEnded) yield break;

        yield return StartCoroutine(WaitForHeroAppearsAt(WallSpawn, 12));

        
        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(NativeScenario.hero, "hum_mis_03_ig_01_vince", 3.2f, category: "dialog01"),
            new DialogConfig(girl, "hum_mis_03_ig_02_nica", 3, category: "dialog01"),
            new DialogConfig(NativeScenario.hero, "hum_mis_03_ig_03_vince", 3.2f, category: "dialog01")
           )
        );

        if (The.gameLogic.PreWinCalled || The.gameLogic.GameEnded) yield break;

        The.ui.SetGoal("hum_mis_03_ig_05_goa", new object[0]);
    }

    /// <summary>
    /// Waits for the first Human SteamoCopter, such as one from the wave spawned in MainScenario.
    /// The hero stays invulnerable while cinematic mode shows the copter's line, and that is
    /// cleared again afterwards.
    /// </summary>
    IEnumerator Reinforcements() {
        yield return StartCoroutine(WaitForUnitAppears(The.Players.Human, MonsterKind.SteamoCopter));
        Monster Copter01 = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.SteamoCopter);
        The.ui.SetCinematicMode(true);
        NativeScenario.hero.attackable.SetInvul();
        The.ui.CameraFollow(Copter01.transform, 10);
        The.ui.LockCamera();
        yield return new WaitForSeconds(0.5f);
        yield return ShowDialog(new DialogConfig(Copter01, "hum_mis_03_ig_09_copter", 3));
        The.ui.UnlockCamera();
        yield return new WaitForSeconds(0.5f);
        The.ui.SetCinematicMode(false);
        NativeScenario.hero.attackable.ClearInvul();
        The.ui.CameraFollow(NativeScenario.hero.transform, 10);
    }

    /// <summary>
    /// Loops by restarting itself every 2.5 seconds. If the girl is more than 10 units from the
    /// hero and not retreating, her AI goes off and she turns invulnerable, then runs at speed 4
    /// for about 3.5 seconds. If she is close, her AI is switched back on and invulnerability
    /// cleared. The loop ends while GirlRun is set or once PreWinCalled is true.
    /// </summary>
    IEnumerator GirlFollow() {
        if (The.gameLogic.PreWinCalled) yield break;
        if ((NativeScenario.hero != null) && (GirlRun == false) && (Vector3.Distance(NativeScenario.hero.transform.position, girl.transform.position) > 10)) {
            girl.ai.Disable();
            girl.attackable.SetInvul();
            girl.animator.Running = true;
            girl.graphTraveler.SetSpeed(4f);
                // Integer Range(0, 2) returns 0 or 1. So half the time one of two lines is spoken,
                // a quarter each, and otherwise she only runs for 3.5 seconds.
                if (UnityEngine.Random.Range(0, 2) == 1) {
                    if (UnityEngine.Random.Range(0, 2) == 1) {
                        yield return ShowDialog(new DialogConfig(girl, "gir_fol_dia_01", 3.5f));
                    }
                    else {
                        yield return ShowDialog(new DialogConfig(girl, "gir_fol_dia_02", 3.5f));
                    }
                }
                else {
                    yield return new WaitForSeconds(3.5f);
                }

                yield return null;
        }
        else if (GirlRun == false) {
            girl.ai.Enable();
            girl.attackable.ClearInvul();
        }
        else {
            yield break;
        }

        // Both the far and the near branch reach here, so her speed is reset to 2.5 before every
        // next check.
        girl.animator.Running = false;
        girl.graphTraveler.SetSpeed(2.5f);
        yield return new WaitForSeconds(2.5f);
        StartCoroutine ("GirlFollow");
    }


    /// <summary>
    /// The threshold is 350 / 1500 - 0.01 ≈ 0.223. Once Masta1's HP falls below it, Masta1 leaves
    /// its scripted target node and its AI takes over.
    /// </summary>
    private IEnumerator MastaGotHit() {
        yield return StartCoroutine(WaitForUnitHpLessPercent(Masta1.attackable, mastaCurrentHp / mastaMaxHp-0.01f));
       Masta1.ClearTargetNode();
       Masta1.ai.Enable();


    }

    /// <summary>
    /// Releases Masta1 as soon as a building is placed or queued at BuildingSpawn, even if Masta1
    /// was never hit. IsAlive skips this when Masta1 is already dead.
    /// </summary>
    IEnumerator MastaAIon()
    {
        yield return StartCoroutine(WaitForAnyBuildingAtSlotOrQueued(BuildingSpawn));
        if (Masta1.IsAlive())
        {
            Masta1.ClearTargetNode();
            Masta1.ai.Enable();
        }
    }

    /// <summary>
    /// Guides the first build. The build icon and the WoodGenerator spawn button at BuildingSpawn
    /// are animated until a building is placed or queued there. A progress goal is then refreshed
    /// every fixed step during construction or upgrade. After that come the tier-upgrade tutorial
    /// and a wait for the hero at MeetingPoint1. Last, when ShouldBuildRevoGirl returns true, a
    /// three-second hint plays on the RevoGirl button.
    /// </summary>
    IEnumerator BaseUpgrade() {
        The.ui.SetGoal("hum_mis_03_ig_07_goa", new object[0]);
        The.gameLogic.gui.AnimateBuildIcon(true, false);
        The.gameLogic.gui.AnimateSpawnButton(BuildingSpawn, BuildingRole.WoodGenerator, true, false);
        yield return StartCoroutine(WaitForAnyBuildingAtSlotOrQueued(BuildingSpawn));
        The.gameLogic.gui.AnimateBuildIcon(false, false);
        The.gameLogic.gui.AnimateSpawnButton(BuildingSpawn, BuildingRole.WoodGenerator, false, false);
        // The null check ends the loop if the building is gone. The goal text is formatted from
        // upgradeProcess.Left().
        while (BuildingSpawn.building != null && BuildingSpawn.building.IsConstructionOrUpgrading()) {
            The.ui.SetGoalUntranslated(string.Format(Localization.Get("tut_step_01_dia_02"), BuildingSpawn.building.upgradeProcess.Left()), true);
            yield return new WaitForFixedUpdate();
        }
        The.ui.SetGoal("hum_mis_03_ig_04_goa", new object[0]);
        yield return StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_02_ig_03_vince", "hum_mis_03_ig_04_goa"));

        yield return StartCoroutine(WaitForHeroAppearsAt(MeetingPoint1, 2.5f));

        if(Tutorial.ShouldBuildRevoGirl(true)) {
            yield return ShowDialog( new DialogConfig(girl, "hum_mis_03_in_07_nica", 3.2f));
            GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, true, false);
            yield return new WaitForSeconds(3f);
            GameUIPanel.AnimateMonsterUI(MonsterKind.RevoGirl, false, false);
        }
    }

    /// <summary>
    /// Spawns two extra characters, only for the ending. Disen is on the AgainstAll side,
    /// invulnerable and idle. Charlie is a Human ally with a hidden health bar, 10000 cinematic HP
    /// and AI off, turned towards the hero, and Disen is then turned towards Charlie.
    /// </summary>
    void Characters() {
        Disen = Spawn(MonsterKind.Disenergizer, Player.AgainstAll, DisenergizerSpawn, true);
        Disen.StartLookAtTarget(NativeScenario.hero.attackable);
        Disen.attackable.SetMaxHpCinematic(1000);
        Disen.attackable.SetInvul();
        Disen.ai.Disable();
        Disen.StopMove();

        Charlie = Spawn(MonsterKind.Hammer, Player.HumanAlly, MeetingPoint, true);
        Charlie.healthBar.visible = false;
        Charlie.attackable.SetMaxHpCinematic(10000);
        Charlie.attackable.AutoHealSpeed = 50;
        Charlie.ai.Disable();
        Charlie.StartLookAtTarget(NativeScenario.hero.attackable);
        Charlie.StopMove();

        Disen.StartLookAtTarget(Charlie.attackable);

        
    }

    /// <summary>
    /// Uses the same thresholds as the level-two HP loop, and also controls the follow loop. Below
    /// 25% it stops GirlFollow, sets GirlRun and sends her running at speed 4 to GirlEscapePoint.
    /// Past 50% she clears her target and follows the hero again. Past 65% invulnerability is
    /// cleared, GirlRun is reset, and both GirlFollow and this coroutine start again.
    /// </summary>
    IEnumerator GirlHP() {
        yield return new WaitForSeconds(0.05f);
        yield return StartCoroutine(WaitForUnitHpLessPercent(girl.attackable, 0.65f));
        yield return ShowDialog(new DialogConfig(girl, "gir_hp_dia_01", 2));
        yield return StartCoroutine(WaitForUnitHpLessPercent(girl.attackable, 0.45f));
        yield return ShowDialog(new DialogConfig(girl, "gir_hp_dia_02", 2));
        yield return StartCoroutine(WaitForUnitHpLessPercent(girl.attackable, 0.25f));
        girl.ai.Disable();
        StopCoroutine("GirlFollow");
        girl.Unfollow();
        GirlRun = true;
        girl.attackable.SetInvul();
        girl.SetTargetNode(GirlEscapePoint);
        girl.animator.Running = true;
        girl.graphTraveler.SetSpeed(4f);
        yield return ShowDialog(new DialogConfig(girl, "gir_hp_dia_03", 1.5f));
        yield return new WaitForSeconds(4.5f);
        girl.StopMove();
        girl.animator.Running  = false;
        girl.graphTraveler.SetSpeed(2.5f);
        girl.StartLookAtTarget(NativeScenario.hero.attackable);
        yield return StartCoroutine(WaitForUnitHpMorePercent(girl.attackable, 0.5f));
        girl.ai.Enable();
        girl.ClearCurrentTarget();
        girl.Follow(NativeScenario.hero.graphTraveler, 3f);
        yield return ShowDialog(new DialogConfig(girl, "gir_hp_dia_04", 2));
        yield return StartCoroutine(WaitForUnitHpMorePercent(girl.attackable, 0.65f));
        girl.attackable.ClearInvul();
        GirlRun = false;
        StartCoroutine("GirlFollow");
        StartCoroutine(GirlHP());
    }

    IEnumerator LoseCondition() {
        yield return StartCoroutine(DefaultLoseCondition());

        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3f);
        Lose();
    }

    /// <summary>
    /// A second lose path, where the girl's death also ends the level. The hero's line is not
    /// waited on; the three-second wait follows at once.
    /// </summary>
    IEnumerator LoseCondition2() {
        yield return StartCoroutine(WaitForDeath(girl));
        The.ui.SetCinematicMode(true);
        
        ShowDialog(new DialogConfig(NativeScenario.hero, "los_dia_01", 2));
        yield return new WaitForSeconds(3f);
        Lose();
    }

    /// <summary>
    /// Plays the scripted ending after the default win check. Characters spawns Charlie and Disen,
    /// and the girl and hero are made invulnerable. The hero walks to Charlie, and Disen attacks
    /// until Charlie takes any damage. The hero's grenade then hits Disen, and Tarelka arrives and
    /// casts StealUnit on Charlie. After Charlie's death the screen fades to night before Win.
    /// </summary>
    IEnumerator WinCondition() {
        yield return DefaultWinCondition();

        PreWin();

        Characters();

        MoveAllMonstersToLeft();

        girl.attackable.SetInvul();
        NativeScenario.hero.attackable.SetInvul();

        yield return new WaitForSeconds(0.25f);

        The.ui.SetCinematicMode(true);

        yield return ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_03_ou_01_vince", 3.5f));

        // The node kind is changed before RebuildGraph, so the rebuilt camera graph includes this
        // node when the camera follows Charlie.
        AdditionalCameraNode.NodeKind = NodeKind.Camera;
        The.gameLogic.cameraScroller.RebuildGraph();
        The.ui.CameraFollow(Charlie.transform, 4);
        The.ui.LockCamera();

        girl.Unfollow();
        girl.SetTargetNode(GirlLastPoint);

        while(UnityEngine.Vector3.Distance(Charlie.transform.position, NativeScenario.hero.transform.position)>4) {

            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }

        girl.StartLookAtTarget(Charlie.attackable);

		yield return ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_03_ou_02_vince", 2.5f));

        Disen.StartLookAtTarget(Charlie.attackable);

		yield return ShowDialog(new DialogConfig(girl, "hum_mis_03_ou_03_nica", 3f));

        Charlie.StartLookAtTarget(Disen.attackable);

        yield return new WaitForSeconds(0.5f);

		yield return ShowDialog(new DialogConfig(Charlie, "hum_mis_03_ou_04_ham", 3.5f)); 

		yield return ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_03_ou_05_vince", 2f)); 

		yield return ShowDialog(new DialogConfig(Disen, "*#^%$!", 1.5f)); 

		yield return new WaitForSeconds(0.5f);
		Disen.ai.Enable();
		// With 0.999, any damage at all to Charlie ends Disen's attack. Charlie then only plays
		// the death animation, and Disen's AI and next spell are stopped.
		yield return StartCoroutine(WaitForUnitHpLessPercent(Charlie.attackable, 0.999f));
		yield return new WaitForSeconds(0.1f);
		Charlie.animator.Death = true;
		Disen.ai.Disable();
		Disen.SpellContainer.AllowNextSpell = false;
		yield return new WaitForSeconds(2f);
		yield return ShowDialog(new DialogConfig(girl, "hum_mis_03_ou_06_nica", 1.5f));
		ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_03_ou_07_vince", 2f));
		girl.ai.Disable();
		girl.SpellContainer.AllowNextSpell = false;
		// The grenade is unlocked and researched for this scene, and 200 wood and 200 crystal are
		// added. The hero's grenade is then cast straight at Disen's graph position, so the player
		// does not aim it.
		The.Players.Local.UnlockSpellForScene(SpellKind.Grenade, 1);
		The.Players.Local.ResearchSpell(SpellKind.Grenade, false);
		Spell spell = NativeScenario.hero.SpellContainer.Get(SpellKind.Grenade);
		The.Players.Local[ResourceType.Wood] += 200;
		The.Players.Local[ResourceType.Crystal] += 200;
		spell.Cast(Disen.attackable, true);
		spell.ProcessGraphTouchInput(Disen.graphTraveler.graphPosition);
		spell.AllowAction(null);
		Disen.attackable.ClearInvul();
		Disen.ai.Disable();

		// DisenFall runs alongside and waits for Disen's first damage.
		StartCoroutine(DisenFall());

		yield return new WaitForSeconds(2.5f);

		Charlie.animator.Death = false;

		yield return new WaitForSeconds(1f);

		Charlie.StartLookAtTarget(NativeScenario.hero.attackable);

		yield return new WaitForSeconds(0.5f);

		yield return ShowDialog(new DialogConfig(Charlie, "hum_mis_03_ou_08_ham", 2f)); 

		// Tarelka spawns with 25000 cinematic HP, a hidden health bar and AI off, and heads for
		// MeetingPoint while the others turn to it. Its AI is only switched on once it is within 2
		// of that node.
		Tarelka = Spawn(MonsterKind.Ufo, Player.AgainstAll, UFOSpawn, true);

        Tarelka.attackable.SetMaxHpCinematic(25000);
        Tarelka.healthBar.visible = false;
		Tarelka.ai.Disable();
		Tarelka.SetTargetNode(MeetingPoint);
		girl.StartLookAtTarget(Tarelka.attackable);
		NativeScenario.hero.StartLookAtTarget(Tarelka.attackable);
		Charlie.SetTargetNode(CharlieLastPoint);

		yield return ShowDialog(new DialogConfig(Charlie, "hum_mis_03_ou_09_ham", 2f));
		Charlie.StartLookAtTarget(Tarelka.attackable);
		ShowDialog(new DialogConfig(Charlie, "hum_mis_03_ou_09_ham2", 2f));
        yield return StartCoroutine(WaitForUnitAppearsAt(Tarelka, MeetingPoint, 2));

		yield return new WaitForSeconds(1f);

		Tarelka.ai.Enable();
		// StealUnit is cast on Charlie, and the girl's spells and AI are switched back on.
		Tarelka.SpellContainer.Get(SpellKind.StealUnit).Cast(Charlie.attackable, true);
		girl.SpellContainer.AllowNextSpell = true;
		girl.ai.Enable();

		yield return new WaitForSeconds(2.5f);

		ShowDialog(new DialogConfig(NativeScenario.hero, "hum_mis_03_ou_10_vince", 2f)); 

		while(Vector3.Distance(MeetingPoint.transform.position, NativeScenario.hero.transform.position)>2) {

			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}

		// Waits for Charlie's death, then heals the hero by 10000, clears the goal and fades to
		// night over 4 seconds.
		yield return StartCoroutine(WaitForDeath(Charlie));

		NativeScenario.hero.attackable.AddHP(10000);
		The.ui.ClearGoal();

		yield return new WaitForSeconds(0.3f);

		StartCoroutine(SetNight(4f, new Color(0,0,0)));

		// The hero's AI and spells go off, it is detached from the graph and it plays its death
		// animation. Tarelka leaves to the right, and Win follows 4.5 seconds later.
		NativeScenario.hero.ai.Disable();
		NativeScenario.hero.SpellContainer.AllowNextSpell = false;
		NativeScenario.hero.graphTraveler.Detach();
		NativeScenario.hero.animator.Death = true;


		Tarelka.ai.Disable();
		Tarelka.StartMove(GraphDirection.Right, true);

		yield return new WaitForSeconds(4.5f);

		
		Win();
	}

	/// <summary>
	/// Once Disen takes any damage, it switches to the Neutral player and walks to DisenFallPoint
	/// with its AI on. It is destroyed ten seconds later.
	/// </summary>
	IEnumerator DisenFall() {
		yield return StartCoroutine(WaitForUnitHpLessPercent(Disen.attackable, 0.999f));
		Disen.SetPlayer(The.Players.GetPlayer(Player.Neutral));
		Disen.ai.Enable();
		Disen.SetTargetNode(DisenFallPoint);
		yield return new WaitForSeconds(10);
		Disen.Destroy();
	}




}
