/*
 * Runs a mission with two copter squads and a fixed field of Player.ComputerAlly infantry,
 * alongside an intro dialog and the lose and win coroutines. Each squad has a patrolling leader
 * and three SteamoCopters that follow it with their AI disabled. A follower is released on its own
 * once its HP falls below 99 percent. All living followers of a squad get their AI enabled when
 * the leader is hurt in the same way, or when the hero comes within 5 units of the leader. Creep3
 * fills SpawnPoint to SpawnPoint9 with RevoGirls and Hammers.
 */
using System.Collections;
using UnityEngine;

class Nature19Scenario : NativeScenario
{
    public Node
	    HeroSpawn,
        SpawnPoint,
        SpawnPoint1,
        SpawnPoint2,
        SpawnPoint3,
        SpawnPoint4,
        SpawnPoint5,
        SpawnPoint6,
        SpawnPoint7,
        SpawnPoint8,
        SpawnPoint9,
        MeetingPoint,
        MeetingPoint1,
        MeetingPoint2,
        MeetingPoint3;
	
	public AudioClip
		helloSound;
		
	/// <summary>
	/// These are fields, not locals, because the HP watcher coroutines read them after Creep1 and
	/// Creep2 have moved on to their waits.
	/// </summary>
	Monster
		SL1,
		SL2,
		SM1,
		SM2,
		SM3,
		SM4,
		SM5,
		SM6;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);

        // All of these start in the same frame. Creep1, Creep2 and Creep3 spawn their units during
        // this call, since they reach no yield before their spawning is done.
        StartCoroutine(MainScenario());
        StartCoroutine(Creep1());
        StartCoroutine(Creep2());
        StartCoroutine(Creep3());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {                  
		The.ui.SetCinematicMode(true);
		
		yield return new WaitForSeconds(1.5f);
		
		yield return StartCoroutine(
            ShowDialogsList(0.5f,
                new DialogConfig(hero, "nature_mis_19_in_1_atara", 3.5f),
                new DialogConfig(hero, "nature_mis_19_in_2_atara", 3.5f))
        );

		yield return new WaitForSeconds(0.5f);
		
		The.ui.SetCinematicMode(false);
		The.ui.SetGoal("tut_step_07R_goa_02");
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine (DefaultLoseCondition ());
		
		The.ui.SetCinematicMode(true);

        yield return new WaitForSeconds(3.0f);

        Lose();
    }

    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        
        PreWin();

        The.ui.SetCinematicMode(true);

        GameLogic.CollectAllResources();
        
        MoveAllMonstersToRight();
        
        yield return new WaitForSeconds(1.5f);

        yield return StartCoroutine(
            ShowDialogsList(0.5f,
                new DialogConfig(hero, "nature_mis_19_ou_1_atara", 3.5f, null, "end")
            )
        );

		yield return new WaitForSeconds(2.0f);
		
		Win();
    }

    IEnumerator Creep1()
    {       
		// SL1 has to exist before the followers, because each one's Follow target is
		// SL1.graphTraveler.
		SL1 = Spawn (MonsterKind.SteamoCopter, Player.ComputerAlly, null);
		
		Patrol (SL1, MeetingPoint, MeetingPoint1);
				
		SM1 = Spawn (MonsterKind.SteamoCopter, Player.ComputerAlly, null, false);
		
		SM1.ai.Disable ();
		SM1.Follow (SL1.graphTraveler, 2.5f);
		
		// SM1 is assigned before its watcher starts, because StartCoroutine runs SM1HP up to its
		// first yield at once, and that first step already reads SM1.attackable.
		StartCoroutine (SM1HP ());
		
		SM2 = Spawn (MonsterKind.SteamoCopter, Player.ComputerAlly, null, false);
		
		SM2.ai.Disable ();
		SM2.Follow (SL1.graphTraveler, 5f);

		StartCoroutine (SM2HP ());
		
		SM3 = Spawn (MonsterKind.SteamoCopter, Player.ComputerAlly, null, false);

		SM3.ai.Disable ();
		SM3.Follow (SL1.graphTraveler, 7.5f);
				
		StartCoroutine (SM3HP ());
		
		StartCoroutine (SL1HP ());
		
		// Once the hero is within 5 units of SL1, every follower still alive has its AI enabled.
		// Unlike the per-unit watchers, this calls only Enable and not Unfollow.
		yield return StartCoroutine (WaitForHeroAppearsAt (SL1, 5.0f));
		
		// The IsAlive checks skip followers already killed. A follower whose AI is already on
		// simply gets Enable again.
		if (SM1.IsAlive ())
		{
			SM1.ai.Enable ();
		}
		
		if (SM2.IsAlive ())
		{
			SM2.ai.Enable ();
		}
		
		if (SM3.IsAlive ())
		{
			SM3.ai.Enable ();
		}
    }
    
    /// <summary>
    /// Fires when SM1's HP drops below 99 percent of its maximum; for example, with 200 max HP it
    /// fires once HP goes under 198. SM1 then stops following and its own AI takes over.
    /// </summary>
    IEnumerator SM1HP ()
    {
		yield return StartCoroutine (WaitForUnitHpLessPercent (SM1.attackable, 0.99f));
		
		SM1.Unfollow ();
		SM1.ai.Enable ();
    }
    
    IEnumerator SM2HP ()
    {
		yield return StartCoroutine (WaitForUnitHpLessPercent (SM2.attackable, 0.99f));
		
		SM2.Unfollow ();
		SM2.ai.Enable ();
    }
    
    IEnumerator SM3HP ()
    {
		yield return StartCoroutine (WaitForUnitHpLessPercent (SM3.attackable, 0.99f));
		
		SM3.Unfollow ();
		SM3.ai.Enable ();
    }
    
    /// <summary>
    /// When the leader is hurt below 99 percent, all living followers have their AI enabled, but
    /// they are not unfollowed.
    /// </summary>
    IEnumerator SL1HP ()
    {
		yield return StartCoroutine (WaitForUnitHpLessPercent (SL1.attackable, 0.99f));
		
		if (SM1.IsAlive ())
		{
			SM1.ai.Enable ();
		}
		
		if (SM2.IsAlive ())
		{
			SM2.ai.Enable ();
		}
		
		if (SM3.IsAlive ())
		{
			SM3.ai.Enable ();
		}
    }
    
    /// <summary>
    /// Same setup as Creep1 for the second squad, which patrols between MeetingPoint2 and
    /// MeetingPoint3, with follow distances of 2.5, 4 and 7.5 instead of 2.5, 5 and 7.5.
    /// </summary>
    IEnumerator Creep2 ()
    {		
		SL2 = Spawn (MonsterKind.SteamoCopter, Player.ComputerAlly, null);
		
		Patrol (SL2, MeetingPoint2, MeetingPoint3);
			
		SM4 = Spawn (MonsterKind.SteamoCopter, Player.ComputerAlly, null, false);
		
		SM4.ai.Disable ();
		SM4.Follow (SL2.graphTraveler, 2.5f);
		
		StartCoroutine (SM4HP ());
		
		SM5 = Spawn (MonsterKind.SteamoCopter, Player.ComputerAlly, null, false);
		
		SM5.ai.Disable ();
		SM5.Follow (SL2.graphTraveler, 4f);

		StartCoroutine (SM5HP ());
		
		SM6 = Spawn (MonsterKind.SteamoCopter, Player.ComputerAlly, null, false);

		SM6.ai.Disable ();
		SM6.Follow (SL2.graphTraveler, 7.5f);

		StartCoroutine (SM6HP ());
		
		StartCoroutine (SL2HP ());
		
		yield return StartCoroutine (WaitForHeroAppearsAt (SL2, 5.0f));

		if (SM4.IsAlive ())
		{
			SM4.ai.Enable ();
		}
		
		if (SM5.IsAlive ())
		{
			SM5.ai.Enable ();
		}
		
		if (SM6.IsAlive ())
		{
			SM6.ai.Enable ();
		}
    }
    
    
    /// <summary>
    /// SM4HP to SM6HP and SL2HP repeat the SM1HP to SL1HP watchers using the second squad's fields.
    /// </summary>
    IEnumerator SM4HP ()
    {
		yield return StartCoroutine (WaitForUnitHpLessPercent (SM4.attackable, 0.99f));
		
		SM4.Unfollow ();
		SM4.ai.Enable ();
    }
    
    IEnumerator SM5HP ()
    {
		yield return StartCoroutine (WaitForUnitHpLessPercent (SM5.attackable, 0.99f));
		
		SM5.Unfollow ();
		SM5.ai.Enable ();
    }
    
    IEnumerator SM6HP ()
    {
		yield return StartCoroutine (WaitForUnitHpLessPercent (SM6.attackable, 0.99f));
		
		SM6.Unfollow ();
		SM6.ai.Enable ();
    }
    
    IEnumerator SL2HP ()
    {
		yield return StartCoroutine (WaitForUnitHpLessPercent (SL2.attackable, 0.99f));
		
		if (SM4.IsAlive ())
		{
			SM4.ai.Enable ();
		}
		
		if (SM5.IsAlive ())
		{
			SM5.ai.Enable ();
		}
		
		if (SM6.IsAlive ())
		{
			SM6.ai.Enable ();
		}
    }
    
    IEnumerator Creep3 ()
    {		
		// Three RevoGirls each at SpawnPoint, SpawnPoint1, SpawnPoint2, SpawnPoint5, SpawnPoint6
		// and SpawnPoint7, and two Hammers each at SpawnPoint3, SpawnPoint4, SpawnPoint8 and
		// SpawnPoint9, giving 18 RevoGirls and 8 Hammers. No orders are given after spawning.
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint);
		
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1);

		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint2);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint2);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint2);
		
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint3);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint3);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint4);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint4);

		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint5);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint5);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint5);
		
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint6);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint6);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint6);

		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint7);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint7);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint7);
		
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint8);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint8);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint9);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint9);
		
		yield break;
    }
}
