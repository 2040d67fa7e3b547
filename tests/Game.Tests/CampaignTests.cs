using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// A player's clicks on the menus' buttons and popups.
static class MenuInput {
    // Clicks the button of an open popup with that text.
    public static void ClickChoice(string text) {
        var label = Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().First(l => l.text == text && l.transform.parent.GetComponent<UIButton>() != null);
        Click(label.transform.parent.gameObject);
    }

    public static void Click(GameObject go) {
        go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
    }

    public static GameObject CampaignSlot(Campaign campaign) {
        var screen = Object.FindObjectOfType<CampaignSelectionScreen>();
        return campaign == Campaign.HumanCampaign ? screen.campaign1 : campaign == Campaign.NatureCampaign ? screen.campaign2 : screen.campaign3;
    }

    // The levels the start opens, each on its map (the test's input).
    public static void PlayLevels() {
        EngineLoop.SceneLoader = scene => {
            if (scene.StartsWith("level", System.StringComparison.OrdinalIgnoreCase) && !scene.EndsWith("comix")) BattleMap.Level(scene); else Scenes.Open(scene);
        };
    }

    // From the start, Singleplayer and the human campaign's slot, with the save given: the upgrade screen and its world
    // map, for a save with won levels.
    public static WorldMap OpenWorldMap(SessionPlayer save) {
        MenuTests.OpenMainMenu();
        save.SaveProgress(false);
        MenuTests.ClosePopups();
        PlayLevels();
        MenuTests.MenuButton("Singleplayer").SendMessage("OnClick");
        Click(CampaignSlot(Campaign.HumanCampaign));
        return WorldMapShown();
    }

    // The upgrade screen once it shows its world map.
    public static WorldMap WorldMapShown() {
        EngineTest.RunUntil(() => Application.loadedLevelName == "UpgradeScreen" && WorldMap.GetInstance() != null, 10f);
        return WorldMap.GetInstance();
    }

    public static LevelButtonNew LevelButton(int index) {
        return WorldMap.GetInstance().GetComponentsInChildren<LevelButtonNew>().Single(b => b.levelIndex == index && !b.endlessLevel);
    }
}

public class CampaignTests : EngineTest, IClassFixture<GameServerFixture> {
    public CampaignTests(GameServerFixture server) { }

    // Job 5: a new player's Singleplayer → pick the campaign (a new profile plays on Insane) → its comic, then its first
    // level; winning it pays gold, XP and stars and saves; the win screen goes on to level 2, whose win comes back to the
    // world map, where the next level's button loads level 3 with its HUD, whose gold drops keep to the level's limit,
    // and whose fallen hero the resurrect screen brings back.
    // Levels 5 and 6 (4 won meanwhile) play their scenarios to a win, each recorded.
    [Fact]
    public void PickCampaignWinFirstLevelAndGoOn() {
        MenuTests.OpenMainMenu();
        MenuTests.ClosePopups();
        MenuInput.PlayLevels();
        MenuTests.MenuButton("Singleplayer").SendMessage("OnClick");
        MenuInput.Click(MenuInput.CampaignSlot(Campaign.HumanCampaign));
        // The tutorial level (a scenario of its own, TutorialTests) is won as its scenario wins it.
        Started("level01");
        Session.FinishLevel(FinishState.Win);

        var saved = SessionPlayer.LoadProgress();
        Assert.Equal(1000, saved.CurrentGold); // level 1 once-reward on Insane
        Assert.Equal(1000, saved.CurrentExperience);
        Assert.Equal(DifficultyLevel.Insane, saved.CompletedLevels["level01"]);
        Assert.Equal(4, Session.sessionPlayer.gameInfo.RewardStars);
        Assert.True(saved.IsLevelUnlocked("level02"));

        Continue();
        WinScenario("level02");
        Continue();
        MenuInput.WorldMapShown();
        var next = MenuInput.LevelButton(3);
        Assert.Equal("level-map-current", next.icon.spriteName);
        Assert.Equal("level-map-locked", MenuInput.LevelButton(4).icon.spriteName);
        MenuInput.Click(next.gameObject);
        Assert.Equal("level03", Session.SceneToLoad);
        // Its HUD's bottom panel holds the race's unit and spell buttons.
        Started("level03");
        var buttons = Object.FindObjectOfType<BottomPanel>().abilityButtons;
        Assert.Contains(buttons, b => b.buttonType == AbilityButtonUnity.ButtonType.Monster);
        Assert.Contains(buttons, b => b.buttonType == AbilityButtonUnity.ButtonType.Spell);
        // Airships killed there drop 800 gold each, which reaches the player only up to the level's drop limit
        // (300 + 2 * 875 on Insane).
        var local = The.Players.Local;
        for (int i = 0; i < 4; i++) BattleTests.Kill(The.gameLogic.AddMonster(local.Enemy, MonsterKind.Airship));
        GameLogic.CollectAllResources();
        EngineLoop.RunFor(1f);
        Assert.Equal(2050, local.gameInfo.CollectedGold);
        // Once the intro has played, the hero falls, first to 40 %: its buttons wait quietly for the resurrect screen,
        // whose Resurrect (rubies given) brings it back.
        RunUntil(() => !The.ui.CinematicMode, 30f);
        var hero = local.Hero;
        string log = EngineTest.Output(() => {
            hero.attackable.Hit(hero.attackable.HP * 0.6f, DamageEffect.None, null);
            EngineLoop.RunFor(1f);
            BattleTests.Kill(hero);
            EngineLoop.RunFor(5f);
            Session.IntegrationService.Add(WealthType.RUBIES, RubySetup.ResurrectPriceRuby, TransactionType.BonusIncome);
            MenuInput.Click(Object.FindObjectOfType<PreloseScreen>().buttonResurrect);
            RunUntil(() => local.Hero != null, 10f);
            EngineLoop.RunFor(3f);
        });
        Assert.DoesNotContain("Exception", log);
        Assert.NotSame(hero, local.Hero);
        Assert.Contains(buttons, b => b.spell != null && b.spell.caster == local.Hero.attackable);
        Session.sessionPlayer.CompleteLevel(CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels[3]);
        Session.sessionPlayer.UnlockLevel(CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels[4]);
        WinScenario("level03");
        Continue();
        MenuInput.WorldMapShown();
        MenuInput.Click(MenuInput.LevelButton(5).gameObject);
        WinScenario("level05");
        Continue();
        MenuInput.WorldMapShown();
        MenuInput.Click(MenuInput.LevelButton(6).gameObject);
        WinScenario("level06");
    }

    static void Started(string scene) {
        RunUntil(() => Application.loadedLevelName == scene && The.gameLogic != null && The.gameLogic.GameStarted, 20f);
        EngineLoop.RunFor(1f);
    }

    // The level plays its scenario until the computer's main building falls, then wins the level.
    static void WinScenario(string scene) {
        Started(scene);
        var main = The.Players.Local.Enemy.Main.attackable;
        main.Hit(main.HP * 2, DamageEffect.None, The.Players.Local.Hero.attackable);
        RunUntil(() => The.gameLogic.GameEnded, 30f);
        Assert.Contains(scene, SessionPlayer.LoadProgress().CompletedLevels.Keys);
    }

    // The win screen's reward button, and the popups it shows closed as a player closes them, until the next scene.
    internal static void Continue() {
        string level = Application.loadedLevelName;
        RunUntil(() => Object.FindObjectOfType<WinScreenNew>() != null, 10f);
        MenuInput.Click(Object.FindObjectOfType<WinScreenNew>().rewardButton);
        RunUntil(() => {
            foreach (IngamePopup popup in Object.FindObjectsOfType(typeof(IngamePopup))) if (popup.IsActive() && !(popup is WinScreenNew)) popup.Close();
            EngineLoop.RunFor(0.5f);
            return Application.loadedLevelName != level;
        }, 20f);
    }

    // A unit's level config and upgrade cost as SessionPlayer reads them from the setups; an upgrade
    // without the gold, or past the campaign's cap, is refused and costs nothing.
    [Fact]
    public void UnitUpgradeCostLevelConfigAndLimits() {
        var player = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Session.GameType = GameType.Campaign;
        Session.Save = Session.sessionPlayer = player;
        Assert.Equal(500, player.GetNextMonsterUpgradeCost(MonsterKind.RevoGirl)); // to level 2
        Assert.Equal(750, player.GetNextMonsterUpgradeCost(MonsterKind.RevoGirl, 3));
        var level2 = MonstersSetup.GetMonsterLevelConfig(MonsterKind.RevoGirl, 2);
        Assert.Equal(500, (int)level2.UpgradeCost);
        Assert.True(level2.UnitLevelConfig.MaxHP > 0);

        player.Gold[Campaign.HumanCampaign] = 100;
        Assert.False(player.UpgradeMonster(MonsterKind.RevoGirl));
        Assert.Equal(100, player.CurrentGold);
        Assert.Equal(1, (int)player.MonsterLevel[MonsterKind.RevoGirl]);

        player.Gold[Campaign.HumanCampaign] = 1000000;
        player.MonsterLevel[MonsterKind.RevoGirl] = Session.CurrentCampaignConfig.MaxDefaultHumanMonsterLevel;
        Assert.False(player.UpgradeMonster(MonsterKind.RevoGirl));
        Assert.Equal(1000000, player.CurrentGold);
    }

    // A level's reward through LevelConfig, GoldSetup and ExpSetup: the one-time gold and XP only until the
    // level is completed, the every-win gold each time.
    [Fact]
    public void LevelRewardOnceAndEveryWin() {
        var player = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        Session.Save = Session.sessionPlayer = player;
        var level2 = CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels[1];
        Assert.Equal(700, player.GetLeftWinGoldOnce(DifficultyLevel.Hard, level2));
        Assert.Equal(500, player.GetWinGoldEveryWin(DifficultyLevel.Hard, level2));
        Assert.True(player.GetLeftWinExpOnce(DifficultyLevel.Hard, level2) > 0);
        player.DifficultyLevel = DifficultyLevel.Hard;
        player.CompleteLevel(level2);
        Assert.Equal(0, player.GetLeftWinGoldOnce(DifficultyLevel.Hard, level2));
        Assert.Equal(0, player.GetLeftWinExpOnce(DifficultyLevel.Hard, level2));
        Assert.Equal(500, player.GetWinGoldEveryWin(DifficultyLevel.Hard, level2));
    }

    // Every campaign the game offers starts from a fresh profile, and the buildings it raises have their level data.
    [Fact]
    public void EveryOfferedCampaignStartsAFreshProfile() {
        foreach (Campaign campaign in GlobalSetup.AllowedCampaigns) {
            Assert.True(CampaignSelectionScreen.CreateProfileWithCampaign(campaign));
            Assert.Equal(campaign, SessionPlayer.LoadProgress().CurrentCampaign);
            foreach (BuildingKind kind in CampaignSetup.Campaigns[campaign].BuildingsMinLevel.Keys) {
                Assert.NotNull(BuildingsSetup.GetBuildingLevelConfig(kind, 1));
            }
        }
    }
}
