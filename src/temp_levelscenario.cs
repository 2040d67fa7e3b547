/*
 * Runs a test level built from a set of nodes. It spawns a very durable hero, an enemy eagle, and
 * two human saw machines with 100000 HP at different speeds, then calls Win after 300 s. Each saw
 * machine loops forever: when it comes within 5 of unit10 it is teleported back to unit01 and its
 * coroutine starts a new copy of itself. A little-girl follower is also defined. GirlHP and
 * GirlFollow share the GirlRun flag, so the catch-up logic does not override the girl's flee
 * behavior.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Random=UnityEngine.Random;
using UnityEngine.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

class temp_levelscenario : NativeScenario
{
    //instantiables
    public Transform weaponPrefab;

	//nodes
    public Node weaponDrop;

    public Node unit01;
    public Node unit02;
    public Node unit03;
    public Node unit04;
    public Node unit05;
    public Node unit06;
    public Node unit07;
    public Node unit08;
    public Node unit09;
    public Node unit10;
    public Node unit11;
    public Node unit12;
    public Node unit13;
    public Node unit14;
    public Node unit15;

    public Node HeroSpawn;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;

    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node MeetingPoint2;

	//audios
	public AudioClip helloSound;


    private Monster girl;
    private Monster S1,S2;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
    }

    IEnumerator MainScenario()
    {

        // The hero's maximum HP and auto heal are raised far above normal so the hero can survive
        // the whole 300 s run.
        NativeScenario.hero.attackable.SetMaxHpCinematic(25000);
        NativeScenario.hero.attackable.AutoHealSpeed = 750;

        Spawn(MonsterKind.Eagle, Player.Computer, unit05, false);
       S1 = Spawn(MonsterKind.SawMachine, Player.Human,unit05,false);
       S2 = Spawn(MonsterKind.SawMachine, Player.Human, unit05, false);
       S1.attackable.SetMaxHpCinematic(100000);
       S2.attackable.SetMaxHpCinematic(100000);
       // Speeds of 5 and 15 make the two machines lap the same route at different rates.
       S1.graphTraveler.SetSpeed(5);
       S2.graphTraveler.SetSpeed(15);
        StartCoroutine(S1move());
        StartCoroutine(S2move());

       yield return new WaitForSeconds(300);
       Win();
    }
    /// <summary>
    /// Each pass waits for the arrival, teleports the machine, pauses 1 s and starts a fresh
    /// coroutine, so at most one loop per machine is waiting at a time.
    /// </summary>
    IEnumerator S1move()
    {

        yield return StartCoroutine(WaitForUnitAppearsAt(S1, unit10, 5));
        S1.graphTraveler.SetGraphPosition(unit01.GetAnyGraphPosition());
        yield return new WaitForSeconds(1);
        StartCoroutine(S1move());
    }
    IEnumerator S2move()
    {

        yield return StartCoroutine(WaitForUnitAppearsAt(S2, unit10, 5));
        S2.graphTraveler.SetGraphPosition(unit01.GetAnyGraphPosition());
        yield return new WaitForSeconds(1);
        StartCoroutine(S2move());
    }
    /// <summary>
    /// Both creep loops spawn one unit every 15 s and never end on their own.
    /// </summary>
    IEnumerator Creep1()
    {
        while (true)
        {

            Spawn(MonsterKind.SteamoCopterBoss, Player.Computer, unit03, true);
            yield return new WaitForSeconds(15);
        }
    }
    IEnumerator Creep2()
    {
        while (true)
        {
            Spawn(MonsterKind.CannonSmall, Player.Computer, unit04, true);
            yield return new WaitForSeconds(15);
        }
    }
    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());

        Lose();
    }
    /// <summary>
    /// True while the girl is fleeing after taking damage; GirlFollow only speeds her up when it is
    /// false.
    /// </summary>
    public bool GirlRun=false;
    /// <summary>
    /// Spawns the girl next to the hero as a slow, AI-less follower with high HP and auto heal. It
    /// then starts the damage watcher and the catch-up watcher, which each restart themselves.
    /// </summary>
    IEnumerator LittleGirl()
    {
        girl = Spawn(MonsterKind.RevoGirlSmall, Player.HumanAlly, HeroSpawn, false);
        GirlRun = false;
        girl.graphTraveler.SetSpeed(1.5f);
        girl.SpellContainer.AllowNextSpell = false;
        girl.attackable.SetMaxHpCinematic(3000);
        girl.attackable.AutoHealSpeed = 50;

        girl.ai.Disable();
        girl.healthBar.visible = false;
        girl.Follow(NativeScenario.hero.graphTraveler, 1.5f);
        StartCoroutine(GirlHP());
        StartCoroutine(GirlFollow());
        yield break;
    }

    IEnumerator GirlHP()
    {
        yield return new WaitForSeconds(.5f);
        // Any hit that takes her below 99.9 % HP starts the flee sequence, so even a small scratch
        // counts.
        yield return StartCoroutine(WaitForUnitHpLessPercent(girl.attackable, 0.999f));
        GirlRun = true;
        girl.Unfollow();
        girl.graphTraveler.SetSpeed(2.5f);
        // Random.Range with int bounds 0 and 2 returns 0 or 1, giving each of the two lines an
        // even chance.
        if (Random.Range(0, 2) == 1)
            ShowDialog(new DialogConfig(girl, "gir_hp_dia_05", 2, null,null, false));
        else
            ShowDialog(new DialogConfig(girl, "gir_hp_dia_06", 2, null, null, false));

        // While fleeing she is invulnerable and runs at 2.5 toward MeetingPoint. After 5 s she
        // stops and faces the hero.
        girl.attackable.SetInvul();
        girl.SetTargetNode(MeetingPoint);        
        yield return new WaitForSeconds(5f);
        girl.StopMove();
        girl.StartLookAtTarget(NativeScenario.hero.attackable);
        yield return new WaitForSeconds(1f);
        // She stays put until she has healed back above 99.9 %. She then follows the hero again,
        // and once the hero is within 3 her category is restored and the watcher restarts for the
        // next hit.
        yield return StartCoroutine(WaitForUnitHpMorePercent(girl.attackable, 0.999f));

        if (Random.Range(0, 2) == 1)
            yield return ShowDialog(new DialogConfig(girl, "gir_hp_dia_07", 2, null, null, false));
        else
            yield return ShowDialog(new DialogConfig(girl, "gir_hp_dia_08", 2, null, null, false));
      
        GirlRun = false;
        girl.graphTraveler.SetSpeed(1.5f);
        girl.Follow(NativeScenario.hero.graphTraveler,1.5f);
        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.RevoGirlSmall, 3));
        girl.attackable.RestoreCategory();

        StartCoroutine(GirlHP());    
    }
    /// <summary>
    /// Runs about every 3 s. If the hero exists, is more than 2 away and the girl is not fleeing,
    /// her speed goes up to 3.5 until the hero is within 3, then drops back to the normal 1.5.
    /// Otherwise it waits 1 s and then 2 s before checking again.
    /// </summary>
    IEnumerator GirlFollow()
    {
        if (The.Players.Local.Hero != null && Vector3.Distance(The.Players.Local.Hero.transform.position, girl.transform.position) > 2 && GirlRun==false)
        { 
            girl.graphTraveler.SetSpeed(3.5f);
            yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.RevoGirlSmall, 3));
            girl.graphTraveler.SetSpeed(1.5f);
        }
        else
        {
            yield return new WaitForSeconds(1);
        }
        yield return new WaitForSeconds(2);
        StartCoroutine(GirlFollow());

    }

}
