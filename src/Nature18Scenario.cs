/*
 * Runs a mission where two neutral elf archers join the hero after an intro dialog, while
 * Player.ComputerAlly units are placed and set moving. A SteamoCopter patrols between MeetingPoint
 * and MeetingPoint1. A SteamTank walks a two-node loop, driven by a chain of coroutines started by
 * name, and its AI stays off until it is hurt or the hero comes near. A Hammer leads a column on
 * patrol, and a SawMachine waits at SpawnPoint2. The lose and win coroutines each wait on a
 * default condition and then play a short cinematic ending.
 */
using System.Collections;
using UnityEngine;

class Nature18Scenario : NativeScenario
{

    public Node 
		HeroSpawn,
		ArcherPoint1,
		ArcherPoint2,
		SpawnPoint,
		SpawnPoint1,
		SpawnPoint2,
		MeetingPoint,
		MeetingPoint1,
		MeetingPoint2,
		MeetingPoint3,
		MeetingPoint4,
		MeetingPoint5;
		
	public AudioClip
		helloSound;
		
	Monster
		Cr1,
		Cr2,
		SL;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);

        StartCoroutine(MainScenario());
        StartCoroutine(Creep1());
        StartCoroutine(Creep2());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true);
		
		Monster Arch1 = Spawn(MonsterKind.ElfArcher, Player.Neutral, ArcherPoint1);
        Monster Arch2 = Spawn(MonsterKind.ElfArcher, Player.Neutral, ArcherPoint2);
        
        yield return new WaitForSeconds(1.5f);
		
		Arch1.animator.Running = true;
		// The archers trail the hero at 5 and 6.5 units. After the dialog Arch2 closes to 4, and
		// both are moved from Neutral to HumanAlly.
		Arch1.Follow(hero.graphTraveler, 5f);
		Arch1.graphTraveler.SetSpeed(3.0f);
		
		Arch2.animator.Running = true;
		Arch2.Follow(hero.graphTraveler, 6.5f);
		Arch2.graphTraveler.SetSpeed(3.0f);
		
		yield return StartCoroutine(ShowDialogsList(0.5f,
            new DialogConfig(hero, "nature_mis_18_in_1_atara", 2.5f),
            new DialogConfig(Arch1, "nature_mis_18_in_2_arch",  3.5f),
			new DialogConfig(hero, "nature_mis_18_in_3_atara", 4.5f)));
										
		yield return new WaitForSeconds(0.5f);
		
		Arch2.Follow(hero.graphTraveler, 4f);
		
		Arch1.SetPlayer(The.Players.HumanAlly);
		Arch2.SetPlayer(The.Players.HumanAlly);
		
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

        yield return StartCoroutine(ShowDialogsList(0.5f,
		    new DialogConfig(hero, "nature_mis_18_ou_1_atara", 1.5f, null, "end")
        ));

		yield return new WaitForSeconds(2.0f);
		
		Win();
    }

    IEnumerator Creep1 ()
    {
		// Both creeps spawn with a null node. Cr2 has its AI disabled and is steered by
		// SetTargetNode through the Patrole2 steps instead.
		Cr1 = Spawn (MonsterKind.SteamoCopter, Player.ComputerAlly, null);

		Patrol (Cr1, MeetingPoint, MeetingPoint1);
		
		Cr2 = Spawn (MonsterKind.SteamTank, Player.ComputerAlly, null);

		Cr2.ai.Disable ();
		Cr2.SetTargetNode (MeetingPoint2);

		// Started by name so the steps can address the chain through string StartCoroutine and
		// StopCoroutine. Step1 waits until Cr2 is within 3 units of MeetingPoint2 and pauses 3
		// seconds, Step2 retargets to MeetingPoint3, Step3 waits and pauses there, and Step4
		// retargets to MeetingPoint2 and starts Step1 again. A step that finds Cr2 dead starts no
		// successor, so the loop ends.
		StartCoroutine ("Patrole2Step1");

		// Two triggers wake Cr2's AI: this watcher fires when its HP drops below 99 percent, and
		// the wait below fires when the hero comes within 6 units. Whichever fires second just
		// calls Enable again.
		StartCoroutine (Cr2HP ());

		yield return StartCoroutine (WaitForHeroAppearsAt (Cr2, 6.0f));

		Cr2.ai.Enable ();
    }
	
	IEnumerator Cr2HP ()
	{
		yield return StartCoroutine (WaitForUnitHpLessPercent (Cr2.attackable, 0.99f));

		Cr2.ai.Enable ();
	}

	IEnumerator Patrole2Step1 ()
	{
		if (Cr2.IsAlive ())
		{
			yield return StartCoroutine (WaitForUnitAppearsAt (Cr2, MeetingPoint2, 3f));
		
			yield return new WaitForSeconds (3.0f);

			StartCoroutine ("Patrole2Step2");
		}
		else
		{
			StopCoroutine (
				"Patrole2Step1"
			);
		}
	}

	IEnumerator Patrole2Step2 ()
	{
		if (Cr2.IsAlive ())
		{
			Cr2.SetTargetNode (MeetingPoint3);
			
			StartCoroutine ("Patrole2Step3");
			yield break;
		}
		else
		{
			StopCoroutine (
				"Patrole2Step2"
			);
		}
	}

	IEnumerator Patrole2Step3 ()
	{
		if (Cr2.IsAlive ())
		{
			yield return StartCoroutine (WaitForUnitAppearsAt (Cr2, MeetingPoint3, 3f));
		
			yield return new WaitForSeconds (3.0f);

			StartCoroutine ("Patrole2Step4");
		}
		else
		{
			StopCoroutine (
				"Patrole2Step3"
			);
		}
	}

	IEnumerator Patrole2Step4 ()
	{
		if (Cr2.IsAlive ())
		{
			Cr2.SetTargetNode (MeetingPoint2);
			
			StartCoroutine ("Patrole2Step1");
			yield break;
		}
		else
		{
			StopCoroutine (
				"Patrole2Step4"
			);
		}
	}

    IEnumerator Creep2 ()
    {		
		SL = Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint);
		Monster H1 = Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, false);
		
		Monster G1 = Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
		Monster G2 = Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
		Monster G3 = Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
		Monster G4 = Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint1, false);
		
		Spawn (MonsterKind.SawMachine, Player.ComputerAlly, SpawnPoint2);
				
        // Follow distances of 1, 2, 3, 4 and 2.5 spread the column behind SL, and only SL gets the
        // patrol between MeetingPoint4 and MeetingPoint5.
        H1.Follow (SL.graphTraveler, 1f);
        
        G1.Follow (SL.graphTraveler, 2f);
        G2.Follow (SL.graphTraveler, 3f);
        G3.Follow (SL.graphTraveler, 4f);
        G4.Follow (SL.graphTraveler, 2.5f);
        
        Patrol (SL, MeetingPoint4, MeetingPoint5);
        
        yield break;
    }
}
