using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// What a level scene holds, built as the test's input: a row of linked waypoints with the sides' main buildings
// on slots at both ends and a free slot beside each, and the unit, building and spell prefabs the loading scene
// registers through PrefabLibrary.Add (a spell's class is the one named after it or after what it does; the heroes'
// energy shots carry HeroDefaultSpell, as SkirmishHeroAI takes them), the health bars and pickups of Resources.
public static class BattleMap {
    public static Node[] Build(int count = 5) {
        var nodes = new Node[count];
        for (int i = 0; i < count; i++) {
            nodes[i] = new GameObject("Node" + i).AddComponent<Node>();
            nodes[i].transform.position = new Vector3(i * 10, 0, 0);
            nodes[i].NodeKind = NodeKind.Waypoint;
            if (i > 0) nodes[i - 1].Next = nodes[i];
        }
        Slot(nodes[0], "Human", BuildingRole.Main);
        Slot(nodes[count - 1], "Computer", BuildingRole.Main);
        Slot(nodes[1], "Human", BuildingRole.Undefined);
        Slot(nodes[count - 2], "Computer", BuildingRole.Undefined);
        // The health bars' prefabs hold a renderer and material, the pickups' an animated child.
        foreach (var bar in new[] { "HealthBarRed", "HealthBarGreen", "HealthBarGray", "HealthBarBlack", "BulletBarBlue", "BulletBarBlack", "EnergyBarBlue", "EnergyBarBlack" }) {
            Resources.Load<GameObject>("HealthBar/" + bar).AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
        }
        foreach (ResourceType type in Enum.GetValues(typeof(ResourceType))) {
            new GameObject("Model").AddComponent<Animation>().transform.parent = Resources.Load<DroppedResource>("DroppedResource" + type).transform;
        }
        var config = new GameObject("Prefabs").AddComponent<PrefabConfig>();
        config.Monsters = Enum.GetValues(typeof(MonsterKind)).Cast<MonsterKind>().Select(kind => {
            var unit = Prefab<UnitPrefabConfig>(kind, typeof(Monster), typeof(Attackable), typeof(GraphTraveler), typeof(HealthBar), typeof(MobAnimatorEmpty));
            unit.MonsterKind = kind;
            return unit;
        }).ToList();
        config.Buildings = Enum.GetValues(typeof(BuildingKind)).Cast<BuildingKind>().Select(kind => {
            var building = Prefab<BuildingPrefabConfig>(kind, typeof(Building), typeof(Attackable), typeof(GraphTraveler), typeof(HealthBar));
            building.BuildingKind = kind;
            return building;
        }).ToList();
        var spellTypes = typeof(Spell).Assembly.GetTypes().Where(t => typeof(Spell).IsAssignableFrom(t) && !t.IsAbstract).ToList();
        config.Spells = Enum.GetValues(typeof(SpellKind)).Cast<SpellKind>().Select(kind => {
            var type = spellTypes.FirstOrDefault(t => t.Name == kind.ToString() || t.Name == kind + "Spell");
            if (kind == SpellKind.BuildUnit) type = typeof(UnitBuildNormalSpell);
            if (kind == SpellKind.SteamReload || kind == SpellKind.CopterReload) type = typeof(ReloadSpell);
            if (type == null) type = kind == SpellKind.Lightning || kind == SpellKind.AlienShot ? typeof(HeroDefaultSpell) : typeof(NormalAttack);
            var spell = Prefab<SpellPrefabConfig>(kind, type);
            spell.SpellKind = kind;
            return spell;
        }).ToList();
        PrefabLibrary.Add(config);
        new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
        // The speech cloud's bubble mesh.
        Resources.Load<Transform>("DialogCloud/DialogCloud").GetComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[23], uv = new Vector2[23] };
        return nodes;
    }

    // A level scene with its scenario: the map, the scenario's nodes (the hero's at the player's end, the monsters' near
    // the other, the rest between).
    public static void Level(string scene) {
        var nodes = Build(5);
        var scenario = Scenes.Open(scene).OfType<NativeScenario>().First();
        foreach (var field in scenario.GetType().GetFields().Where(f => f.FieldType == typeof(Node))) {
            field.SetValue(scenario, field.Name == "HeroSpawn" ? nodes[0] : field.Name.StartsWith("Monster") ? nodes[3] : nodes[1]);
        }
    }

    // The game-server stand-in has a type named as the scripts' Player, so the side goes by name.
    public static BuildingSpawn Slot(Node node, string side, BuildingRole initial) {
        node.gameObject.AddComponent<Slot>();
        var spawn = node.gameObject.AddComponent<BuildingSpawn>();
        spawn.AllowedBuildings = new List<BuildingRole>();
        spawn.BuildingLevelLimit = new List<BuildingLevelLimit>();
        var owner = typeof(BuildingSpawn).GetField("InitialPlayer");
        owner.SetValue(spawn, Enum.Parse(owner.FieldType, side));
        spawn.InitialBuilding = initial;
        return spawn;
    }

    // A prefab asset (not in the scene; its copies start active) holding the given parts (once, for a test's next level).
    static T Prefab<T>(object name, params Type[] parts) where T : Component {
        var prefab = Resources.Load<T>("Test/" + name);
        foreach (var part in parts) if (prefab.GetComponent(part) == null) prefab.gameObject.AddComponent(part);
        return prefab;
    }
}

public class BattleTests : EngineTest, IClassFixture<GameServerFixture> {
    public BattleTests(GameServerFixture server) { }

    // A skirmish level as the scene runs it: the sides made as the menu makes them, the map, then GameLogic.
    internal static PlayerClass StartSkirmish(bool computerAi = true, Action<SessionPlayer> beforeStart = null) {
        Session.GameType = GameType.Skirmish;
        The.CreateCustomPlayers();
        The.Players.CreateSkirmishPlayers(Race.Human, Race.Nature, "Tester", DifficultyLevel.Normal);
        if (beforeStart != null) beforeStart(Session.sessionPlayer);
        BattleMap.Build();
        Scenes.Open("skirmish1");
        EngineLoop.RunFrames(3);
        Assert.True(The.gameLogic.GameStarted);
        if (!computerAi) The.gameLogic.RemoveSkimishAI(The.Players.Local.Enemy);
        return The.Players.Local;
    }

    // Both sides played by SkirmishAI on a small map, until one main building falls: each side builds on its free
    // slot, its units walk, fight and die, and the game ends with one main building standing.
    [Fact]
    public void SkirmishAiSidesFightUntilAMainBuildingFalls() {
        var local = StartSkirmish();
        var enemy = local.Enemy;
        Assert.NotNull(local.Main);
        Assert.NotNull(enemy.Main);
        Assert.NotNull(enemy.skirmishAI);
        The.gameLogic.AddComputerAI(local, new SkirmishConfig());
        var units = new HashSet<Attackable>();
        var buildings = new HashSet<Building>();
        for (int t = 0; t < 900 && !The.gameLogic.GameEnded; t++) {
            EngineLoop.RunFor(1f);
            foreach (var unit in The.Cells.GetAllUnits()) if (unit.monster != null) units.Add(unit);
            foreach (var spawn in The.gameLogic.buildingSpawns) if (spawn.building != null && spawn.building.buildingRole != BuildingRole.Main) buildings.Add(spawn.building);
        }
        Assert.True(The.gameLogic.GameEnded);
        Assert.True(local.Main == null ^ enemy.Main == null);
        Assert.Contains(units, u => !u.monster.IsHero && u.player == local);
        Assert.Contains(units, u => !u.monster.IsHero && u.player == enemy);
        Assert.Contains(units, u => !Attackable.IsAlive(u));
        Assert.Contains(buildings, b => b.attackable.player == local);
        Assert.Contains(buildings, b => b.attackable.player == enemy);
    }

    // Armour takes its share of a hit (100 / (100 + armour) gets through), effects without a visual pass it,
    // an invulnerable unit takes nothing, and a unit out of HP dies.
    [Fact]
    public void HitsLoseTheirShareToArmourAndKill() {
        var local = StartSkirmish(false);
        var unit = The.gameLogic.AddMonster(local.Enemy, MonsterKind.Mastadont).attackable;
        EngineLoop.RunFrames(2);
        float hp = unit.HP, armor = unit.config.Armor;
        Assert.True(armor > 0);
        unit.Hit(100, DamageEffect.Blood, null);
        EngineLoop.RunFrames(1);
        Assert.Equal(hp - 100 * 100 / (100 + armor), unit.HP, 2);
        unit.Hit(10, DamageEffect.None, null);
        EngineLoop.RunFrames(1);
        Assert.Equal(hp - 100 * 100 / (100 + armor) - 10, unit.HP, 2);
        unit.SetInvul();
        unit.Hit(1000, DamageEffect.None, null);
        EngineLoop.RunFrames(1);
        Assert.True(unit.HP > 0);
        unit.ClearInvul();
        unit.Hit(100000, DamageEffect.None, null);
        EngineLoop.RunFor(1f);
        Assert.False(Attackable.IsAlive(unit));
        Assert.DoesNotContain(unit, The.Cells.GetAllUnits());
    }

    // A unit's attack strikes its target after the cast time and can't be cast again until its cooldown is over;
    // the hero's shot, cast as its HUD button casts it (UI.TryCastSpell), costs a bullet of energy, and its reload refills them.
    [Fact]
    public void SpellsHitThenCoolDown() {
        var local = StartSkirmish(false);
        var unit = The.gameLogic.AddMonster(local, TiersSetup.GetMonsters(Race.Human, 1).First(), local.DefaultSpawn, true);
        var target = The.gameLogic.AddMonster(local.Enemy, MonsterKind.Mastadont, local.DefaultSpawn, true);
        unit.ai.enabled = target.ai.enabled = local.Hero.ai.enabled = false;
        EngineLoop.RunFrames(2);
        var spell = unit.SpellContainer.DefaultSpell;
        float hp = target.attackable.HP;
        Assert.True(spell.Cast(target.attackable));
        EngineLoop.RunFor(spell.config.CastTime + 0.1f);
        Assert.True(target.attackable.HP < hp);
        Assert.Equal(1, spell.CastCount);
        Assert.False(spell.Cast(target.attackable));
        EngineLoop.RunFor(spell.config.CooldownDelay);
        Assert.True(spell.Cast(target.attackable));

        var shot = local.Hero.SpellContainer.DefaultSpell;
        float energy = local.Hero.attackable.Energy;
        Assert.True(The.ui.TryCastSpell(shot));
        Assert.Equal(1, shot.CastCount);
        Assert.Equal(energy - 1, local.Hero.attackable.Energy, 2);
        Assert.False(shot.CanCast());
        // Out of bullets, its reload (cast as the HUD casts it) refills them after the side's reload time.
        EngineLoop.RunFor(0.5f);
        local.Hero.attackable.SetEnergy(0);
        Assert.True(The.ui.TryCastSpell(local.Hero.SpellContainer.Get(SpellKind.SteamReload)));
        EngineLoop.RunFor(3f);
        Assert.Equal(local.Hero.attackable.config.MaxEnergy, local.Hero.attackable.Energy, 2);
    }

    static string WoodCounter() {
        var counter = Object.FindObjectsOfType(typeof(ResourcesListenerXml)).Cast<ResourcesListenerXml>().Single(c => c.ListenerResourceType == ResourceType.Wood);
        return counter.transform.Find("Label").GetComponent<XmlLabel>().text;
    }

    // Spends the stock, or gives some, as the next frame's HUD shows.
    static void SetStock(PlayerClass local, int amount) {
        local.Increase(new GameResources(amount - local.Resources[ResourceType.Wood], amount - local.Resources[ResourceType.Crystal]));
        EngineLoop.RunFrames(1);
        Assert.Equal(local.Resources[ResourceType.Wood].ToString(), WoodCounter());
    }

    // Job 6 through the HUD, as a player plays a skirmish from the start (the computer's AI taken off): the wood
    // counter follows the stock. With no stock, a unit's research, a building's upgrade and the tier are refused and
    // the free slot's build button queues its building, which the stock then builds. With stock, the unit's button researches the unit and then spawns it, the building's
    // button upgrades it, the tier button and then its key research the next tiers, and the slot's destroy button with
    // its confirmation frees the slot, whose build button comes back in the row. A killed airship drops its wood and
    // crystal, no gold outside a campaign.
    [Fact]
    public void HudResearchesSpawnsBuildsUpgradesAndDestroys() {
        SkirmishEndlessTests.PlayFromTheMenu(popup => { });
        var local = The.Players.Local;
        The.gameLogic.RemoveSkimishAI(local.Enemy);
        local.Enemy.Hero.ai.enabled = false;
        var hud = Object.FindObjectOfType<BottomPanel>();
        var unit = hud.abilityButtons.First(b => b.buttonType == AbilityButtonUnity.ButtonType.Monster && local.IsAvailableForResearch(b.monsterKind));
        var tier = GameUIPanel.GetTierButton();
        var panel = The.gameLogic.gui.smallBuildPanels.First(p => p.BuildingSpawn.building == null && p.smallBuildButtons.Count > 0);
        var slot = panel.BuildingSpawn;
        SetStock(local, 0);
        MenuInput.Click(unit.gameObject);
        MenuInput.Click(tier.gameObject);
        MenuInput.Click(hud.buttonBuild.gameObject);
        MenuInput.Click(panel.smallBuildButtons[0].gameObject);
        EngineLoop.RunFrames(1);
        Assert.False(local.IsMonsterResearching(unit.monsterKind));
        Assert.Equal(Building.State.Working, local.Main.state);
        Assert.Null(slot.building);

        SetStock(local, 5000);
        Assert.Equal(Building.State.Construction, slot.building.state);
        MenuInput.Click(unit.gameObject);
        RunUntil(() => local.IsMonsterResearched(unit.monsterKind), 60f);
        MenuInput.Click(unit.gameObject);
        RunUntil(() => The.gameLogic.FindAnyMonster(local.player, unit.monsterKind) != null, 30f);

        RunUntil(() => slot.building.state == Building.State.Working, 30f);
        var upgrade = The.gameLogic.gui.smallUpgradeButtons.Single(b => b.buildingSpawn == slot);
        SetStock(local, 0);
        MenuInput.Click(upgrade.gameObject);
        Assert.Equal(Building.State.Working, slot.building.state);
        SetStock(local, 5000);
        MenuInput.Click(upgrade.gameObject);
        RunUntil(() => slot.building.state == Building.State.Working && slot.building.level == 2, 60f);

        MenuInput.Click(tier.gameObject);
        RunUntil(() => local.GetCurrentTier() == 2, 60f);
        EngineLoop.Press(KeyCode.PageUp);
        EngineLoop.RunFrames(1);
        Assert.Equal(Building.State.Upgrading, local.Main.state);

        MenuInput.Click(hud.buttonBuild.gameObject);
        MenuInput.Click(panel.destroyButton.gameObject);
        MenuInput.Click(Object.FindObjectOfType<DestroyConfirmPopup>().DestroyButton.gameObject);
        EngineLoop.RunFrames(2);
        Assert.Null(slot.building);
        Assert.Single(The.gameLogic.gui.smallUpgradeButtons, b => b.buildingSpawn == slot && b.building == null);

        Kill(The.gameLogic.AddMonster(local.Enemy, MonsterKind.Airship));
        var drops = Object.FindObjectsOfType(typeof(DroppedResource)).Cast<DroppedResource>().Select(d => d.ResourceType);
        Assert.Equal(new[] { ResourceType.Wood, ResourceType.Crystal }, drops.Distinct().OrderBy(t => t));
    }

    // A unit of the level killed (its drops, which always come for an airship, lie on the map).
    internal static void Kill(Monster unit) {
        EngineLoop.RunFrames(2);
        unit.attackable.Hit(unit.attackable.HP * 2, DamageEffect.None, null);
        EngineLoop.RunFrames(2);
        Assert.False(Attackable.IsAlive(unit.attackable));
    }

    // A level's waves on the computer's main building: each group comes when the building's HP falls under its threshold.
    [Fact]
    public void WaveComesWhenTheComputerMainFallsUnderItsThreshold() {
        var local = StartSkirmish(false);
        var main = local.Enemy.Main.attackable;
        var config = WavesSetup.GetConfig("level02");
        The.gameLogic.waves.StartWaves(config);
        Func<MonsterKind, int> count = kind => The.Cells.GetAllUnits().Count(u => u.monster != null && u.monster.MonsterKind == kind);
        var first = config.ComputerMainTriggerWaves.OrderByDescending(w => w.HpThreshold).ToList();
        EngineLoop.RunFor(2f);
        Assert.Equal(0, count(first[0].MonsterKind));
        main.Hit(main.HP * (1 - first[0].HpThreshold) + 1, DamageEffect.None, null);
        EngineLoop.RunFor(2f);
        Assert.True(count(first[0].MonsterKind) > 0);
        Assert.Equal(0, count(first[1].MonsterKind));
    }
}
