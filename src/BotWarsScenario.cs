/*
 * Runs an endless battle with fixed rosters. Each side gets 100000 wood and crystal, one coroutine
 * per side spawns random units from its list until 30 are alive, and one coroutine per side casts
 * its spells every frame. RespawnBuildings restores destroyed buildings every 10 s, and none of
 * these loops ends on its own.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class BotWarsScenario : NativeScenario
{
    public BotWarsScenario()
    {
    }
    protected override void StartScenario()
    {
        The.Players.Human.Increase(ResourceType.Wood, 100000);
        The.Players.Human.Increase(ResourceType.Crystal, 100000);
        The.Players.Computer.Increase(ResourceType.Wood, 100000);
        The.Players.Computer.Increase(ResourceType.Crystal, 100000);

        int cHuman = 30;
        Player hHuman = Player.Human;
        List<MonsterKind> monstersHuman = new List<MonsterKind>();
        monstersHuman.Add(MonsterKind.RevoGirl);
        monstersHuman.Add(MonsterKind.SawMachine);
        monstersHuman.Add(MonsterKind.Hammer);
        monstersHuman.Add(MonsterKind.SteamoCopter);
        monstersHuman.Add(MonsterKind.Cannon);
        monstersHuman.Add(MonsterKind.SteamTank);
        monstersHuman.Add(MonsterKind.Airship);

        int cComputer = 30;
        Player hComputer = Player.Computer;
        List<MonsterKind> monstersComputer = new List<MonsterKind>();
        monstersComputer.Add(MonsterKind.Mastadont);
        monstersComputer.Add(MonsterKind.ElfArcher);
        monstersComputer.Add(MonsterKind.Scorpion);
        monstersComputer.Add(MonsterKind.Eagle);
        monstersComputer.Add(MonsterKind.Ent);
        monstersComputer.Add(MonsterKind.Druid);
        monstersComputer.Add(MonsterKind.Dragon);

        StartCoroutine(AutoSpawn(cHuman, hHuman, monstersHuman));
        StartCoroutine(AutoSpawn(cComputer, hComputer, monstersComputer));

        Player h7 = Player.Computer;
        List<SpellKind> spells7 = new List<SpellKind>();
        spells7.Add(SpellKind.GlobalLightning);
        spells7.Add(SpellKind.ChainLightning);
        spells7.Add(SpellKind.BallLightning);
        spells7.Add(SpellKind.Tornado);
        spells7.Add(SpellKind.Blizzard);
        spells7.Add(SpellKind.Earthquake);
        spells7.Add(SpellKind.VolcanoEruption);

        Player h8 = Player.Human;
        List<SpellKind> spells8 = new List<SpellKind>();
        spells8.Add(SpellKind.CallTheBomb);

        StartCoroutine(AutoCast(h7, spells7));
        StartCoroutine(AutoCast(h8, spells8));

        StartCoroutine(RespawnBuildings());
    }

    /// <summary>
    /// Every 10 s, any spawn point whose building is null is rebuilt at once with its initial
    /// building, for its initial owner.
    /// </summary>
    private IEnumerator RespawnBuildings()
    {
        while (true)
        {
            foreach (var item in The.gameLogic.buildingSpawns)
            {
                if (item.building == null)
                {
                    item.ImmediateBuild(item.InitialBuilding, The.Players.GetPlayer(item.InitialPlayer));
                }
            }
            yield return new WaitForSeconds(10);
        }
    }

    /// <summary>
    /// Adds 100 wood and 100 crystal to the given player every second.
    /// </summary>
    private IEnumerator ResGen(Player player)
    {
        while (true)
        {
            The.Players.GetPlayer(player).Increase(ResourceType.Wood, 100);
            The.Players.GetPlayer(player).Increase(ResourceType.Crystal, 100);
            yield return new WaitForSeconds(1);
        }
    }


    /// <summary>
    /// First unlocks and researches each spell, then calls Cast for every spell in the list each
    /// frame, with null as the third argument.
    /// </summary>
    IEnumerator AutoCast(Player player, List<SpellKind> spells)
    {
        foreach (SpellKind spell in spells)
        {
            The.Players.GetPlayer(player).UnlockSpellForScene(spell, 1);
            The.Players.GetPlayer(player).ResearchSpell(spell, false);
        }

        while (true)
        {
            foreach (SpellKind spell in spells)
            {
                Cast(spell, player, null);
            }
            yield return null;
        }
    }

    /// <summary>
    /// Picks a random kind on each pass and uses its BuildTime and BuildCooldown as waits only when
    /// the side already has more than 10 units. With 10 or fewer units no wait happens, so several
    /// units can spawn in one frame. Once count units are alive, it waits frame by frame until the
    /// number drops.
    /// </summary>
    IEnumerator AutoSpawn(int count, Player player, List<MonsterKind> allowed)
    {
        int i = 0;
        while (true)
        {
            // With int bounds, Random.Range excludes the upper bound, so any index in allowed can
            // be picked and none past the end.
            MonsterKind next = allowed[UnityEngine.Random.Range(0, allowed.Count)];
            MonsterConfig config = MonstersSetup.GetMonsterConfig(next, true);
            if (GetUnitCount(player) > 10)
            {
                yield return new WaitForSeconds(config.BuildTime);
            }
            while (GetUnitCount(player) >= count)
            {
                yield return null;
            }
            ++i;
            Spawn(next, player, level: 1);
            if (GetUnitCount(player) > 10)
            {
                yield return new WaitForSeconds(config.BuildCooldown);
            }
        }
    }
}
