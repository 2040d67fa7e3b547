using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class DevSceneTests : EngineTest, IClassFixture<GameServerFixture> {
    readonly GameServerFixture server;
    public DevSceneTests(GameServerFixture server) { this.server = server; }

    // The level's players leave no campaign save behind for the next test.
    public override void Dispose() {
        Session.sessionPlayer = null;
        Session.GameType = GameType.None;
        base.Dispose();
    }

    [Fact]
    public void TestsMenuBenchmarkRunsItsChecksAndUnitsThenSendsAndShowsItsMark() {
        GlobalSetup.BenchmartPath = server.Url + "/benchmark";
        Node[] nodes = null;
        EngineLoop.SceneLoader = scene => {
            if (scene == "Benchmark2") nodes = BattleMap.Build();
            var created = Scenes.Open(scene);
            var benchmark = created.OfType<BenchmarkScenario>().FirstOrDefault();
            if (benchmark != null) {
                benchmark.Fog = nodes[1];
                benchmark.EmptyPlace = nodes[2];
                benchmark.Middle = nodes[3];
            }
        };
        Scenes.Open("MainMenu");
        RunUntil(() => MenuTests.MenuButton("Singleplayer") != null, 20f, true);
        GlobalSetup.EnableDeveloper();
        // The small menu's options button, then the developer's Tests button in Options.
        ((LanguageSelectorSmall)UnityEngine.Object.FindObjectOfType(typeof(LanguageSelectorSmall))).keyboardButton.SendMessage("OnClick");
        RunUntil(() => MenuTests.MenuButton("Tests") != null, 2f);
        MenuTests.MenuButton("Tests").SendMessage("OnClick");
        RunUntil(() => MenuTests.MenuButton("Benchmark") != null, 2f);
        MenuTests.MenuButton("Benchmark").SendMessage("OnClick");
        RunUntil(() => Application.loadedLevelName == "Benchmark2" && The.gameLogic != null && The.gameLogic.GameStarted, 10f);
        Assert.Equal(GameType.Dev, Session.GameType);

        // The skirmish part: both computer sides fight; then every unit of tier 2, then of tier 4, of each race.
        int most = 0;
        RunUntil(() => {
            most = Math.Max(most, The.Cells.GetAllUnits().Count(u => u.monster != null && !u.IsHero()));
            return Dialogs.singleton.dialogs.Count > 0;
        }, 30f);
        Assert.True(most >= TiersSetup.GetMonsters(Race.Human, 4).Count() + TiersSetup.GetMonsters(Race.Nature, 4).Count(), "units: " + most);
        string report = Dialogs.singleton.dialogs[0].config.Text;
        Assert.DoesNotContain("No internet", report);
        Assert.Matches("Mark: [0-9]+", report);
        Assert.Contains("units2 = ", report);
    }

    // The Tests menu's AllUnits and BotWars (Session.LoadScene as their buttons call it) and the Demo02 scene: AllUnits
    // lines up every unit of each race's tiers; Demo02's hero meets its point and the ants and ents come; BotWars'
    // computer sides get money by their army's power (heroes count) and build units.
    [Fact]
    public void AllUnitsDemo02AndBotWarsRunTheirScenarios() {
        Session.GameType = GameType.None;
        // AllUnits lines its units up on the edge between the map's two ends; Demo02's hero is at its meeting points.
        EngineLoop.SceneLoader = scene => {
            var nodes = scene == "Loading" ? null : BattleMap.Build(scene == "AllUnits" ? 2 : 6);
            foreach (var demo in Scenes.Open(scene).OfType<Demo02Scenario>()) {
                foreach (var field in demo.GetType().GetFields().Where(f => f.FieldType == typeof(Node))) {
                    field.SetValue(demo, field.Name == "HeroSpawn" || field.Name.StartsWith("MeetingPoint") ? nodes[0] : nodes[4]);
                }
            }
        };
        Func<string, bool> started = scene => Application.loadedLevelName == scene && The.gameLogic != null && The.gameLogic.GameStarted;
        Session.LoadScene("AllUnits");
        RunUntil(() => started("AllUnits"), 10f);
        Assert.Equal(GameType.Dev, Session.GameType);
        EngineLoop.RunFrames(2);
        var kinds = UnityEngine.Object.FindObjectsOfType(typeof(Monster)).Cast<Monster>().Select(m => m.MonsterKind).ToList();
        Assert.All(new[] { Race.Human, Race.Nature, Race.Aliens }.SelectMany(r => TiersSetup.GetMonsters(r, 4)), kind => Assert.Contains(kind, kinds));

        Session.LoadScene("Demo02");
        RunUntil(() => started("Demo02"), 10f);
        Func<MonsterKind, bool> spawned = kind => The.gameLogic.FindAnyMonster(The.Players.Computer.player, kind) != null;
        RunUntil(() => spawned(MonsterKind.GiantAntSmall) && spawned(MonsterKind.Ent), 10f);

        Session.LoadScene("BotWars2");
        RunUntil(() => started("BotWars2"), 10f);
        Func<PlayerClass, bool> built = side => The.Cells.GetAllUnitsForPlayer(side).Any(u => u.monster != null && !u.IsHero());
        RunUntil(() => built(The.Players.Human) && built(The.Players.Computer), 30f);
    }
}
