/*
 * Scripts level one as a chain of coroutines: a prelude battle led by an allied hero, then the
 * player's own mission with tutorial steps. StartScenario enters cinematic mode and starts
 * PreludePart1, which spawns the allied hero and runs army1, army2, ambush1 and PreludePart2
 * alongside its own scripted spell casts. PreludePart2 waits until ComputerAlly has no units left,
 * hands the remaining allied units to Neutral, flies the hero out, destroys it and starts
 * MissionStart. Skipping the cinematic stops every coroutine, destroys all units and also goes to
 * MissionStart. MissionStart spawns the player's hero and starts the lose, win, tutorial and HP
 * coroutines in parallel; Tutorial then runs its steps strictly one after another.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

class Level01Scenario : Tutorial
{
    public Node HeroSpawn;
    public BuildingSpawn LumbermillPoint;
    public BuildingSpawn SecondLumbermillPoint;
    public Node ShootTraningPoint;
    public Node ShootTraningSpawnPoint;
    public Node ShootTraningSpawnPoint2;
    public Node girlsStopPoint;
    public Node AntMove;
    public List<Node> IdleAnts;
    public List<Node> IdleArchers;
    /// <summary>
    /// ComputerAlly archer spawned at girlsStopPoint during the prelude; it is sent moving left
    /// once the allied hero reaches GarovPoint.
    /// </summary>
    public Monster LastUnit;

    public Node GarovPoint;
    public Node AmbushPoint1;

    public Node ExtraUnit1;
    public Node ExtraUnit2;
    public Node ExtraUnit3;
    public Node ExtraUnit4;
    public Node ExtraUnit5;

    /// <summary>
    /// MissionStart turns this node into a camera node and rebuilds the camera graph from it.
    /// </summary>
    public Node AdditionalCameraNode;
    public Node ExtractionNode;
    public Node HeroExtractionNode;

    /// <summary>
    /// Allied hero of the prelude, shared by PreludePart1 and PreludePart2; PreludePart2 destroys
    /// it before the mission starts.
    /// </summary>
    Monster allyhero;

    /// <summary>
    /// SkipCinematic is passed as the skip callback. Experience gain stays off for the whole
    /// prelude and is turned back on in MissionStart.
    /// </summary>
    protected override void StartScenario()
    {
        The.gameLogic.SkirmishAiInCinematicEnabled = true;
        The.ui.SetCinematicMode(true, false, SkipCinematic);
        The.gameLogic.DisableExpGain();
        StartCoroutine(PreludePart1());
    }

    /// <summary>
    /// Skip path into the mission: StopAllCoroutines ends every coroutine started on this
    /// behaviour, including nested waits. A copy of the unit list is walked because units are
    /// destroyed inside the loop.
    /// </summary>
    private void SkipCinematic()
    {
        Debug.Log("SkipCinematic");
        StopAllCoroutines();
        foreach (var item in new List<Attackable>(The.Cells.GetAllUnits()))
        {
            if (item.monster != null)
            {
                item.monster.Destroy();
            }
        }
        The.ui.UnlockCamera();
        StartCoroutine(MissionStart());
    }

    /// <summary>
    /// Called only at the end of PreludePart2, just before it starts MissionStart.
    /// </summary>
    private void DisableCustomSkipCinematic()
    {
        The.ui.CustomSkipCinematic = null;
    }

    public IEnumerator PreludePart1()
    {
        yield return new WaitForSeconds(1);

        // Each of the four spells is unlocked at level 1 for the scene and then researched, so the
        // allied hero can cast them in the scripted steps below.
        allyhero = SpawnHero(Player.HumanAlly);
        The.gameLogic.audioFollower.TrackedObject = allyhero.gameObject;
        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.SteamShot, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.SteamShot, false);
        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.SteamReload, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.SteamReload, false);
        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.FlameThrower, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.FlameThrower, false);
        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.Grenade, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.Grenade, false);

        // The ally is given the local player's Vision, so the player sees what the allied hero
        // sees during the prelude.
        The.Players.HumanAlly.Vision = The.Players.Local.Vision;
        The.ui.CameraFollowHero(The.Players.HumanAlly.Hero, 1f, 2f);
        allyhero.graphTraveler.SetSpeed(3);
        The.ui.CameraFollow(allyhero.transform, 0.15f, 1.3f);
        The.ui.LockCamera();

        // These five Computer units are placed on fixed nodes before the armies start.
        Spawn(MonsterKind.GiantAnt, Player.Computer, ExtraUnit1);
        Spawn(MonsterKind.Scorpion, Player.Computer, ExtraUnit2);
        Spawn(MonsterKind.ElfArcher, Player.Computer, ExtraUnit3);
        Spawn(MonsterKind.ElfArcher, Player.Computer, ExtraUnit4);
        Spawn(MonsterKind.ElfArcher, Player.Computer, ExtraUnit5);

        yield return new WaitForSeconds(0.5f);

        // army1 is not awaited; the Human units keep spawning while the next steps run.
        StartCoroutine(army1());
        yield return new WaitForSeconds(2f);
        // Spawned 2 seconds after army1 starts; PreludePart2 also counts this unit, because it
        // waits for ComputerAlly to have no units at all.
        LastUnit = Spawn(MonsterKind.ElfArcher, Player.ComputerAlly, girlsStopPoint);
        StartCoroutine(army2());


        // PreludePart2 runs in parallel; while this method goes on, it is waiting for every
        // ComputerAlly unit to be gone.
        StartCoroutine(PreludePart2());

        yield return StartCoroutine(WaitForUnitAppearsAt(allyhero, ShootTraningPoint, 40));
        StartCoroutine(ambush1());
        yield return new WaitForSeconds(1);
        Spawn(MonsterKind.SteamTankSmall, Player.Human, null, false, 10);
        // The Mastadont awaited here is the ComputerAlly one spawned by ambush1, about 3.2 seconds
        // after ambush1 starts (four waits of 0.8 seconds).
        yield return StartCoroutine(WaitForUnitAppears(The.Players.ComputerAlly, MonsterKind.Mastadont));
        var Masta = The.gameLogic.FindAnyMonster(Player.ComputerAlly, MonsterKind.Mastadont);
        yield return StartCoroutine(WaitForUnitAppearsAt(Masta, ShootTraningPoint, 8));
        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.Grenade, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.Grenade, false);
        var spell = allyhero.SpellContainer.Get(SpellKind.Grenade);
        // Scripted cast: Cast without cost, then the Mastadont's graph position is fed in as touch
        // input, then AllowAction lets the spell go off.
        spell.Cast(Masta.attackable, ignoreCost: true);
        spell.ProcessGraphTouchInput(Masta.graphTraveler.graphPosition);
        spell.AllowAction();
        yield return new WaitForSeconds(5);
        // The flamethrower is cast on the same target 5 seconds after the grenade, this time
        // without touch input.
        var spell2 = allyhero.SpellContainer.Get(SpellKind.FlameThrower);
        spell2.Cast(Masta.attackable, ignoreCost: true);
        spell2.AllowAction();

        Spawn(MonsterKind.SteamoCopter, Player.Human, null, false, 10);
        yield return new WaitForSeconds(1);
        Spawn(MonsterKind.SteamoCopter, Player.Human, null, false, 10);
        yield return new WaitForSeconds(11);
        
        // After the copters and an 11 second pause, the hero walks to GarovPoint; only after it
        // gets there does LastUnit start moving left.
        allyhero.SetTargetNode(GarovPoint);
        yield return  StartCoroutine(WaitForUnitAppearsAt(allyhero, GarovPoint, 3));
        LastUnit.StartMove(GraphDirection.Left);




    }

    /// <summary>
    /// Spawns bursts at AmbushPoint1 at 0, 0.8, 1.6, 2.4 and 3.2 seconds and an Eagle at 3.7
    /// seconds. Every unit is Computer except the Mastadont, which is ComputerAlly and is the one
    /// PreludePart1 waits for.
    /// </summary>
    IEnumerator ambush1()
    {
        Spawn(MonsterKind.GiantAnt, Player.Computer, AmbushPoint1, false);
        yield return new WaitForSeconds(0.8f);
        Spawn(MonsterKind.GiantAnt, Player.Computer, AmbushPoint1, false);
        Spawn(MonsterKind.ElfArcher, Player.Computer, AmbushPoint1, false);
        yield return new WaitForSeconds(0.8f);
        Spawn(MonsterKind.GiantAnt, Player.Computer, AmbushPoint1, false);
        Spawn(MonsterKind.Scorpion, Player.Computer, AmbushPoint1, false);
        yield return new WaitForSeconds(0.8f);
        Spawn(MonsterKind.GiantAnt, Player.Computer, AmbushPoint1, false);
        Spawn(MonsterKind.ElfArcher, Player.Computer, AmbushPoint1, false);
        yield return new WaitForSeconds(0.8f);
        Spawn(MonsterKind.Scorpion, Player.Computer, AmbushPoint1, false);
        Spawn(MonsterKind.Mastadont, Player.ComputerAlly, AmbushPoint1, false);
        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.Eagle, Player.Computer, AmbushPoint1, false);


    }

    /// <summary>
    /// Spawns 16 Human units, 11 RevoGirl and 5 Hammer, on no fixed node, with gaps of 0.3 or 0.5
    /// seconds.
    /// </summary>
    IEnumerator army1()
    {
        Spawn(MonsterKind.RevoGirl, Player.Human, null, false);
        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.Hammer, Player.Human, null, false);
        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.RevoGirl, Player.Human, null, false);
        yield return new WaitForSeconds(0.3f);
        Spawn(MonsterKind.RevoGirl, Player.Human, null, false);

        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.Hammer, Player.Human, null, false);
        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.RevoGirl, Player.Human, null, false);
        yield return new WaitForSeconds(0.3f);
        Spawn(MonsterKind.RevoGirl, Player.Human, null, false);

        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.Hammer, Player.Human, null, false);
        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.RevoGirl, Player.Human, null, false);
        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.Hammer, Player.Human, null, false);
        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.RevoGirl, Player.Human, null, false);
        yield return new WaitForSeconds(0.3f);
        Spawn(MonsterKind.RevoGirl, Player.Human, null, false);

        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.Hammer, Player.Human, null, false);
        yield return new WaitForSeconds(0.5f);
        Spawn(MonsterKind.RevoGirl, Player.Human, null, false);
        yield return new WaitForSeconds(0.3f);
        Spawn(MonsterKind.RevoGirl, Player.Human, null, false);
    }

    /// <summary>
    /// Starts five Waves, each called with a kind, a count and a float, 1, 0.5, 0.5 and 0.5 seconds
    /// apart, so all begin within 2.5 seconds; the counts add up to 22.
    /// </summary>
    IEnumerator army2()
    {
        Wave(MonsterKind.GiantAnt, 8, 0.8f);
        yield return new WaitForSeconds(1);
        Wave(MonsterKind.Scorpion, 5, 1);
        yield return new WaitForSeconds(0.5f);
        Wave(MonsterKind.ElfArcher, 4, 1);
        yield return new WaitForSeconds(0.5f);
        Wave(MonsterKind.Mastadont, 2, 2);
        yield return new WaitForSeconds(0.5f);
        Wave(MonsterKind.Eagle, 3, 1.5f);

    }

    public IEnumerator PreludePart2()
    {
        ShowDialog(new DialogConfig(allyhero, "hum_mis_01_prelud_01_garoff", 2.5f, null, "prelude"));

        // Everything below runs only after no ComputerAlly unit is left, which includes LastUnit
        // and the ambush Mastadont.
        yield return StartCoroutine(WaitForNoUnits(Player.ComputerAlly));

        // From here the script drives the hero: it is made invulnerable, the skirmish hero AI is
        // removed and its speed is raised from 3 to 4.
        allyhero.attackable.SetInvul();
        The.gameLogic.RemoveSkirmishHeroAi(The.Players.HumanAlly);
        allyhero.graphTraveler.SetSpeed(4);

        yield return new WaitForSeconds(1);

        // A copy of the friend list is walked because each unit is moved to Neutral inside the
        // loop. Units with the Invul category are skipped; the hero was set invulnerable just
        // above. The rest walk to ExtractionNode with AllowNextSpell turned off.
        foreach (var unit in new List<Attackable>(The.Cells.GetFriends(The.Players.HumanAlly)))
        {
            if (unit.monster != null && !unit.HasCategory(UnitCategory.Invul))
            {
                unit.monster.SetTargetNode(ExtractionNode);
                unit.monster.SetPlayer(The.Players.Neutral);
                unit.monster.SpellContainer.AllowNextSpell = false;
            }
        }

       allyhero.ClearTargetNode();

        yield return new WaitForSeconds(1);
        The.gameLogic.SkirmishAiInCinematicEnabled = false;
        allyhero.SetTargetNode(HeroExtractionNode);

        The.Players.HumanAlly.UnlockSpellForScene(SpellKind.JetPack, 1);
        The.Players.HumanAlly.ResearchSpell(SpellKind.JetPack, false);
        // The jetpack is cast on the hero itself now and again near HeroSpawn; the reload is cast
        // once, 1 second after the first jetpack.
        var spell = allyhero.SpellContainer.Get(SpellKind.JetPack);
        var spell2 = allyhero.SpellContainer.Get(SpellKind.SteamReload);
        spell.Cast(allyhero.attackable, ignoreCost: true);
        spell.AllowAction();

        ShowDialog(new DialogConfig(allyhero, "hum_mis_01_prelud_02_garoff", 2.5f, null, "prelude"));
        yield return new WaitForSeconds(1);

        spell2.Cast(allyhero.attackable, ignoreCost: true);
        spell2.AllowAction();

        Debug.Log("WaitForHeroAppearsAt(HeroSpawn, 6)");
        // Polls every frame until the hero is within 6 world units of HeroSpawn.
        while (Vector3.Distance(HeroSpawn.transform.position, allyhero.graphTraveler.WorldPosition) > 6)
        {
            yield return null;
        }

        ShowDialog(new DialogConfig(allyhero, "hum_mis_01_prelud_03_garoff", 3, null, "prelude"));
        spell.Cast(allyhero.attackable, ignoreCost: true);
        spell.AllowAction();

        Debug.Log("WaitForHeroAppearsAt(ExtractionNode, 3)");
        // This loop ends only within 1 world unit of HeroExtractionNode.
        while (Vector3.Distance(HeroExtractionNode.transform.position, allyhero.graphTraveler.WorldPosition) > 1)
        {
            yield return null;
        }
        // Invulnerability is cleared before Destroy. The camera is unlocked and the custom skip is
        // cleared before MissionStart, which is the normal path into the mission; SkipCinematic is
        // the other.
        allyhero.ClearTargetNode();
        allyhero.attackable.ClearInvul();
        allyhero.Destroy();
        The.ui.UnlockCamera();

        DisableCustomSkipCinematic();
        StartCoroutine(MissionStart());
    }

    IEnumerator MissionStart()
    {
        AdditionalCameraNode.NodeKind = NodeKind.Camera;
        The.gameLogic.cameraScroller.RebuildGraph();
        The.gameLogic.EnableExpGain();
        SpawnHero(Player.Human);
        // Called right after SpawnHero, because SetHealingCooldown reads hero.
        SetHealingCooldown(0.3f);

        foreach (var node in IdleAnts)
        {
            Spawn(MonsterKind.GiantAntSmall, Player.Computer, node);
        }
        foreach (var node in IdleArchers)
        {
            Spawn(MonsterKind.ElfArcher, Player.Computer, node);
        }

        Debug.Log("Into finished - spawn hero");

        // These four coroutines run in parallel and are not awaited.
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
        StartCoroutine(Tutorial());
        StartCoroutine(HeroHP());

        // After 25 seconds every Neutral monster is destroyed, which removes the allied units the
        // prelude handed to Neutral.
        yield return new WaitForSeconds(25);
        foreach (var unit in new List<Attackable>(The.Cells.GetAllUnits()))
        {
            if (unit.monster != null && unit.player.player == Player.Neutral)
            {
                unit.monster.Destroy();
            }
        }
    }

    /// <summary>
    /// Builds a new config from a Clone of OriginalConfig with the given CooldownDelay and installs
    /// its level 1 form, instead of editing the spell's current config.
    /// </summary>
    void SetHealingCooldown(float newCooldown)
    {
        var healingSpell = hero.SpellContainer.Get(SpellKind.Healing);
        var spellConfig = healingSpell.config.OriginalConfig.Clone();
        spellConfig.CooldownDelay = newCooldown;
        healingSpell.config = spellConfig.MakeLevel(1);
    }

    /// <summary>
    /// Runs once per frame until AllowHeroMove turns true. The camera follows the local non-hero
    /// unit with the largest x position, chosen again whenever that unit is null or dead; with no
    /// such unit it follows the hero. Control goes back to the player when that unit drops below 90
    /// percent HP, or 10 seconds after the lumbermill step ends; at 85 percent HP the dialog plays
    /// and AllowHeroMove is set.
    /// </summary>
    IEnumerator FollowCameraByRevogirlsToLumbermill()
    {
        The.ui.AllowHeroMove = false;

        Monster firstGirl = null;
        bool lumbermillDone = false;
        Timer helpTimeout = null;

        while (!The.ui.AllowHeroMove)
        {
            if (null == firstGirl || !firstGirl.IsAlive())
            {
                Monster candidate = null;
                foreach (var unit in The.Cells.GetAllUnitsForPlayer(The.Players.Local))
                {
                    if (unit.monster != null && !unit.IsHero())
                    {
                        if (candidate == null || unit.Position.x > candidate.attackable.Position.x)
                        {
                            candidate = unit.monster;
                        }
                    }
                }
                if (candidate != null)
                {
                    The.ui.CameraFollowHero(candidate, 1f, 2f);
                    firstGirl = candidate;
                }
                else
                {
                    The.ui.CameraFollowHero(hero, 1f, 2f);
                }
            }

            if (firstGirl != null)
            {
                if (firstGirl.attackable.HpPercent < 0.9f || (helpTimeout != null && helpTimeout.IsEnded()))
                {
                    yield return ShowDialog(new DialogConfig(firstGirl, "hum_mis_01_ig_14_revo", 2f));
                    The.ui.AllowHeroMove = true;
                    yield return new WaitForSeconds(1);
                    The.ui.CameraFollowHero(hero, 1, 2);
                }

                // Runs at most once, when the leading unit gets within 4 units of
                // SecondLumbermillPoint: its AI is paused and a Blocker is attached while the
                // lumbermill tutorial runs with 200 granted wood.
                if (!lumbermillDone && Vector3.Distance(firstGirl.attackable.Position, SecondLumbermillPoint.transform.position) < 4)
                {
                    firstGirl.ai.Disable();
                    firstGirl.StopMove();
                    The.ui.CameraFollow(SecondLumbermillPoint.transform, 1, 2);

                    Blocker blocker = firstGirl.gameObject.AddComponent<Blocker>();
                    blocker.offsetDirection = GraphDirection.Left;
                    blocker.includeCategory = UnitCategory.Ground;
                    blocker.blockDirection = GraphDirection.Right;
                    blocker.blockFriendlies = true;
                    blocker.offsetDistance = 1;

                    The.Players.Local.Increase(ResourceType.Wood, 200);

                    yield return StartCoroutine(Tutorial1_LumbermillConstruction(firstGirl, SecondLumbermillPoint, "hum_mis_01_ig_13_nica"));
                    helpTimeout = new Timer(10);
                    lumbermillDone = true;
                    // The Blocker is destroyed and the AI re-enabled before ShowGoal, which runs
                    // only if the unit survived the tutorial.
                    DestroyObject(blocker);
                    firstGirl.ai.Enable();

                    if (firstGirl.IsAlive())
                    {
                        The.ui.CameraFollow(firstGirl.transform, 1, 2);
                        yield return StartCoroutine(ShowGoal(firstGirl));
                        The.ui.CameraFollow(firstGirl.transform, 1f, 2f);
                    }
                }
            }
            yield return null;
        }
    }

    /// <summary>
    /// Runs the tutorial steps strictly in order; AllowHeroMove is set back to false after some
    /// steps so the hero stays locked whatever the step left.
    /// </summary>
    IEnumerator Tutorial()
    {
        The.ui.AllowHeroMove = false;

        yield return StartCoroutine(InitialCinematic());
        The.ui.AllowHeroMove = false;
        yield return StartCoroutine(Tutorial1_LumbermillConstruction(hero, LumbermillPoint, "hum_mis_01_tut_01"));
        yield return StartCoroutine(  Tutorial2_UpgradeTier(hero, "hum_mis_01_tut_02", "tut_step_07R_goa_02"));
        The.ui.AllowHeroMove = false;
        // The research step runs only when units are not researched automatically.
        if (!GlobalSetup.AllowAutoResearchUnits)
        {
            yield return StartCoroutine(Tutorial3_ResearchRevoGirls());
        }
        yield return StartCoroutine(BuildFirstRevogirl(hero));
        // BuildSecondRevogirl and StopGirlsUntilHeroMove run in parallel with the camera-following
        // step.
        StartCoroutine(BuildSecondRevogirl());

        StartCoroutine(StopGirlsUntilHeroMove());

        yield return StartCoroutine(FollowCameraByRevogirlsToLumbermill());

        yield return StartCoroutine(WaitForDialogClose());
        yield return StartCoroutine(Tutorial5_HeroMove(hero, HeroSpawn));

        // shoot range
        yield return StartCoroutine(WaitForHeroAppearsAt(ShootTraningPoint, 8));
        // One round per point of hero Energy, read again each round; with Energy 3 that is 3
        // rounds and 6 ants. Each round spawns two small ants with max HP 20, 0.5 and 0.8 seconds
        // apart, and only the first round runs the shooting tutorial. Spawning stops once
        // PreWinCalled or GameEnded is set.
        for (int i = 0; i < hero.attackable.Energy; ++i)
        {
            if (The.gameLogic.PreWinCalled || The.gameLogic.GameEnded)
            {
                yield break;
            }
            Monster Ant1 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, ShootTraningSpawnPoint, false);
            Ant1.SetTargetNode(AntMove);
            Ant1.attackable.SetMaxHpCinematic(20);
            yield return new WaitForSeconds(0.5f);
            Monster Ant2 = Spawn(MonsterKind.GiantAntSmall, Player.Computer, ShootTraningSpawnPoint2, false);
            Ant2.SetTargetNode(AntMove);
            Ant2.attackable.SetMaxHpCinematic(20);
            yield return new WaitForSeconds(0.8f);
            if (i == 0)
            {
                yield return StartCoroutine(Tutorial7_HeroShoot(hero, hero));
            }
        }

        yield return StartCoroutine(Tutorial7_Reinforcements());
    }

    /// <summary>
    /// Keeps ground friendlies, heroes excepted, from moving right past girlsStopPoint. The Blocker
    /// is added to one edge of that node and removed only after the hero is near the point and
    /// SteamShot has been cast at least once.
    /// </summary>
    IEnumerator StopGirlsUntilHeroMove()
    {
        Blocker blocker = girlsStopPoint.gameObject.AddComponent<Blocker>();
        blocker.blockDirection = GraphDirection.Right;
        blocker.blockFriendlies = true;
        blocker.includeCategory = UnitCategory.Ground;
        blocker.skipCategory = UnitCategory.Hero;
        var edge = girlsStopPoint.GetAnyEdge();
        edge.AddObject(blocker);

        yield return StartCoroutine(WaitForHeroAppearsAt(girlsStopPoint, 4));
        while (null == hero || hero.SpellContainer.Get(SpellKind.SteamShot).CastCount < 1)
        {
            yield return null;
        }
        edge.RemoveObject(blocker);
        DestroyObject(blocker);
    }

    IEnumerator InitialCinematic()
    {
        GameUIPanel.UpdateSpellButtons();
        yield return new WaitForSeconds(0.5f);
        // The second dialog has a 100 second duration and is closed by hand 2 seconds after the
        // hero arrives.
        yield return ShowDialog(new DialogConfig(hero, "hum_mis_01_in_01_vince", 2f, null, null));
        SimpleDialog dialog = Dialogs.MakeSimple(new DialogConfig(hero, "hum_mis_01_in_02_vince", 100f, null, null));
        // Walks the hero right one frame at a time until it is within 5 units of LumbermillPoint
        // or hero becomes null.
        while (hero != null && Vector3.Distance(hero.transform.position, LumbermillPoint.transform.position) > 5f)
        {
            The.Players.Local.MoveHeroOneFrame(GraphDirection.Right);
            yield return null;
        }
        yield return new WaitForSeconds(2);
        dialog.Close();
        The.ui.SetCinematicMode(false, false);
    }

    /// <summary>
    /// The 8 second dialog is not awaited. The camera jumps to the Computer's Main building and the
    /// Human player gets vision around it, then the goal is set and the camera unlocked, about 7
    /// seconds in all.
    /// </summary>
    IEnumerator ShowGoal(Monster speaker)
    {
        ShowDialog(new DialogConfig(speaker, "hum_mis_01_tut_03", 8f));
        yield return new WaitForSeconds(2f);
        Building natureMain = The.gameLogic.FindAnyBuilding(Player.Computer, BuildingRole.Main);
        The.ui.CameraFollow(natureMain.transform, 30f, 0);
        The.ui.LockCamera();
        The.Players.Human.Vision.UpdateVision(natureMain.transform, 10f);

        yield return new WaitForSeconds(2f);

        The.ui.SetGoal("tut_step_07R_goa_02");
        yield return new WaitForSeconds(3f);
        The.ui.UnlockCamera();
    }

    IEnumerator LoseCondition()
    {
        yield return StartCoroutine(DefaultLoseCondition());

        // hide hp bar
        The.ui.SetCinematicMode(true, false);

        yield return new WaitForSeconds(3f);
        // Lose is called 3 seconds after the default lose condition finishes.
        Lose();
    }

    IEnumerator WinCondition()
    {
        // The tutorial's shooting loop checks PreWinCalled and GameEnded so that no more ants
        // spawn after this point.
        yield return DefaultWinCondition();

        PreWin();

        // hide hp bar
        The.ui.SetCinematicMode(true, false);

        The.ui.SetGoal("win_goa_01");
        MoveAllMonstersToRight();

        yield return new WaitForSeconds(5f);

        // Win is called 5 seconds after PreWin, once the goal is set and all monsters have been
        // sent right.
        Win();
    }
}
