/*
 * Sets up a mission where the hero starts at HeroSpawn and StartScenario launches several
 * coroutines that run side by side: an intro cutscene, two one-shot spawners for
 * Player.ComputerAlly units, and the lose and win watchers. The intro spawns a neutral RevoGirl
 * that trails the hero through the dialog and then runs off to GirlPointEscape. The spawners put
 * five cannons on SpawnPoint to SpawnPoint4 and a wave of Hammers and RevoGirls, some on those
 * same nodes. Winning collects resources, walks the hero to MeetingPoint2 with forced per-frame
 * moves, plays a closing line and calls Win.
 */
using System.Collections;
using UnityEngine;

class Nature17Scenario : NativeScenario
{
    public Node
	    HeroSpawn,
	    GirlPoint,
		GirlPointEscape,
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
        SpawnPoint10,
        SpawnPoint11,
        SpawnPoint12,
        SpawnPoint13,
        SpawnPoint14,
        SpawnPoint15,
        SpawnPoint16,
        SpawnPoint17,
	    MeetingPoint,
	    MeetingPoint1,
	    MeetingPoint2;
	        
	Monster girl;
	public AudioClip helloSound;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);

        // StartCoroutine runs each routine up to its first yield at once, so Creep1 and Creep2,
        // which reach no yield before their yield break, do all their spawning inside this call.
        StartCoroutine(MainScenario());
        StartCoroutine(Creep1());
        StartCoroutine(Creep2());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {                  
        The.ui.SetCinematicMode(true);
	
		yield return new WaitForSeconds(0.5f);
		
		// During the dialog she keeps 3.5 units behind the hero at speed 2.5.
		Monster girlBig = Spawn(MonsterKind.RevoGirl, Player.Neutral, GirlPoint, true);
		girlBig.graphTraveler.SetSpeed(2.5f);
		girlBig.Follow(hero.graphTraveler, 3.5f);

		yield return new WaitForSeconds(1.5f);

		yield return StartCoroutine(
            ShowDialogsList(0.5f,
                new DialogConfig(girlBig, "nature_mis_17_in_1_nica", 5.0f),
                new DialogConfig(hero, "nature_mis_17_in_2_atara", 4.0f),
                new DialogConfig (girlBig, "nature_mis_17_in_3_nica", 2.5f))
        );

		yield return new WaitForSeconds(0.5f);

        The.ui.SetCinematicMode(false);

		// Once the player has control again, she stops following and runs to GirlPointEscape at
		// the faster speed of 4.0.
		yield return new WaitForSeconds(1.5f);
		girlBig.Unfollow();
		girlBig.SetTargetNode(GirlPointEscape);
		girlBig.animator.Running = true;
		girlBig.graphTraveler.SetSpeed(4.0f);
		
		// She is destroyed after a fixed 8 seconds, whether or not she has reached
		// GirlPointEscape.
		yield return new WaitForSeconds(8.0f);
		
		girlBig.Destroy();
								 
    }

    IEnumerator LoseCondition()
    {
        // When DefaultLoseCondition finishes, the UI turns cinematic and Lose follows 3 seconds
        // later.
        yield return StartCoroutine (DefaultLoseCondition ());

        The.ui.SetCinematicMode(true);

        yield return new WaitForSeconds(3.0f);

        Lose();
    }

    IEnumerator WinCondition()
    {       
        // Nothing below runs until DefaultWinCondition completes; PreWin is called before the
        // cinematic mode and resource collection.
        yield return DefaultWinCondition();
        
        PreWin();

        The.ui.SetCinematicMode(true);

        GameLogic.CollectAllResources();
        
        MoveAllMonstersToRight();

		// The first loop moves the hero right until he is at least 8 units from MeetingPoint2. The
		// second walks him towards it until he is back within 8 units. If he starts inside the
		// radius he first walks out of it and then reaches it from the other side.
		while (Vector3.Distance (MeetingPoint2.transform.position, hero.transform.position) < 8.0f)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}
		
        while (Vector3.Distance (MeetingPoint2.transform.position, hero.transform.position) > 8.0f)
        {
            // The direction is worked out again from the current positions on every frame.
            The.Players.Local.MoveHeroOneFrame(Graph.GetDirection(hero.transform.position, MeetingPoint2.transform.position));
	        yield return null;
        }

		yield return new WaitForSeconds(1.5f);

		// The closing line passes null and "end" as extra DialogConfig arguments, which the intro
		// lines do not; Win follows 2 seconds after it.
		yield return StartCoroutine(ShowDialogsList (0.5f,
		    new DialogConfig (hero, "nature_mis_17_ou_1_atara", 3.5f, null, "end")));

		yield return new WaitForSeconds(2.0f);
		
		Win();
    }

    IEnumerator Creep1()
    {             
		
		// One CannonSmall goes on each node from SpawnPoint to SpawnPoint4. Each gets a simple AI,
		// and AllowMove is cleared before Enable, so movement is already off when the AI starts.
		Monster CM1 = Spawn (MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint, false);
		Monster CM2 = Spawn (MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint1, false);
		Monster CM3 = Spawn (MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint2, false);
		Monster CM4 = Spawn (MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint3, false);
		Monster CM5 = Spawn (MonsterKind.CannonSmall, Player.ComputerAlly, SpawnPoint4, false);

		CM1.SetSimpleAi ();

		CM1.ai.AllowMove = false;
		CM1.ai.Enable ();

		CM2.SetSimpleAi ();

		CM2.ai.AllowMove = false;
		CM2.ai.Enable ();
		
		CM3.SetSimpleAi ();

		CM3.ai.AllowMove = false;
		CM3.ai.Enable ();
		
		CM4.SetSimpleAi ();

		CM4.ai.AllowMove = false;
		CM4.ai.Enable ();
		
		CM5.SetSimpleAi ();

		CM5.ai.AllowMove = false;
		CM5.ai.Enable ();
		
		yield break;
    }

    IEnumerator Creep2()
    {    
		// Ten Hammers: two each at SpawnPoint and SpawnPoint1, and one each at SpawnPoint2 to
		// SpawnPoint7. SpawnPoint to SpawnPoint4 also hold the cannons from Creep1.
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint, true);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, true);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint1, true);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint2, true);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint5, true);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint3, true);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint6, true);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint4, true);
		Spawn (MonsterKind.Hammer, Player.ComputerAlly, SpawnPoint7, true);
		
		// One RevoGirl on each node from SpawnPoint8 to SpawnPoint17, ten in all.
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint8, true);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint9, true);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint10, true);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint11, true);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint12, true);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint13, true);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint14, true);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint15, true);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint16, true);
		Spawn (MonsterKind.RevoGirl, Player.ComputerAlly, SpawnPoint17, true);
		
		yield break;
    }
}
