/*
 * Drives a level script on top of NativeScenario. StartScenario spawns the hero and starts five
 * coroutines that run side by side and share the Robot and Cr1 to Cr5 fields. MainScenario plays
 * the intro, then uses the hero's approach to RobotSpot to start RobotBash and to spawn an allied
 * Ent. Creep1 places hostile archers and scorpions. Creep2 and Distance hold a neutral group still
 * around an allied archer boss and hand the survivors to ComputerAlly on either of two triggers.
 */
using System.Collections;
using UnityEngine;

internal class Level15scenario : NativeScenario
{
    public Node HeroSpawn;
    public Node RobotSpot;
    public Node EntSpawn;
    public Node HitTargetPoint;
    public Node MastaPoint;
    public Node MeetingPoint;
    public Node MeetingPoint1;
    public Node GirlSpawn;
    public Node MonsterSpawn;
    public Node MonsterSpawn1;
    public Node MonsterSpawn2;
    public Node MonsterSpawn3;
    public Node MonsterSpawn4;
    public Node MonsterSpawn5;
    public Node MonsterSpawn6;
    public Node MonsterSpawn7;
    public Node SpawnPoint;
    public Node SpawnPoint1;
    public Node SpawnPoint2;
    public Node SpawnPoint3;
    public Node SpawnPoint4;
    public AudioClip helloSound;

    private Monster girl;
    /// <summary>
    /// Assigned by RobotBash; MainScenario and RobotLife both remove it, and each checks IsAlive
    /// before calling Destroy.
    /// </summary>
    private Monster Robot;
    /// <summary>
    /// Cr1 to Cr5 are filled by Creep2 and read by Distance; Creep1 declares locals with the same
    /// names, and those locals do not touch these fields.
    /// </summary>
    private Monster Cr1;
    private Monster Cr2;
    private Monster Cr3;
    private Monster Cr4;
    private Monster Cr5;

    protected override void StartScenario()
    {
        SpawnHero(Player.Human, HeroSpawn);
        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
        StartCoroutine(Creep1());
        // Unity runs each started coroutine up to its first yield before StartCoroutine returns,
        // so Creep2 has assigned Cr1 to Cr5 before the Distance coroutine it starts reads them.
        StartCoroutine(Creep2());
    }

    IEnumerator MainScenario()
    {
        The.ui.SetCinematicMode(true, false);
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "hum_mis_15_in_01_vince", 3f, null, "start")
        ));
        yield return new WaitForSeconds(0.5f);
        The.ui.SetCinematicMode(false, false);
        The.ui.SetGoal("tut_step_07R_goa_02");
        // Nothing after this runs until the hero comes within 15 of RobotSpot; the second wait
        // below uses a tighter radius of 6 on the same node.
        yield return StartCoroutine(WaitForHeroAppearsAt(RobotSpot, 15));
        // RobotBash has no yield before it assigns Robot, so Robot is already set when it is
        // checked further down.
        StartCoroutine(RobotBash());
        Spawn(MonsterKind.Ent, Player.ComputerAlly, EntSpawn);
        yield return StartCoroutine(WaitForHeroAppearsAt(RobotSpot, 6));
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_15_ig_01_vince", 2f));
        // Removes the Robot early if it is still alive; otherwise RobotLife removes it after 60
        // seconds.
        if (Robot.IsAlive())
            Robot.Destroy();
        yield return new WaitForSeconds(0.5f);
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_15_ig_02_vince", 3.5f));
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());
        yield return new WaitForSeconds(3f);
        Lose();
    }

    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();
        PreWin();
        The.ui.SetCinematicMode(true, false);
        MoveAllMonstersToRight();
        // The girl is neutral and invulnerable, with no health bar and no AI, and walks to
        // MeetingPoint during the pause and the dialog in which she speaks the second line.
        girl = Spawn(MonsterKind.RevoGirl, Player.Neutral, GirlSpawn, false);
        girl.healthBar.visible = false;
        girl.attackable.SetInvul();
        girl.ai.Disable();
        girl.SetTargetNode(MeetingPoint);
        yield return new WaitForSeconds(1.5f);
        yield return StartCoroutine(ShowDialogsList(
            0.5f,
            new DialogConfig(hero, "hum_mis_15_ou_01_vince", 2.5f, null, "end"),
            new DialogConfig(girl, "hum_mis_15_ou_02_nica", 3f, null, "end")
        ));
        yield return new WaitForSeconds(1.5f);
        Win();
    }

    IEnumerator Creep1()
    {
        // The four archers follow the boss's graph traveler with second arguments from 3 to 6;
        // three of them start at MonsterSpawn2.
        Monster Angr = Spawn(MonsterKind.ElfArcherBoss, Player.Computer, MonsterSpawn);
        Monster Cr1 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn1, false);
        Monster Cr2 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, false);
        Monster Cr3 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, false);
        Monster Cr4 = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn2, false);
        Cr1.Follow(Angr.graphTraveler, 3);
        Cr2.Follow(Angr.graphTraveler, 4);
        Cr3.Follow(Angr.graphTraveler, 5);
        Cr4.Follow(Angr.graphTraveler, 6);
        Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn3);
        Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn4);
        Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn5);
        Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn6);
        Spawn(MonsterKind.ScorpionSmall, Player.Computer, MonsterSpawn7);
        yield break;
    }

    IEnumerator RobotBash()
    {
        // An AgainstAll Ent with 100000 cinematic max HP, hidden and with its AI off; RobotLife
        // caps its lifetime.
        Robot = Spawn(MonsterKind.Ent, Player.AgainstAll, HitTargetPoint);
        Robot.attackable.SetMaxHpCinematic(100000);
        Robot.attackable.HideForced();
        Robot.ai.Disable();
        StartCoroutine(RobotLife());
        Spawn(MonsterKind.Mastadont, Player.ComputerAlly, MastaPoint, false);
        Spawn(MonsterKind.Mastadont, Player.ComputerAlly, MastaPoint, false);
        yield break;
    }

    IEnumerator RobotLife()
    {
        yield return new WaitForSeconds(60f);
        if(Robot.IsAlive())
            Robot.Destroy();
    }

    IEnumerator Creep2()
    {
        // Four neutral units and one ComputerAlly archer boss start with AI off. The neutrals face
        // Cr5, and Cr5 faces Cr3, until one of the triggers fires.
        Cr1 = Spawn(MonsterKind.ElfArcher, Player.Neutral, SpawnPoint);
        Cr3 = Spawn(MonsterKind.ElfArcher, Player.Neutral, SpawnPoint1);
        Cr2 = Spawn(MonsterKind.Mastadont, Player.Neutral, SpawnPoint2);
        Cr5 = Spawn(MonsterKind.ElfArcherBoss, Player.ComputerAlly, SpawnPoint3);
        Cr4 = Spawn(MonsterKind.Mastadont, Player.Neutral, SpawnPoint4);
        Cr1.ai.Disable();
        Cr2.ai.Disable();
        Cr3.ai.Disable();
        Cr4.ai.Disable();
        Cr5.ai.Disable();
        Cr1.StartLookAtTarget(Cr5.attackable);
        Cr2.StartLookAtTarget(Cr5.attackable);
        Cr3.StartLookAtTarget(Cr5.attackable);
        Cr4.StartLookAtTarget(Cr5.attackable);
        Cr5.StartLookAtTarget(Cr3.attackable);
        // Distance runs alongside the HP wait below, so whichever trigger fires first releases the
        // group. For example, with 200 max HP, a hit that leaves Cr5 at 197 gives 0.985, which is
        // below 0.99.
        StartCoroutine(Distance());
        yield return StartCoroutine(WaitForUnitHpLessPercent(Cr5.attackable, 0.99f));
        Cr5.ai.Enable();
        // Each survivor is switched to ComputerAlly, gets its AI back and is sent left, with a
        // pause after each so they leave staggered; a dead unit is skipped together with its
        // pause.
        if(Cr1.IsAlive())
        {
            Cr1.SetPlayer(The.Players.ComputerAlly);
            Cr1.ai.Enable();
            Cr1.StartMove(GraphDirection.Left, true);
            yield return new WaitForSeconds(.5f);
        }
        if(Cr2.IsAlive())
        {
            Cr2.SetPlayer(The.Players.ComputerAlly);
            Cr2.ai.Enable();
            Cr2.StartMove(GraphDirection.Left, true);
            yield return new WaitForSeconds(.5f);
        }
        if(Cr3.IsAlive())
        {
            Cr3.SetPlayer(The.Players.ComputerAlly);
            Cr3.ai.Enable();
            Cr3.StartMove(GraphDirection.Left, true);
            yield return new WaitForSeconds(1f);
        }
        if(Cr4.IsAlive())
        {
            Cr4.SetPlayer(The.Players.ComputerAlly);
            Cr4.ai.Enable();
            Cr4.StartMove(GraphDirection.Left, true);
            yield return new WaitForSeconds(1f);
        }
    }

    /// <summary>
    /// This is the second trigger, the hero coming within 5 of an ElfArcherBoss; the call takes the
    /// kind, not Cr5. The steps after it repeat those in Creep2, so survivors can receive them
    /// twice.
    /// </summary>
    IEnumerator Distance()
    {
        yield return StartCoroutine(WaitForHeroAppearsWith(MonsterKind.ElfArcherBoss, 5));
        // Unlike Creep2, this path checks that Cr5 is alive before enabling its AI.
        if(Cr5.IsAlive())
            Cr5.ai.Enable();
        if(Cr1.IsAlive())
        {
            Cr1.SetPlayer(The.Players.ComputerAlly);
            Cr1.ai.Enable();
            Cr1.StartMove(GraphDirection.Left, true);
            yield return new WaitForSeconds(.5f);
        }
        if(Cr2.IsAlive())
        {
            Cr2.SetPlayer(The.Players.ComputerAlly);
            Cr2.ai.Enable();
            Cr2.StartMove(GraphDirection.Left, true);
            yield return new WaitForSeconds(.5f);
        }
        if(Cr3.IsAlive())
        {
            Cr3.SetPlayer(The.Players.ComputerAlly);
            Cr3.ai.Enable();
            Cr3.StartMove(GraphDirection.Left, true);
            yield return new WaitForSeconds(1f);
        }
        if(Cr4.IsAlive())
        {
            Cr4.SetPlayer(The.Players.ComputerAlly);
            Cr4.ai.Enable();
            Cr4.StartMove(GraphDirection.Left, true);
            yield return new WaitForSeconds(1f);
        }
    }

}
