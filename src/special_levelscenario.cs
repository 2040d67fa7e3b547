/*
 * Tutorial level that spawns the hero, sets three eagles patrolling and runs a loop of two
 * alternative routes. Reaching CrossRoad1 starts watchers for both roads. Whichever road the hero
 * enters first stops the other watcher, runs a cinematic that auto-walks the hero and teleports
 * them through that road, and then starts a watcher for the way back. Returning restarts both road
 * watchers, so the choice can be made again.
 */
using System.Collections;
using UnityEngine;

class special_levelscenario : Tutorial
{
	public Node HeroSpawn, Point1, Point2, Point3, 
	Patrol1, Patrol2, Patrol3, Patrol4, Patrol5, Patrol6, CrossRoad1,
	Road1, TeleportIn1, TeleportOut1, Exit1, BackToTop1, Back1,
	Road2, TeleportIn2, TeleportOut2, Exit2, BackToTop2, Back2,
	FirstFloorStart, FirstFloorEnd, SecondFloorStart, SecondFloorEnd, ThirdFloorStart, ThirdFloorEnd,
	ExtraCameraNode1, ExtraCameraNode2;

	public AudioClip helloSound;
	
	protected override void StartScenario()
	{
		SpawnHero(Player.Human, HeroSpawn);
		StartCoroutine(MainScenario());
		StartCoroutine(WayStart());
	}
	
	IEnumerator MainScenario()
	{
		// Each eagle spawns at its own point and patrols between its own pair of Patrol nodes.
		Monster Eagle = Spawn(MonsterKind.Eagle, Player.Computer, Point1, true);
		Monster EagleBoss = Spawn(MonsterKind.EagleBoss, Player.Computer, Point2, true);
		Monster EagleSmall = Spawn(MonsterKind.EagleSmall, Player.Computer, Point3, true);
		Patrol(Eagle, Patrol1, Patrol2);
		Patrol(EagleBoss, Patrol3, Patrol4);
		Patrol(EagleSmall, Patrol5, Patrol6);
		yield break;
	}

	IEnumerator WayStart()
	{
		yield return StartCoroutine(WaitForHeroAppearsAt(CrossRoad1, 2));
		// The coroutines are started by string name because StopCoroutine(string) can only stop
		// coroutines that were started by name. Way1 and Way2 rely on this to cancel each other.
		StartCoroutine("Way1");
		StartCoroutine("Way2");
	}
	
	IEnumerator Way1()
	{
		yield return StartCoroutine(WaitForHeroAppearsAt(Road1, 2));
		The.ui.SetCinematicMode(true);
		GameUIPanel.SkipCinematicsWithTimeout(1500, 0.5f);
		// Road1Use runs alongside the walk and performs the teleport once the hero reaches
		// TeleportIn1.
		StartCoroutine("Road1Use");
		StopCoroutine("Way2");
		// Keeps stepping the hero right while they stay within 15 units of Back1, and then while
		// within 10 units of SecondFloorStart. Each loop ends once the hero moves past that
		// distance.
		while(Vector3.Distance(Back1.transform.position, hero.transform.position)<15)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}
		while(Vector3.Distance(SecondFloorStart.transform.position, hero.transform.position)<10)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}
		The.ui.SetCinematicMode(false);
		// Stops the teleport watcher in case the walk ended before the hero reached TeleportIn1.
		StopCoroutine("Road1Use");
		StartCoroutine("BackTop1");
	}

	IEnumerator Road1Use()
	{
		yield return StartCoroutine(WaitForHeroAppearsAt(TeleportIn1, 2));
		// Moves the hero onto the exit node's graph position and turns ExtraCameraNode1 into a
		// camera node. The camera graph is rebuilt so the change takes effect.
		hero.graphTraveler.SetGraphPosition(TeleportOut1.GetAnyGraphPosition());
		ExtraCameraNode1.NodeKind = NodeKind.Camera;
		The.gameLogic.cameraScroller.RebuildGraph();
	}

	IEnumerator Way2()
	{
		yield return StartCoroutine(WaitForHeroAppearsAt(Road2, 2));
		The.ui.SetCinematicMode(true);
		GameUIPanel.SkipCinematicsWithTimeout(1500, 0.5f);
		StartCoroutine("Road2Use");
		StopCoroutine("Way1");
		while(Vector3.Distance(Back2.transform.position, hero.transform.position)<15)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}
		while(Vector3.Distance(ThirdFloorStart.transform.position, hero.transform.position)<10)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
			yield return null;
		}
		The.ui.SetCinematicMode(false);
		StopCoroutine("Road2Use");
		StartCoroutine("BackTop2");
	}

	IEnumerator Road2Use()
	{
		yield return StartCoroutine(WaitForHeroAppearsAt(TeleportIn2, 2));
		hero.graphTraveler.SetGraphPosition(TeleportOut2.GetAnyGraphPosition());
		ExtraCameraNode1.NodeKind = NodeKind.Camera;
		The.gameLogic.cameraScroller.RebuildGraph();
	}

	IEnumerator BackTop1()
	{
		StopCoroutine("Way1");
		yield return StartCoroutine(WaitForHeroAppearsAt(BackToTop1, 2));
		The.ui.SetCinematicMode(true);
		GameUIPanel.SkipCinematicsWithTimeout(1500, 0.5f);
		StartCoroutine("BackRoad1Use");
		// Walks the hero left while within 15 units of Exit1 and then of FirstFloorEnd. Afterwards
		// both road watchers are restarted so the loop can repeat.
		while(Vector3.Distance(Exit1.transform.position, hero.transform.position)<15)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
			yield return null;
		}
		while(Vector3.Distance(FirstFloorEnd.transform.position, hero.transform.position)<15)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
			yield return null;
		}
		The.ui.SetCinematicMode(false);
		StopCoroutine("BackRoad1Use");
		StartCoroutine("Way1");
		StartCoroutine("Way2");
	}
	
	IEnumerator BackRoad1Use()
	{
		yield return StartCoroutine(WaitForHeroAppearsAt(TeleportOut1, 2));
		hero.graphTraveler.SetGraphPosition(TeleportIn1.GetAnyGraphPosition());
		// Reverses Road1Use. It sends the hero from TeleportOut1 back to TeleportIn1 and sets
		// ExtraCameraNode1 back to a non-camera node before rebuilding the camera graph.
		ExtraCameraNode1.NodeKind = NodeKind.Other;
		The.gameLogic.cameraScroller.RebuildGraph();
	}
	
	IEnumerator BackTop2()
	{
		StopCoroutine ("Wa2");
		yield return StartCoroutine(WaitForHeroAppearsAt(BackToTop2, 2));
		The.ui.SetCinematicMode(true);
		GameUIPanel.SkipCinematicsWithTimeout(1500, 0.5f);
		StartCoroutine("BackRoad2Use");
		while(Vector3.Distance(Exit2.transform.position, hero.transform.position)<15)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
			yield return null;
		}
		// This return leg uses a 12-unit threshold from FirstFloorEnd, while BackTop1 uses 15.
		while(Vector3.Distance(FirstFloorEnd.transform.position, hero.transform.position)<12)
		{
			The.Players.Local.MoveHeroOneFrame(GraphDirection.Left);
			yield return null;
		}
		The.ui.SetCinematicMode(false);
		StopCoroutine("BackRoad2Use");
		StartCoroutine("Way1");
		StartCoroutine("Way2");
	}
	
	IEnumerator BackRoad2Use()
	{
		yield return StartCoroutine(WaitForHeroAppearsAt(TeleportOut2, 2));
		hero.graphTraveler.SetGraphPosition(TeleportIn2.GetAnyGraphPosition());
		ExtraCameraNode1.NodeKind = NodeKind.Other;
		The.gameLogic.cameraScroller.RebuildGraph();
	}
}
