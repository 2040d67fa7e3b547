/*
 * Runs an escort mission in which a small ally girl follows the hero and flees when hurt.
 * StartScenario starts LittleGirl first, and LittleGirl assigns girl before its first yield, so
 * the dialogue in MainScenario and WinCondition can refer to her. GirlHP and GirlFollow both
 * change the girl's speed and following, and they share GirlRun so that catch-up speed is not
 * applied while she flees or recovers. Dialogue and goal texts are passed as keys.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

internal class Level05scenario : Tutorial
{
    public Node HeroSpawn;
    public Node SpawnPoint;
    public Node SpawnPoint1;
    public Node SpawnPoint2;
    public Node SpawnPoint3;
    public Node MeetingPoint;
    public Node GirlSpawn;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public Node MonsterSpawn3;
    public AudioClip helloSound;
    public Texture2D PlayIccon;
    /// <summary>
    /// True from the moment GirlHP sends the girl running until she recovers. While it is set,
    /// GirlFollow skips its speed boost.
    /// </summary>
    public bool GirlRun;
    private Monster girl;
        
        
    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(LittleGirl());
        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }
    private IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode();

        // Cinematic mode stays on until WaitForHeroAppearsWith finds the hero with the girl and
        // the two opening lines have played, 0.5 seconds apart.
        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.RevoGirlSmall, 3f));
        yield return StartCoroutine(ShowDialogsList(0.5f,
        new DialogConfig(girl, "hum_mis_05_in_01_kid", 2f, null, "start"),
        new DialogConfig(NativeScenario.hero, "hum_mis_05_ig_01_vince", 3f, null, "start")
        ));

        The.ui.SetCinematicMode(false);
        The.ui.SetGoal("tut_step_07R_goa_02");

        yield return new WaitForSeconds(10f);

        // The health hint runs only if healing has not been used yet, and it is not awaited, so
        // the tier-upgrade tutorial starts at once.
        if (!Healing.wereUsed)
        {

            StartCoroutine(HeroHP(true, true));
        }

        yield return StartCoroutine(Tutorial2_UpgradeTier(NativeScenario.hero, "hum_mis_02_ig_03_vince", "tut_step_07R_goa_02"));

    }

    private IEnumerator LittleGirl()
    {
        // The girl is a HumanAlly with AI and spells off and her health bar hidden, following the
        // hero at speed 1.5. With 300000 maximum HP and auto-heal 50, a hit that drops her below
        // full leaves her alive, and GirlHP can then wait for her to heal back.
        girl = Spawn(MonsterKind.RevoGirlSmall, Player.HumanAlly, GirlSpawn, false);
        GirlRun = false;
        girl.graphTraveler.SetSpeed(1.5f);
        girl.SpellContainer.AllowNextSpell = false;
        girl.attackable.SetMaxHpCinematic(300000f);
        girl.attackable.AutoHealSpeed = 50f;
        girl.ai.Disable();
        girl.healthBar.visible = false;
        girl.Follow(NativeScenario.hero.graphTraveler, 1.5f);

        StartCoroutine(GirlHP());
        StartCoroutine(GirlFollow());
        yield break;
    }

    /// <summary>
    /// One flee-and-recover cycle that ends by starting a fresh GirlHP. After each wait it checks
    /// that she is alive, and it stops the cycle if she is not.
    /// </summary>
    private IEnumerator GirlHP()
    {
        yield return new WaitForSeconds(0.5f);
        if (!Monster.IsAlive(girl))
        {
            yield break;
        }

        // The 0.9999999 threshold is crossed by any damage below full health.
        yield return StartCoroutine(WaitForUnitHpLessPercent(girl.attackable, 0.9999999f));

        if (!Monster.IsAlive(girl))
        {
            yield break;
        }

        GirlRun = true;
        girl.Unfollow();
        girl.graphTraveler.SetSpeed(2.5f);
        // Random.Range with int arguments excludes the upper bound, so it returns 0 or 1 and each
        // line has an even chance.
        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            ShowDialog(new DialogConfig(girl, "gir_hp_dia_05", duration: 2f));
        }
        else
        {
            ShowDialog(new DialogConfig(girl, "gir_hp_dia_06", duration: 2f));
        }


        // She becomes invulnerable and runs toward MeetingPoint at speed 2.5. After 10 seconds she
        // stops wherever she has reached and faces the hero if he is alive.
        girl.attackable.SetInvul();
        girl.SetTargetNode(MeetingPoint);
        

        yield return new WaitForSeconds(10f);
        if (!Monster.IsAlive(girl))
        {
            yield break;
        }

        girl.StopMove();

        if (Monster.IsAlive(NativeScenario.hero))
        {
            girl.StartLookAtTarget(NativeScenario.hero.attackable);
        }

        

        yield return new WaitForSeconds(1f);
        if (!Monster.IsAlive(girl))
        {
            yield break;
        }

        // Waits for auto-heal to bring her back above 99.9 percent before her relief line.
        yield return StartCoroutine(WaitForUnitHpMorePercent(girl.attackable, 0.999f));

        if (!Monster.IsAlive(girl))
        {
            yield break;
        }

        if (UnityEngine.Random.Range(0, 2) == 1)
        {
            yield return ShowDialog(new DialogConfig(girl, "gir_hp_dia_07", duration: 2f));
        }
        else
        {
            yield return ShowDialog(new DialogConfig(girl, "gir_hp_dia_08", duration: 2f));
        }

        if (!Monster.IsAlive(girl))
        {
            yield break;
        }
        // Back to normal speed and to following the hero, which also lets GirlFollow act again.
        GirlRun = false;
        girl.graphTraveler.SetSpeed(1.5f);

        if (Monster.IsAlive(NativeScenario.hero))
        {
            girl.Follow(NativeScenario.hero.graphTraveler, 1.5f);
        }

        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.RevoGirlSmall, 3f));

        // She stays invulnerable for 30 seconds after rejoining the hero. Only then is she
        // attackable again and the cycle restarts.
        yield return new WaitForSeconds(30f);

        if (!Monster.IsAlive(girl))
        {
            yield break;
        }

        girl.attackable.RestoreCategory();

        StartCoroutine(GirlHP());

    }





    /// <summary>
    /// Checks about every three seconds. If she is more than 2 units from the hero and not fleeing,
    /// she runs at 3.5 until WaitForHeroAppearsWith finds them together, then drops back to 1.5.
    /// Each run ends by starting a new copy of itself, so only one copy loops at a time.
    /// </summary>
    private IEnumerator GirlFollow()
    {
        if (girl != null && Monster.IsAlive(NativeScenario.hero) && Vector3.Distance(NativeScenario.hero.transform.position, girl.transform.position) > 2f && !GirlRun)
        {
            girl.graphTraveler.SetSpeed(3.5f);
            yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.RevoGirlSmall, 3f));
            girl.graphTraveler.SetSpeed(1.5f);
        }
        else
        {
            yield return new WaitForSeconds(1f);
        }
        yield return new WaitForSeconds(2f);
        StartCoroutine(GirlFollow());



    }

    /// <summary>
    /// Three seconds of cinematic mode separate DefaultLoseCondition finishing from Lose.
    /// </summary>
    private IEnumerator LoseCondition()
    {

        yield return StartCoroutine(DefaultLoseCondition());
           
        The.ui.SetCinematicMode();
        yield return new WaitForSeconds(3f);
        Lose();

    }
    private IEnumerator WinCondition()
    {
        // Once DefaultWinCondition completes, PreWin runs and the goal is cleared. All monsters
        // are moved right and the closing dialogue plays before resources are collected and Win is
        // called 1.5 seconds later.
        yield return DefaultWinCondition();

        PreWin();
          
        The.ui.ClearGoal();


        The.ui.SetCinematicMode(true, false);
        

        MoveAllMonstersToRight();

        yield return new WaitForSeconds(0.5f);

        yield return StartCoroutine(ShowDialogsList(0.5f,

         new DialogConfig(NativeScenario.hero, "hum_mis_05_ou_01_vince", duration: 2f, null, "end"),
         new DialogConfig(girl, "hum_mis_05_ou_02_kid", duration: 3f, null, "end"),
         new DialogConfig(NativeScenario.hero, "hum_mis_05_ou_04_vince", duration: 2.5f, null, "end")

         ));

        GameLogic.CollectAllResources();
        yield return new WaitForSeconds(1.5f);
        Win();
    }


}
