/*
 * Scripts the second level as a chain of coroutines. StartScenario spawns the hero and three
 * computer archers, then starts the main, win, lose and hero-health coroutines side by side.
 * MainScenario spawns Nica as a human ally who follows the hero, plays the intro dialogs and then
 * starts Tutorial. Tutorial runs the opening cinematic and the lumbermill, upgrade and tier steps
 * in order before enemy waves and reinforcements begin. GirlHP watches Nica's health in a
 * self-restarting loop, and WinCondition plays the closing dialogs before Win.
 */
using UnityEngine;
using System.Collections;

class Level02scenario : Tutorial {

    public BuildingSpawn LumbermillPoint;
    public Node HeroSpawn;
    public Node MeetingPoint;
    public Node CharlieSpawnPoint;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public Node MonsterSpawn3;
    public Node AmbushSpawn;
    public Node AmbushSpawn1;
    public Node AmbushSpawn2;
    public Node AmbushSpawn3;
    public Node AmbushSpawn4;

    public Slot NatureMain;
    Monster Nica;

    private bool upgraded;

    protected override void StartScenario() {
        SpawnHero(Player.Human, HeroSpawn, (Vector3?)null);

        Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn, true);
        Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn1, true);
        Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, true);
       
        // These four run in parallel. Only MainScenario leads on into the tutorial; the win, lose
        // and hero-health checks watch on their own from the start.
        StartCoroutine(MainScenario());
        StartCoroutine(WinCondition());
        StartCoroutine(LoseCondition());
        StartCoroutine(HeroHP(true));
    }

    /// <summary>
    /// Each step is awaited before the next, so the lumbermill must be built and upgraded and the
    /// tier raised before StartWaves is called. Reinforcements then run alongside without being
    /// awaited.
    /// </summary>
    IEnumerator Tutorial() {
        yield return StartCoroutine(InitialCinematic());

        yield return StartCoroutine(Tutorial1_LumbermillConstruction(Nica, LumbermillPoint, "hum_mis_02_ig_02_nica"));
        yield return StartCoroutine(Tutorial8_UpgradeLumbermill(LumbermillPoint, NativeScenario.hero));

        yield return StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_02_ig_03_vince", "tut_step_07R_goa_02"));

        StartWaves();
        StartCoroutine(Tutorial7_Reinforcements(true));
    }

    IEnumerator InitialCinematic() {
        GameUIPanel.UpdateSpellButtons();

        yield return new WaitForSeconds(0.5f);
        SimpleDialog dialog = Dialogs.MakeSimple(new DialogConfig(NativeScenario.hero, "hum_mis_02_ig_01_nica", 100));

        yield return new WaitForSeconds(0.5f);
        // Drives the hero right one frame at a time until it is within 5 units of the lumbermill
        // point. The null check stops the walk if the hero is gone.
        while(NativeScenario.hero != null && Vector3.Distance(NativeScenario.hero.transform.position,LumbermillPoint.transform.position)>5) {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);

            yield return null;
        }

        yield return new WaitForSeconds(1);

        // Cinematic mode was turned on at the start of MainScenario. It is only released here,
        // once the walk is done, and the opening dialog is closed with it.
        The.ui.SetCinematicMode(false);
        dialog.Close();
    }

    IEnumerator MainScenario() {
        The.ui.SetCinematicMode(true);

        // Nica is spawned with a null node on the human-ally side and follows the hero at 2.5. Her
        // 2500 cinematic HP and auto-heal of 50 let her climb back past GirlHP's thresholds over
        // time.
        Nica = Spawn(MonsterKind.RevoGirl, Player.HumanAlly, null, false);
        Nica.attackable.SetMaxHpCinematic(2500);
        Nica.attackable.AutoHealSpeed = 50;
        Nica.Follow(NativeScenario.hero.graphTraveler, 2.5f);

        StartCoroutine(GirlHP());

        Debug.Log("Revogirl:" + Nica, Nica.gameObject);
        Debug.Log("Hero:" + NativeScenario.hero, NativeScenario.hero.gameObject);
        Debug.Log("Hero graphTraveler:" + NativeScenario.hero.graphTraveler, NativeScenario.hero.graphTraveler.gameObject);
        // The intro dialogs wait on WaitForHeroAppearsWith with RevoGirl and a distance of 3.
        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.RevoGirl, 3));

        yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(Nica, "hum_mis_02_in_01_nica", 2.5f, category: "level02_intro"),
            new DialogConfig(NativeScenario.hero, "hum_mis_02_in_02_vince", 2.5f, category: "level02_intro"),
            new DialogConfig(Nica, "hum_mis_02_in_03_nica", 3f, category: "level02_intro"),
            new DialogConfig(NativeScenario.hero, "hum_mis_02_in_04_vince", 3, category: "level02_intro")
            ));

        
        StartCoroutine(Tutorial());
    }

    /// <summary>
    /// Loops for as long as the scenario runs, with dialogs at 65% and 45% HP. Below 25% Nica's AI
    /// is switched off and she turns invulnerable, then retreats left for her line plus 4.5 seconds
    /// and faces the hero. Once her HP passes 50% she rejoins and follows at 3. Past 65%
    /// RestoreCategory is called and the coroutine starts itself again.
    /// </summary>
    IEnumerator GirlHP() {
        yield return new WaitForSeconds(0.05f);
        yield return StartCoroutine(WaitForUnitHpLessPercent(Nica.attackable, 0.65f));
        yield return ShowDialog(new DialogConfig(Nica, "gir_hp_dia_01", 2));
        yield return StartCoroutine(WaitForUnitHpLessPercent(Nica.attackable, 0.45f));
        yield return ShowDialog(new DialogConfig(Nica, "gir_hp_dia_02", 2));
        yield return StartCoroutine(WaitForUnitHpLessPercent(Nica.attackable, 0.25f));
        Nica.ai.Disable();
        Nica.attackable.SetInvul();
        Nica.StartMove( GraphDirection.Left, true);
        yield return ShowDialog(new DialogConfig(Nica, "gir_hp_dia_03", 1.5f));
        yield return new WaitForSeconds(4.5f);
        Nica.StopMove();
        Nica.StartLookAtTarget(NativeScenario.hero.attackable);
        yield return StartCoroutine(WaitForUnitHpMorePercent(Nica.attackable, 0.5f));
        Nica.ai.Enable();
        Nica.Follow(NativeScenario.hero.graphTraveler, 3f);
        yield return ShowDialog(new DialogConfig(Nica, "gir_hp_dia_04", 2));
        yield return StartCoroutine(WaitForUnitHpMorePercent(Nica.attackable, 0.65f));
        Nica.attackable.RestoreCategory();
        StartCoroutine(GirlHP());
    }

    IEnumerator LoseCondition() {
        yield return StartCoroutine(DefaultLoseCondition());

        The.ui.SetCinematicMode(true);
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition() {
        yield return DefaultWinCondition();

        // PreWin is called first, then every monster is moved right. After one second cinematic
        // mode begins for the three closing lines, and Win follows a second after them.
        PreWin();

        MoveAllMonstersToRight();

        yield return new WaitForSeconds(1f);
        The.ui.SetCinematicMode(true);

        yield return StartCoroutine(ShowDialogsList(0.5f,
                                                    new DialogConfig(Nica, "hum_mis_02_ou_01_nica", 4, category: "win"),
                                                    new DialogConfig(NativeScenario.hero, "hum_mis_02_ou_02_vince", 2, category: "win"),
                                                    new DialogConfig(Nica, "hum_mis_02_ou_03_nica", 3.5f, category: "win")
                                                   ));


        yield return new WaitForSeconds(1f);
        Win();
    }

    /// <summary>
    /// Nothing extra happens at level start; everything begins from StartScenario.
    /// </summary>
    public override void OnStartLevel() {
    }

}
