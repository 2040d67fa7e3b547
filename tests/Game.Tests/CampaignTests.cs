using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

// What the main menu scene and the campaign selection prefab would hold, built as the input of these tests.
static class MenuInput {
    public static readonly List<string> Loaded = new List<string>();

    public static MainMenu Menu() {
        GlobalSetup.EncryptSave = true;
        PintHelper.ClearHacking();
        Session.IntegrationService = null;
        Session.Save = Session.sessionPlayer = null;
        Session.CurrentLevel = null;
        Session.SceneToLoad = null;
        Session.GameType = GameType.None;
        Loaded.Clear();
        EngineLoop.SceneLoader = Loaded.Add;

        var go = new GameObject("MainMenu");
        var menu = go.AddComponent<MainMenu>();
        menu.enabled = false; // its Start brings up the integration service: not these jobs
        menu.campaignSelectionScreenPrefab = CampaignScreenPrefab();
        menu.buttonPanel = new GameObject("ButtonPanel").AddComponent<MainMenuButtonPanel>();
        menu.buttonPanel.mainMenu = menu;
        return menu;
    }

    static GameObject CampaignScreenPrefab() {
        var prefab = new GameObject("CampaignSelectionScreen");
        prefab.SetActive(false);
        var screen = prefab.AddComponent<CampaignSelectionScreen>();
        screen.campaign1 = Slot(prefab, "Campaign1");
        screen.campaign2 = Slot(prefab, "Campaign2");
        screen.campaign3 = Slot(prefab, "Campaign3");
        return prefab;
    }

    static GameObject Slot(GameObject parent, string name) {
        var slot = NGUITools.AddChild(parent);
        slot.name = name;
        slot.AddComponent<BoxCollider>().enabled = false;
        slot.AddComponent<UIImageButton>();
        var texture = NGUITools.AddChild(slot);
        texture.name = "Texture";
        texture.AddComponent<UITexture>();
        foreach (string part in new[] { "Label", "Stars", "Completed", "ComingSoon", "Button" }) {
            var child = NGUITools.AddChild(texture);
            child.name = part;
            child.AddComponent<UILabel>();
            if (part == "Label") child.AddComponent<UILocalize>();
            if (part != "Label") child.SetActive(false);
        }
        return slot;
    }

    // Leaves no hook or session of these tests to the next ones.
    public static void Clear() {
        EngineLoop.SceneLoader = null;
        Session.Save = Session.sessionPlayer = null;
        Session.CurrentLevel = null;
        Session.GameType = GameType.None;
    }

    // Clicks the menu button with that text.
    public static void Click(MainMenu menu, string text) {
        var label = menu.buttonPanel.GetComponentsInChildren<UILabel>(true).First(l => l.text == text);
        Click(label.transform.parent.gameObject);
    }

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
}

public class CampaignTests : EngineTest {
    public override void Dispose() {
        MenuInput.Clear();
        base.Dispose();
    }

    // A world map level button as its prefab holds it (in the scene, or in the parent prefab).
    internal static LevelButtonNew LevelButton(int index, GameObject map = null, bool endless = false) {
        var go = map == null ? new GameObject("LevelButton" + index) : NGUITools.AddChild(map);
        go.SetActive(false);
        go.AddComponent<BoxCollider>();
        go.AddComponent<UIButton>();
        foreach (string path in new[] { "Icon", "Dialog/Label", "Dialog/DialogWindow", "Stars/StarsDone", "Stars/StarsUndone", "Dots/Dot" }) {
            var parent = go.transform;
            foreach (string part in path.Split('/')) {
                var child = parent.FindChild(part);
                if (child == null) {
                    child = NGUITools.AddChild(parent.gameObject).transform;
                    child.name = part;
                    if (part == "Label") child.gameObject.AddComponent<UILabel>(); else if (part != "Dialog" && part != "Stars" && part != "Dots") child.gameObject.AddComponent<UISprite>();
                }
                parent = child;
            }
        }
        var button = go.AddComponent<LevelButtonNew>();
        button.levelIndex = index;
        button.endlessLevel = endless;
        go.SetActive(true);
        return button;
    }

    // Job 5: a new player's Singleplayer → pick the campaign → its first level loads; winning it pays gold, XP and
    // stars, saves, and the world map's next level button loads level 2. Levels 2, 5 and 6 (3 and 4 won meanwhile)
    // play their scenarios to a win, each recorded.
    [Fact]
    public void PickCampaignWinFirstLevelAndGoOn() {
        var menu = MenuInput.Menu();
        menu.Singleplayer();
        MenuInput.Click(MenuInput.CampaignSlot(Campaign.HumanCampaign));
        EngineLoop.Step();
        Assert.Equal(new[] { "Loading" }, MenuInput.Loaded);
        Assert.Equal("level01comix", Session.SceneToLoad);
        Assert.Equal("level01", Session.SceneToLoad2);

        // The level is played (the scene's own objects are built here) and won.
        BattleMap.Build();
        BattleMap.Hud(new GameObject("GameLogic").AddComponent<GameLogic>().gui);
        EngineLoop.RunFrames(3);
        Session.FinishLevel(FinishState.Win);

        var saved = SessionPlayer.LoadProgress();
        Assert.Equal(1000, saved.CurrentGold); // level 1 once-reward on Insane
        Assert.Equal(1000, saved.CurrentExperience);
        Assert.Equal(DifficultyLevel.Insane, saved.CompletedLevels["level01"]);
        Assert.Equal(4, Session.sessionPlayer.gameInfo.RewardStars);
        Assert.True(saved.IsLevelUnlocked("level02"));

        var next = LevelButton(2);
        Assert.Equal("level-map-current", next.icon.spriteName);
        Assert.Equal("level-map-locked", LevelButton(3).icon.spriteName);
        EngineLoop.SceneLoader = scene => {
            if (scene.StartsWith("level")) BattleMap.Level(scene); else Scenes.Open(scene);
        };
        MenuInput.Click(next.gameObject);
        Assert.Equal("level02", Session.SceneToLoad);
        WinScenario("level02");
        var levels = CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels;
        Session.sessionPlayer.CompleteLevel(levels[2]);
        Session.sessionPlayer.CompleteLevel(levels[3]);
        Session.sessionPlayer.UnlockLevel(levels[4]);
        MenuInput.Click(LevelButton(5).gameObject);
        WinScenario("level05");
        MenuInput.Click(LevelButton(6).gameObject);
        WinScenario("level06");
    }

    // The level (loading as the world map's button was clicked, with time running again as on the upgrade screen holding
    // the map) plays its scenario until the computer's main building falls, then wins the level.
    static void WinScenario(string scene) {
        SdUtils.ResetTimeScale();
        RunUntil(() => Application.loadedLevelName == scene && The.gameLogic != null && The.gameLogic.GameStarted, 20f);
        EngineLoop.RunFor(1f);
        var main = The.Players.Local.Enemy.Main.attackable;
        main.Hit(main.HP * 2, DamageEffect.None, The.Players.Local.Hero.attackable);
        RunUntil(() => The.gameLogic.GameEnded, 30f);
        Assert.Contains(scene, SessionPlayer.LoadProgress().CompletedLevels.Keys);
    }

    // Issue 6: a unit's level config and upgrade cost as SessionPlayer reads them from the setups; an upgrade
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

    // Issue 6: a level's reward through LevelConfig, GoldSetup and ExpSetup: the one-time gold and XP only until the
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
            MenuInput.Menu();
            Assert.True(CampaignSelectionScreen.CreateProfileWithCampaign(campaign));
            Assert.Equal(campaign, SessionPlayer.LoadProgress().CurrentCampaign);
            foreach (BuildingKind kind in CampaignSetup.Campaigns[campaign].BuildingsMinLevel.Keys) {
                Assert.NotNull(BuildingsSetup.GetBuildingLevelConfig(kind, 1));
            }
        }
    }
}
