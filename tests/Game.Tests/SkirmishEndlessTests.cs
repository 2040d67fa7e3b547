using System.Linq;
using UnityEngine;
using Xunit;

public class SkirmishEndlessTests : EngineTest, IClassFixture<GameServerFixture> {
    public SkirmishEndlessTests(GameServerFixture server) { }

    // Main menu → Skirmish → the popup's Play, with the races the player chooses on it: the sides are made with the
    // chosen races, the versus screen shows them and loads the map (the test builds what its scene holds) by itself.
    internal static void PlayFromTheMenu(System.Action<SkirmishPopup> choose) {
        EngineLoop.SceneLoader = scene => {
            if (scene == "skirmish1") BattleMap.Build();
            Scenes.Open(scene);
        };
        Scenes.Open("MainMenu");
        RunUntil(() => MenuTests.MenuButton("Skirmish") != null, 20f, true);
        MenuTests.MenuButton("Skirmish").SendMessage("OnClick");
        var popup = Object.FindObjectOfType<SkirmishPopup>();
        choose(popup);
        MenuInput.Click(popup.transform.Find("Play").gameObject);
        RunUntil(() => Application.loadedLevelName == "skirmish1" && The.gameLogic != null && The.gameLogic.GameStarted, 20f, true);
    }

    // Job 7: the computer's race stepped to the next one on the skirmish popup: the computer plays its side with
    // SkirmishAI and, against a player who does nothing, brings down the player's main building.
    [Fact]
    public void SkirmishFromTheMenuIsPlayedByTheComputerToTheEnd() {
        MenuTests.OpenMainMenu();
        MenuTests.MenuButton("Skirmish").SendMessage("OnClick");
        var first = Object.FindObjectOfType<SkirmishPopup>();
        first.diffSelector.nextButton.SendMessage("OnClick");
        var picked = first.diffSelector.GetDifficulty();
        first.CloseCross.SendMessage("OnClick");
        EngineLoop.RunFor(1f);

        Race mine = Race.None, enemy = Race.None;
        PlayFromTheMenu(popup => {
            Assert.Equal(picked, popup.diffSelector.GetDifficulty());
            popup.enemyRace.nextButton.SendMessage("OnClick");
            mine = popup.myRace.GetRace();
            enemy = popup.enemyRace.GetRace();
        });

        var local = The.Players.Local;
        Assert.Equal(GameType.Skirmish, Session.GameType);
        Assert.Equal(picked, Session.sessionPlayer.DifficultyLevel);
        Assert.Equal(mine, local.Race);
        Assert.Equal(enemy, local.Enemy.Race);
        Assert.NotNull(local.Enemy.skirmishAI);
        Assert.Null(local.skirmishAI);
        for (int t = 0; t < 900 && !The.gameLogic.GameEnded; t++) EngineLoop.RunFor(1f);
        Assert.True(The.gameLogic.GameEnded);
        Assert.Null(local.Main);
        Assert.NotNull(local.Enemy.Main);
    }

    // Job 8: a finished campaign picked from the menu opens the upgrade screen with its world map; the map's endless
    // button chooses and loads the next endless level; its scenario (LevelEndless01) sends its monsters, and once the
    // computer's main building falls the hero walks to the meeting point and the level is won: the completed endless
    // count is saved and the next endless level is the second.
    [Fact]
    public void EndlessLevelIsChosenPlayedAndCounted() {
        var saved = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        foreach (var level in CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels) saved.CompleteLevel(level);
        MenuInput.OpenWorldMap(saved);
        var endless = WorldMap.GetInstance().GetComponentsInChildren<LevelButtonNew>().Single(b => b.endlessLevel);
        endless.SendMessage("OnClick");
        MenuInput.ClickChoice("Normal");
        Assert.Equal("LevelEndless01", Session.CurrentLevel.Scene);
        Assert.Equal(1, Session.CurrentLevel.EndlessIndex);
        RunUntil(() => Application.loadedLevelName == "LevelEndless01" && The.gameLogic.GameStarted, 20f);
        EngineLoop.RunFor(1f);
        Assert.NotNull(The.gameLogic.FindAnyMonster(The.Players.Local.Enemy.player, MonsterKind.MastadontSmall));

        var main = The.Players.Local.Enemy.Main.attackable;
        main.Hit(main.HP * 2, DamageEffect.None, The.Players.Local.Hero.attackable);
        RunUntil(() => The.gameLogic.GameEnded, 20f);
        Assert.Equal(1, (int)SessionPlayer.LoadProgress().CompletedEndlessCount[Campaign.HumanCampaign]);
        Assert.Equal("LevelEndless02", Session.GetNextEndlessLevel().Scene);
    }
}
