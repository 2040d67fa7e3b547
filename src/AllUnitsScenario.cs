/*
 * Builds a showcase scene: one computer-owned unit per monster kind is spawned, frozen in a row
 * along the edge from the graph's Left node to its Right node, and then spun in place.
 * StartScenario fills the list through Add, first with each race's tier units and then with the
 * remaining kinds grouped by race. The shared added set stops any kind from being spawned twice.
 * Two custom spells let the local player play cast or run animations on every spawned unit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class AllUnitsScenario : NativeScenario
{
    public Texture2D PlayIccon;

    private const float RotationSpeed = 60f;

    /// <summary>
    /// Running offset along the Left-Right edge. Add advances it both before and after placing each
    /// unit, so each unit's half-width plus a margin is cleared on either side of it.
    /// </summary>
    private float lastPos = 0;
    private readonly List<Monster> monsters = new List<Monster>();
    private readonly HashSet<MonsterKind> added = new HashSet<MonsterKind>();

    protected override void StartScenario()
    {
        The.Players.Local.Vision.DisableFog();

        The.Players.Local.AddCustomSpell(CastAnimation, null, PlayIccon);
        The.Players.Local.AddCustomSpell(RunAnimation, null, PlayIccon);

        // The tier passes run first, so tier units come earliest in the row. The race passes then
        // add every kind not yet added, including Neutral and Effects.
        AddTierUnits(Race.Human);
        AddTierUnits(Race.Nature);
        AddTierUnits(Race.Aliens);

        AddRaceUnits(Race.Human);
        AddRaceUnits(Race.Nature);
        AddRaceUnits(Race.Aliens);
        AddRaceUnits(Race.Neutral);
        AddRaceUnits(Race.Effects);

        // Started after every Add call, so the list is complete when Rotate begins.
        StartCoroutine(Rotate());
    }

    private void AddRaceUnits(Race race)
    {
        foreach (MonsterKind monsterKind in System.Enum.GetValues(typeof (MonsterKind)))
        {
            if (monsterKind != MonsterKind.None &&
                monsterKind != MonsterKind.MonsterCount &&
                !added.Contains(monsterKind))
            {
                MonsterConfig config = MonstersSetup.GetMonsterConfig(monsterKind);
                if (config != null && config.UnitConfig.Race == race)
                {
                    Add(monsterKind);
                }
            }
        }
    }

    private void AddTierUnits(Race race)
    {
        // The config is fetched with greaterDefGreaterGrowth set. The race is checked again, so a
        // returned kind of another race is not added here.
        foreach (MonsterKind monsterKind in TiersSetup.GetMonsters(race, 4))
        {
            if (!added.Contains(monsterKind))
            {
                MonsterConfig config = MonstersSetup.GetMonsterConfig(monsterKind, greaterDefGreaterGrowth: true);
                if (config.UnitConfig.Race == race)
                {
                    Add(monsterKind);
                }
            }
        }
    }

    void CastAnimation()
    {
        foreach (Monster monster in monsters)
        {
            if (monster.SpellContainer.DefaultSpell != null)
            {
                StartCoroutine(CastAnimationCoroutine(monster, monster.SpellContainer.DefaultSpell));
            }
        }
    }

    /// <summary>
    /// Holds the casting flag for the spell's CastTime seconds, then the shooting flag for its
    /// GlobalCooldown seconds. Each flag is cleared when its wait ends.
    /// </summary>
    private IEnumerator CastAnimationCoroutine(Monster monster, Spell spell)
    {
        monster.animator.Casting(spell.animatorSpellKind, true);
        yield return new WaitForSeconds(spell.config.CastTime);
        monster.animator.Casting(spell.animatorSpellKind, false);
        monster.animator.Shooting(spell.animatorSpellKind, true);
        yield return new WaitForSeconds(spell.config.GlobalCooldown);
        monster.animator.Shooting(spell.animatorSpellKind, false);
    }

    void RunAnimation()
    {
        foreach (Monster monster in monsters)
        {
            StartCoroutine(RunAnimationCoroutine(monster));
        }
    }

    private IEnumerator RunAnimationCoroutine(Monster monster)
    {
        monster.animator.Walking = true;
        monster.animator.Idle = false;
        yield return new WaitForSeconds(5);
        monster.animator.Walking = false;
        monster.animator.Idle = true;
    }

    void Add(MonsterKind monsterKind)
    {
        // The kind is marked before Spawn, so a kind whose spawn returns null is not tried again
        // by later passes.
        added.Add(monsterKind);
        Monster monster = Spawn(
            monsterKind: monsterKind,
            playerEnum: Player.Computer,
            node: The.AllGraph.Left);

        if (monster == null)
        {
            return;
        }

        monsters.Add(monster);

        monster.attackable.Hit(
            hitpoints: 10,
            damageEffect: DamageEffect.AnyDamage,
            hitter: null,
            damageSelfGraph: null);
        monster.attackable.ApplyHit();

        Edge edge = The.AllGraph.Left.GetEdge(The.AllGraph.Right);
        // Example: an edge length of 20 and a half-width of 0.75 give (0.25 + 0.75) / 20 = 0.05.
        // Starting from lastPos 0.10, the unit sits at 0.15 and lastPos ends at 0.20.
        lastPos += (0.25f + monster.config.UnitLevelConfig.HalfWidth) / edge.Length;
        monster.graphTraveler.SetGraphPosition(new GraphPosition(edge, The.AllGraph.Left, lastPos));
        if (monster.ai != null)
        {
            monster.ai.Disable();
        }
        monster.enabled = false;
        monster.graphTraveler.enabled = false;
        monster.attackable.enabled = false;
        lastPos += (0.25f + monster.config.UnitLevelConfig.HalfWidth) / edge.Length;

    }

    private IEnumerator Rotate()
    { 
        float angle = 0;
        foreach (Monster monster in monsters)
        {
            monster.graphTraveler.enabled = false;
        }
        while (true)
        {
            yield return null;
            // The angle grows by 60 degrees per second of frame time. It is set as an absolute yaw
            // on every unit each frame, so all units turn in step.
            angle += Time.deltaTime * RotationSpeed;
            foreach (Monster monster in monsters)
            {
                monster.transform.rotation = Quaternion.Euler(0, angle, 0);
            }
        }
    }
}
