using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// What a level scene holds beyond the battle's map (BattleMap): the UI root, the HUD's scripts with their
// inspector references (and those of the prefabs they name, a few levels deep), and the dialogs' speech cloud.
public static class TestLevel {
    public static Node[] Build(int count = 6) {
        var nodes = BattleMap.Build(count);
        DialogCloudPrefab();
        GuiBase.CheckOrAddUIRoot();
        var hud = new GameObject("HUD");
        hud.SetActive(false);
        Fill(hud.AddComponent<GameGUI>(), 3);
        Fill(hud.AddComponent<UI>(), 3);
        hud.SetActive(true);
        return nodes;
    }

    public static BuildingSpawn Slot(Node node) {
        return BattleMap.Slot(node, "Human", BuildingRole.None);
    }

    // The speech cloud the dialogs load: a bubble mesh, its label, the dialog and its collider.
    static void DialogCloudPrefab() {
        var cloud = Resources.Load<Transform>("DialogCloud/DialogCloud").gameObject;
        cloud.AddComponent<MeshFilter>().mesh = new Mesh { vertices = new Vector3[23], uv = new Vector2[23], triangles = new int[0] };
        var label = new GameObject("Label");
        label.transform.parent = cloud.transform;
        cloud.AddComponent<DialogCloud>().uilabel = label.AddComponent<UILabel>();
        cloud.AddComponent<SimpleDialog>();
        cloud.AddComponent<BoxCollider>();
    }

    static void Fill(Component component, int depth) {
        EngineLoop.FillSceneReferences(component);
        if (depth == 0) return;
        foreach (var field in component.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public)) {
            var value = field.GetValue(component);
            var go = value is Component ? ((Component)value).gameObject : value as GameObject;
            if (go == null || go == component.gameObject) continue;
            foreach (var part in go.GetComponents<Component>()) if (!(part is Transform)) Fill(part, depth - 1);
        }
    }
}

public class DevSceneTests : EngineTest, IClassFixture<GameServerFixture> {
    readonly GameServerFixture server;
    public DevSceneTests(GameServerFixture server) { this.server = server; }

    // The level's players leave no campaign save behind for the next test.
    public override void Dispose() {
        Session.sessionPlayer = null;
        Session.GameType = GameType.None;
        base.Dispose();
    }

    // The menu's Tests state, as a developer reaches it, with the button that shows the key.
    static GameObject TestsButton(string key) {
        var panel = MainMenu.GetButtonPanel();
        var label = panel == null ? null : panel.GetComponentsInChildren<UILocalize>().FirstOrDefault(l => l.key == key && l.transform.parent.gameObject.activeInHierarchy);
        return label == null ? null : label.transform.parent.gameObject;
    }

    [Fact]
    public void TestsMenuBenchmarkRunsItsChecksAndUnitsThenSendsAndShowsItsMark() {
        GlobalSetup.BenchmartPath = server.Url + "/benchmark";
        Node[] nodes = null;
        EngineLoop.SceneLoader = scene => {
            if (scene == "Benchmark2") nodes = TestLevel.Build();
            var created = Scenes.Open(scene);
            var benchmark = created.OfType<BenchmarkScenario>().FirstOrDefault();
            if (benchmark != null) {
                benchmark.Fog = nodes[1];
                benchmark.EmptyPlace = nodes[2];
                benchmark.Middle = nodes[3];
            }
        };
        Scenes.Open("MainMenu");
        RunUntil(() => TestsButton("Singleplayer") != null, 20f, true);
        GlobalSetup.EnableDeveloper();
        // The small menu's options button, then the developer's Tests button in Options.
        ((LanguageSelectorSmall)UnityEngine.Object.FindObjectOfType(typeof(LanguageSelectorSmall))).keyboardButton.SendMessage("OnClick");
        RunUntil(() => TestsButton("Tests") != null, 2f);
        TestsButton("Tests").SendMessage("OnClick");
        RunUntil(() => TestsButton("Benchmark") != null, 2f);
        TestsButton("Benchmark").SendMessage("OnClick");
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

    // The Tests menu's BotWars (Session.LoadScene as its button calls it): both computer sides get money by their
    // army's power (heroes count) and build units.
    [Fact]
    public void BotWarsSidesGetMoneyAndBuildUnits() {
        Session.GameType = GameType.None;
        EngineLoop.SceneLoader = scene => {
            if (scene == "BotWars2") TestLevel.Build();
            Scenes.Open(scene);
        };
        Session.LoadScene("BotWars2");
        RunUntil(() => Application.loadedLevelName == "BotWars2" && The.gameLogic != null && The.gameLogic.GameStarted, 10f);
        Assert.Equal(GameType.Dev, Session.GameType);
        Func<PlayerClass, bool> built = side => The.Cells.GetAllUnitsForPlayer(side).Any(u => u.monster != null && !u.IsHero());
        RunUntil(() => built(The.Players.Human) && built(The.Players.Computer), 30f);
    }
}
