using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// Job 21: the tutorial level's comic before it, and the dialogs the tutorial steps wait on.
public class TutorialTests : EngineTest {

    // The level's players leave no campaign save behind for the next test.
    public override void Dispose() {
        Session.sessionPlayer = null;
        Session.GameType = GameType.None;
        base.Dispose();
    }
    // The comic a comic scene's runner names: pages, each with its balloon holding a label.
    static InitialComixPaged ComicPrefab(int pages) {
        var comic = Resources.Load<InitialComixPaged>("Comic");
        var go = comic.gameObject;
        for (int i = 0; i < pages; i++) {
            var page = new GameObject("Page" + i);
            page.transform.parent = go.transform;
            page.AddComponent<UIPanel>();
            var balloon = new GameObject("Balloon" + i);
            balloon.transform.parent = page.transform;
            balloon.AddComponent<UIPanel>();
            var label = new GameObject("Label");
            label.transform.parent = balloon.transform;
            label.AddComponent<UILabel>();
            comic.comixPages.Add(page);
            comic.dialogBaloons.Add(balloon);
        }
        return comic;
    }

    [Fact]
    public void TutorialLevelComicShowsItsPagesNextSkipsAndTheEndLoadsTheLevel() {
        var loaded = new List<string>();
        ComixRunner runner = null;
        EngineLoop.SceneLoader = scene => {
            loaded.Add(scene);
            if (scene == "level01") return;
            var created = Scenes.Open(scene);
            runner = created.OfType<ComixRunner>().FirstOrDefault() ?? runner;
            if (runner != null) runner.comixPrefab = ComicPrefab(2);
        };
        Session.GameType = GameType.Campaign;
        Session.LoadLevel(CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels[0]);
        RunUntil(() => Object.FindObjectOfType(typeof(InitialComixPaged)) != null, 5f);
        Assert.Equal(new[] { "Loading", "level01comix" }, loaded);
        var comic = (InitialComixPaged)Object.FindObjectOfType(typeof(InitialComixPaged));
        Assert.Equal(0, comic.activePage);
        Assert.True(comic.comixPages[0].activeSelf);

        // Each press of Next ends the step running (the balloon's tween, then the page's wait).
        float start = Time.time;
        var next = UIEventListener.Get(runner.NextButton);
        RunUntil(() => {
            next.onPress(runner.NextButton, false);
            return comic.activePage == 1;
        }, 3f);
        Assert.True(Time.time - start < 3f);
        Assert.True(comic.comixPages[1].activeSelf);

        // After the last page the comic ends by itself and the level preloaded behind it is activated.
        RunUntil(() => loaded.Contains("level01"), 20f);
        Assert.Equal(-1, comic.activePage);
        Assert.Null(Session.Level2LoadProgress);
    }

    static SimpleDialog OpenDialog(string key) {
        return Dialogs.singleton == null ? null : Dialogs.singleton.dialogs.OfType<SimpleDialog>().FirstOrDefault(d => d.config.Text == key && d.gameObject.activeInHierarchy);
    }

    [Fact]
    public void TutorialLevelShowsItsDialogsSkipsThePreludeAndWaitsForEachStep() {
        Level01Scenario level = null;
        EngineLoop.SceneLoader = scene => {
            var n = BattleMap.Build(10);
            level = Scenes.Open(scene).OfType<Level01Scenario>().First();
            level.HeroSpawn = level.HeroExtractionNode = n[1];
            level.LumbermillPoint = BattleMap.Slot(n[2], "Human", BuildingRole.None);
            level.SecondLumbermillPoint = BattleMap.Slot(n[5], "Human", BuildingRole.None);
            level.ExtractionNode = n[0];
            level.AntMove = level.GarovPoint = n[3];
            level.girlsStopPoint = n[4];
            level.ShootTraningPoint = n[6];
            level.AmbushPoint1 = level.ExtraUnit1 = level.ExtraUnit2 = n[7];
            level.ShootTraningSpawnPoint = level.ShootTraningSpawnPoint2 = level.ExtraUnit3 = level.ExtraUnit4 = level.ExtraUnit5 = n[8];
            level.AdditionalCameraNode = n[9];
        };
        Session.GameType = GameType.Campaign;
        Session.sessionPlayer = null;
        Session.sessionPlayer = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Session.CurrentLevel = CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels[0];
        Application.LoadLevel("level01");

        // The prelude: the allied commander fights in cinematic mode and speaks.
        RunUntil(() => OpenDialog("hum_mis_01_prelud_01_garoff") != null, 10f);
        Assert.True(The.ui.CinematicMode);
        Assert.Null(The.Players.Human.Hero);

        // The skip button of the HUD's letterbox: after the fade the level's own skip handler starts the mission.
        var skip = Object.FindObjectOfType<Cinematic>().cinematicSkipButton.gameObject;
        UIEventListener.Get(skip).onClick(skip);
        RunUntil(() => The.Players.Human.Hero != null, 5f);
        Assert.Null(OpenDialog("hum_mis_01_prelud_01_garoff"));
        RunUntil(() => The.Players.HumanAlly.Hero == null, 1f);

        // The hero's first line (in the letterbox's cloud) waits for its click, then the hero walks to the lumbermill
        // site speaking.
        RunUntil(() => OpenDialog("hum_mis_01_in_01_vince") != null, 5f);
        var next = OpenDialog("hum_mis_01_in_01_vince").GetComponent<DialogCloudCinematic>().nextDialog.gameObject;
        UIEventListener.Get(next).onClick(next);
        RunUntil(() => OpenDialog("hum_mis_01_in_02_vince") != null, 1f);
        Assert.Null(OpenDialog("hum_mis_01_in_01_vince"));
        // The letterbox fades the screen back in.
        RunUntil(() => Object.FindObjectOfType(typeof(CameraFade)) == null, 5f);

        // The first lesson waits, whatever the time, until a lumbermill is built on the slot it points at.
        RunUntil(() => OpenDialog("hum_mis_01_tut_01") != null, 20f);
        EngineLoop.RunFor(30f);
        Assert.NotNull(OpenDialog("hum_mis_01_tut_01"));
        level.LumbermillPoint.Build(BuildingRole.WoodGenerator, The.Players.Human);
        RunUntil(() => OpenDialog("hum_mis_01_tut_01") == null, 20f);
        Assert.Equal(BuildingKind.Lumbermill, level.LumbermillPoint.building.buildingKind);
    }
}
