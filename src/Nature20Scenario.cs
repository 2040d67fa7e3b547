/*
 * Runs a mission that opens with a staged ship arrival and then has the hero fight a computer
 * wave. StartScenario spawns the hero and starts three coroutines that run side by side.
 * MainScenario plays the intro, while LoseCondition and WinCondition each wait on a default check
 * and then end the mission. MainScenario holds back computer spawning and the ship's tween until
 * the dialogs finish, then starts Creep1 and lets the ship move. Once the captain reaches
 * MeetingPoint, GettingOffShip walks him off and removes him, and his crew change sides to
 * ComputerAlly.
 */
using System.Collections;
using UnityEngine;

class Nature20Scenario : NativeScenario {
  public Node HeroSpawn;
  public Node OffShipPoint1;
  public Node OffShipPoint2;
  public Node OffShipPoint3;
  public Node OffShipPoint4;
  public Node OffShipPoint5;
  public Node OffShipPoint6;
  public Node ShipPoint1;
  public Node ShipPoint2;
  public Node ShipPoint3;
  public Node ShipPoint4;
  public Node ShipPoint5;
  public Node SpawnPoint;
  public Node SpawnPoint1;
  public Node SpawnPoint2;
  public Node SpawnPoint3;
  public Node SpawnPoint4;
  public Node SpawnPoint5;
  public Node SpawnPoint6;
  public Node SpawnPoint7;
  public Node SpawnPoint8;
  public Node SpawnPoint9;
  public Node MeetingPoint;
  public Node MeetingPoint1;
  public Node MeetingPoint2;
  public AudioClip helloSound;
  /// <summary>
  /// Captain spawned by MainScenario and read later by GettingOffShip, so it is set before that
  /// coroutine starts.
  /// </summary>
  public Monster Cap1;

  protected override void StartScenario() {
    SpawnHero(Player.Human, HeroSpawn);
    StartCoroutine(MainScenario());
    StartCoroutine(LoseCondition());
    StartCoroutine(WinCondition());
  }

  IEnumerator MainScenario() {
    The.ui.SetCinematicMode(true);
  
    // The ship is the parent of OffShipPoint1 and moves by its TweenPosition. Disabling it keeps
    // the ship still through the intro until it is re-enabled three seconds after control returns.
    var shipMovementTween = OffShipPoint1.transform.parent.GetComponent<TweenPosition>();
    shipMovementTween.enabled = false;

    // All five units start Neutral with hidden health bars while the intro plays. The crew become
    // ComputerAlly only after the captain reaches MeetingPoint.
    Cap1 = Spawn(MonsterKind.ElfArcherBoss, Player.Neutral, OffShipPoint1); Cap1.attackable.SetInvul();
    Monster Crew1 = Spawn(MonsterKind.ElfArcher, Player.Neutral, OffShipPoint3);
    Monster Crew2 = Spawn(MonsterKind.Druid, Player.Neutral, OffShipPoint4);
    Monster Crew3 = Spawn(MonsterKind.ElfArcher, Player.Neutral, OffShipPoint5);
    Monster Crew4 = Spawn(MonsterKind.ElfArcher, Player.Neutral, OffShipPoint6);
    Cap1.StartLookAtTarget(hero.attackable);
    Cap1.healthBar.visible = false;
    Crew1.StartLookAtTarget(hero.attackable);
    Crew1.healthBar.visible = false;
    Crew2.StartLookAtTarget(hero.attackable);
    Crew2.healthBar.visible = false;
    Crew3.StartLookAtTarget(hero.attackable);
    Crew3.healthBar.visible = false;
    Crew4.StartLookAtTarget(hero.attackable);
    Crew4.healthBar.visible = false;
    // Held through the dialogs; AllowSpawn further down reverses it in the same step that ends
    // cinematic mode.
    The.gameLogic.DisallowSpawn(Player.Computer);

    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(ShowDialogsList(0.5f,
    new DialogConfig(Cap1, "nature_mis_20_in_1_ator", 4.0f),
        new DialogConfig(hero, "nature_mis_20_in_2_atara", 6.0f),
        new DialogConfig(Cap1, "nature_mis_20_in_3_ator", 5.5f),
          new DialogConfig(hero, "nature_mis_20_in_4_atara", 2.5f),
            new DialogConfig(Cap1, "nature_mis_20_in_5_ator", 3.5f)
      ));
    Crew1.SetTargetNode(ShipPoint2);
    Crew2.SetTargetNode(ShipPoint3);
    Crew3.SetTargetNode(ShipPoint4);
    Crew4.SetTargetNode(ShipPoint5);
    yield return new WaitForSeconds(0.5f);
    Cap1.SetTargetNode(ShipPoint1);
    Cap1.StartLookAtTarget(hero.attackable);
    The.gameLogic.AllowWaveSpells = true;
    The.ui.SetCinematicMode(false);
    The.gameLogic.AllowSpawn(Player.Computer);
    // Creep1 spawns Computer-owned units, so it is started only after AllowSpawn(Player.Computer)
    // above.
    StartCoroutine(Creep1());
    The.ui.SetGoal("tut_step_07R_goa_02");

    yield return new WaitForSeconds(3f);

    shipMovementTween.enabled = true;
    // Blocks until the helper coroutine finishes for Cap1 at MeetingPoint. Only then does the
    // captain leave and the crew turn into allies with visible health bars.
    yield return StartCoroutine(WaitForUnitAppearsAt(Cap1, MeetingPoint, 12f));
    StartCoroutine(GettingOffShip());
    Crew1.SetPlayer(The.Players.ComputerAlly);
    Crew2.SetPlayer(The.Players.ComputerAlly);
    Crew3.SetPlayer(The.Players.ComputerAlly);
    Crew4.SetPlayer(The.Players.ComputerAlly);
    Crew1.healthBar.visible = true;
    Crew2.healthBar.visible = true;
    Crew3.healthBar.visible = true;
    Crew4.healthBar.visible = true;
  }

  /// <summary>
  /// Started once the captain reaches MeetingPoint: after 5 seconds he heads for OffShipPoint2, and
  /// 15 seconds later he is destroyed, 20 seconds in all.
  /// </summary>
  IEnumerator GettingOffShip() {
    yield return new WaitForSeconds(5f);
    Cap1.SetTargetNode(OffShipPoint2);
    yield return new WaitForSeconds(15f);

    Cap1.Destroy();
  }
  
  IEnumerator LoseCondition() {
    yield return StartCoroutine(DefaultLoseCondition());
    The.ui.SetCinematicMode(true);
    yield return new WaitForSeconds(3f);
    Lose();
  }

  IEnumerator WinCondition() {
    // Runs the default win check as a nested coroutine. When it ends, the win sequence starts, and
    // Win is called 2 seconds after the closing dialog.
    yield return DefaultWinCondition();
    PreWin();
    MoveAllMonstersToRight();
    The.ui.SetCinematicMode(true);
    GameLogic.CollectAllResources();

    yield return new WaitForSeconds(1.5f);

    yield return StartCoroutine(ShowDialogsList(0.5f,
        new DialogConfig(hero, "nature_mis_20_ou_1_atara", 5f, null, "end")
    ));
    yield return new WaitForSeconds(2f);
    Win();
  }

  /// <summary>
  /// Spawns the whole Computer wave in one frame and ends at once: a boss, ten archers in pairs at
  /// SpawnPoint1 to SpawnPoint5, and an eagle trailed by three small eagles at follow values 2.5,
  /// 3.5 and 5.
  /// </summary>
  IEnumerator Creep1() {
    Spawn(MonsterKind.ElfArcherBoss, Player.Computer, SpawnPoint);
    Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint1);
    Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint1);
    Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint2);
    Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint2);
    Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint3);
    Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint3);
    Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint4);
    Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint4);
    Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint5);
    Spawn(MonsterKind.ElfArcher, Player.Computer, SpawnPoint5);
    Monster Eagle = Spawn(MonsterKind.Eagle, Player.Computer, SpawnPoint6);
    Monster SmallEagle = Spawn(MonsterKind.EagleSmall, Player.Computer, SpawnPoint7);
    SmallEagle.Follow(Eagle.graphTraveler, 2.5f);
    Monster SmallEagle1 = Spawn(MonsterKind.EagleSmall, Player.Computer, SpawnPoint8);
    SmallEagle1.Follow(Eagle.graphTraveler, 3.5f);
    Monster SmallEagle2 = Spawn(MonsterKind.EagleSmall, Player.Computer, SpawnPoint9);
    SmallEagle2.Follow(Eagle.graphTraveler, 5f);
    yield break;
  }
}
