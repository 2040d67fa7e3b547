/*
 * Sets up a demo skirmish in which both sides have everything unlocked, large resource stocks and
 * automatic unit research. The human is given extra spells, units and building upgrades, and the
 * computer gets two stationary elf archers plus a skirmish AI starting at tier 4.5. After setup
 * the level reduces to three coroutines: spawning a computer hero after 15 s, and watching for
 * loss or win.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI;
using Facebook.Unity;

class DemoScenario : NativeScenario
{

    //nodes
    public Node HeroSpawn;

    public Node MonsterSpawn5;
    public Node MonsterSpawn6;

    protected override void StartScenario()
    {
        // Both players are unlocked and funded before any UI refresh or slot start below, so those
        // steps read the final state.
        The.Players.Human.ForceAutoResearchUnits = true;
        The.Players.Computer.ForceAutoResearchUnits = true;
        The.Players.Human.UnlockAll();
        The.Players.Computer.UnlockAll();
        The.Players.Human.UnlockSpellForScene(SpellKind.Healing, 1);
        // Each side's default attack is picked from the initial spell table by its own race.
        The.Players.Local.ResearchDefaultAttack(MultiplayerSetup.InitialSpells[The.Players.Local.Race]);
        The.Players.Computer.ResearchDefaultAttack(MultiplayerSetup.InitialSpells[The.Players.Computer.Race]);


        The.Players.Human.ResearchSpell(SpellKind.SteamShot);
        The.Players.Human.ResearchSpell(SpellKind.JetPack);
        The.Players.Human.ResearchSpell(SpellKind.Healing);
        The.Players.Human.ResearchSpell(SpellKind.SteamReload);


        The.Players.Human.ResearchMonster(MonsterKind.Hammer);
        The.Players.Human.ResearchMonster(MonsterKind.RevoGirl);

        The.Players.Human.sessionPlayer.UpgradeBuildingRaw(BuildingKind.Lumbermill, 10);
        The.Players.Human.sessionPlayer.UpgradeBuildingRaw(BuildingKind.CrystalMine, 10);
        The.Players.Human.sessionPlayer.UpgradeBuildingRaw(BuildingKind.Boiler, 3);
        The.Players.Human.sessionPlayer.UpgradeBuildingRaw(BuildingKind.Bastion, 3);
        The.Players.Human.sessionPlayer.AddGold(10000);
        The.Players.Human.Resources.Increase(ResourceType.Wood, 10000);
        The.Players.Human.Resources.Increase(ResourceType.Crystal, 10000);
       
        The.Players.Computer.Resources.Increase(ResourceType.Wood, 10000);
        The.Players.Computer.Resources.Increase(ResourceType.Crystal, 10000);

        // The spell buttons, unlocked lists and button levels are refreshed after all unlocks,
        // research and upgrades.
        GameUIPanel.UpdateSpellButtons();
        The.Players.Local.UpdateUnlocked();
        GameUIPanel.UpdateButtonLevel();
        // Every Slot in the scene is started by hand here, after the upgrades above, so each one
        // starts with them already applied.
        foreach (Slot slotT in UnityEngine.Object.FindObjectsOfType(typeof(Slot)))
        {
            slotT.ManualStart2();
        }

        SpawnHero(Player.Human, HeroSpawn);
        // Keeps the local hero respawning for the whole level.
        StartCoroutine(RespawnHero(The.Players.Local, 0f, 2f));

        Monster monster;

        // Both archers use simple AI with movement turned off, so they act as fixed turrets at
        // their nodes.
        monster = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn5, true);
        monster.SetSimpleAi();
        monster.ai.AllowMove = false;
        monster.ai.Enable();


        monster = Spawn(MonsterKind.ElfArcher, Player.Computer, MonsterSpawn6, true);
        monster.SetSimpleAi();
        monster.ai.AllowMove = false;
        monster.ai.Enable();


        The.gameLogic.AddComputerAI(The.Players.Computer, new SkirmishConfig { InitialTier = 4.5f });

        StartCoroutine(MainScenario());
        StartCoroutine(LoseCondition());
        StartCoroutine(WinCondition());
    }

    IEnumerator MainScenario()
    {

        yield return new WaitForSeconds(15);
        SpawnHero(Player.Computer, null);
    }

    /// <summary>
    /// Waits for the human's first SteamoCopter and then plays a short cutscene on it. The hero is
    /// invulnerable and the camera is locked on the copter while the dialog shows, and both are
    /// restored after it.
    /// </summary>
    IEnumerator Reinforcements()
    {

        yield return StartCoroutine(WaitForUnitAppears(The.Players.Human, MonsterKind.SteamoCopter));

        Monster Copter01 = The.gameLogic.FindAnyMonster(Player.Human, MonsterKind.SteamoCopter);


        The.ui.SetCinematicMode(true);
        NativeScenario.hero.attackable.SetInvul();
        The.ui.CameraFollow(Copter01.transform, 10, 0);
        The.ui.LockCamera();

        yield return new WaitForSeconds(0.5f);
        yield return ShowDialog(new DialogConfig(Copter01, "hum_mis_03_ig_09_copter", 3));
        The.ui.UnlockCamera();
        yield return new WaitForSeconds(0.5f);

        The.ui.SetCinematicMode(false);
        NativeScenario.hero.attackable.ClearInvul();
        The.ui.CameraFollow(NativeScenario.hero.transform, 10, 0);

    }

    IEnumerator LoseCondition()
    {
        // The check runs once per frame while the local main building is alive. The game then
        // switches to cinematic mode and waits 3 s before Lose.
        while (Building.IsAlive(The.Players.Local.Main))
        {
            yield return null;
        }

        The.ui.SetCinematicMode(true);

        yield return new WaitForSeconds(3);

        Lose();

    }

    IEnumerator WinCondition()
    {
        yield return DefaultWinCondition();

        PreWin();
        GameLogic.CollectAllResources();

        MoveAllMonstersToRight();
        Win();
    }

}
