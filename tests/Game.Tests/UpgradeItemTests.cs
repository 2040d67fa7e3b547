using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class UpgradeItemTests : EngineTest, IClassFixture<GameServerFixture> {
    public UpgradeItemTests(GameServerFixture server) { }

    // A player with the campaign's first two levels won and the gold given, at the upgrade screen the start takes him to.
    static SessionPlayer Player(int gold, out WindowPanelUnlock window) {
        var save = SessionPlayer.CreateDefaultSave(Campaign.HumanCampaign);
        save.Gold[Campaign.HumanCampaign] = gold;
        foreach (var level in CampaignSetup.Campaigns[Campaign.HumanCampaign].Levels.Take(2)) save.CompleteLevel(level);
        MenuInput.OpenWorldMap(save);
        window = UpgradeScreen.GetInstance().windowPanelUnlock;
        return Session.sessionPlayer;
    }

    // Job 9: the unlock window's tabs (its top menu's buttons) list the race's units, spells and buildings; a unit's
    // button → its popup → upgrade for gold: the unit goes up a level, the gold is paid and the progress saved, and what
    // it makes available shows. The skills tab shows its free point button → the skill pick → a skill goes up for it.
    // Escape leads back to the map, where the settings button shows instead; there Escape opens the settings menu,
    // whose main-menu button saves and leaves.
    [Fact]
    public void UpgradeUnitForGold() {
        WindowPanelUnlock window;
        var player = Player(5000, out window);
        int gold = player.CurrentGold, cost = player.GetNextMonsterUpgradeCost(MonsterKind.RevoGirl);
        Assert.True(cost > 0);
        MenuInput.Click(window.topMenu.WeaponsButton.gameObject);
        Assert.Equal(TiersSetup.GetSpells(Race.Human, 4), window.spellsPanel.GetComponentsInChildren<SpellUnlockButton>().Select(b => b.spellKind));
        MenuInput.Click(window.topMenu.BuildingsButton.gameObject);
        var roles = new[] { BuildingRole.WoodGenerator, BuildingRole.CrystalGenerator, BuildingRole.DefenseTower, BuildingRole.RallyPoint };
        Assert.Equal(roles.Select(r => BuildingsSetup.GetBuildingKind(Race.Human, r)), window.buildPanel.GetComponentsInChildren<BuildingUnlockButton>().Select(b => b.buildingKind));
        MenuInput.Click(window.topMenu.TroopsButton.gameObject);
        var units = window.unitsPanel.GetComponentsInChildren<UnitUnlockButton>();
        Assert.Equal(TiersSetup.GetMonsters(Race.Human, 4), units.Select(b => b.monsterKind));
        var button = units.Single(b => b.monsterKind == MonsterKind.RevoGirl);
        Assert.Equal("1/" + MonstersSetup.GetMaxLevel(MonsterKind.RevoGirl), button.level.text);

        MenuInput.Click(button.gameObject);
        var popup = (SmallUnitPopup)Object.FindObjectOfType(typeof(SmallUnitPopup));
        MenuInput.Click(popup.buttonUpgrade);

        Assert.Equal(2, (int)player.MonsterLevel[MonsterKind.RevoGirl]);
        Assert.Equal(gold - cost, player.CurrentGold);
        var saved = SessionPlayer.LoadProgress();
        Assert.Equal(2, (int)saved.MonsterLevel[MonsterKind.RevoGirl]);
        Assert.Equal(gold - cost, saved.CurrentGold);
        // The upgrade makes the crystal mine available: once the unit's popup is closed, the new items' popup shows it
        // (its button's panel faded in).
        MenuInput.Click(popup.CloseButton.gameObject);
        EngineLoop.RunFor(1f);
        var items = Object.FindObjectOfType<NewItemsPopup>();
        Assert.Equal(BuildingsSetup.GetBuildingKind(Race.Human, BuildingRole.CrystalGenerator), items.buildingList.Keys.Single());
        Assert.Equal(1f, items.allButtons.Single().GetComponentInChildren<UIPanel>().alpha);

        // The skills tab's free point button opens the skill pick, whose skill button spends the point on its skill.
        player.SkillPoints[player.HeroMonster] = 1;
        MenuInput.Click(window.topMenu.SkillsButton.gameObject);
        EngineLoop.Step();
        Assert.True(window.skillInfoScreen.SkillPointsButton.gameObject.activeInHierarchy);
        MenuInput.Click(window.skillInfoScreen.SkillPointsButton.gameObject);
        EngineLoop.RunFor(1f);
        MenuInput.Click(Object.FindObjectOfType<SkillUpgradeButton>().gameObject);
        Assert.Equal(0, player.CurrentSkillPoints);
        Assert.Equal(1, player.CurrentHeroSkillLevel.Values.Sum(l => (int)l));

        MenuTests.ClosePopups();
        EngineLoop.Press(KeyCode.Escape);
        EngineLoop.RunFrames(2);
        Assert.True(window.topMenu.SettingTop.gameObject.activeSelf && !window.topMenu.BackToWorld.gameObject.activeSelf);
        EngineLoop.Press(KeyCode.Escape);
        EngineLoop.Step();
        var settings = window.topMenu.GetComponentInChildren<IngameMenu>();
        Assert.True(settings.IsActive());
        MenuInput.Click(settings.transform.Find("QuitToMainMenu").gameObject);
        MenuInput.Click(Object.FindObjectOfType<ConfirmPopup>().ConfirmButton.gameObject);
        EngineLoop.Step();
        Assert.Equal("MainMenu", Application.loadedLevelName);
    }

    // Job 10 (an artifact sold and repaired through SessionPlayer): buy an artifact the unlock window's shop tab
    // offers (it leaves the shop), equip a worn one with its menu's equip button on the hero tab; back on the map, on a
    // level's equipment screen, repair it for gold and sell the bought one (for less than its price) through their menus
    // and popups; gold, equipment and the saved progress follow. The screen also offers the backpack a place more, throws
    // away a found artifact that has no place and collects one that has.
    [Fact]
    public void BuyEquipRepairAndSellArtifacts() {
        WindowPanelUnlock window;
        var player = Player(5000, out window);
        int gold = player.CurrentGold;
        var worn = player.CreateArtifact(ArtifactKind.PlatinumReactionCatalyst, 1);
        worn.Durability = 0.5f;
        Assert.True(player.CollectArtifactRaw(worn, false));

        MenuInput.Click(window.topMenu.ShopButton.gameObject);
        var shopSlot = window.shopBase.shop.GetComponentsInChildren<ArtifactShopItemSlot>().First(s => s.artifactInShop != null);
        var offer = shopSlot.artifactInShop;
        MenuInput.Click(shopSlot.gameObject);
        MenuInput.Click(((SpecialOfferPopup)Object.FindObjectOfType(typeof(SpecialOfferPopup))).BuyButton);
        gold -= offer.GetPrice();
        Assert.Equal(gold, player.CurrentGold);
        var bought = player.GetArtifactList().Single(a => a.Serial != worn.Serial);
        Assert.Null(shopSlot.artifactInShop);

        MenuInput.Click(window.topMenu.InventoryButton.gameObject);
        EngineLoop.Step();
        // With nothing found, the equipment screens show no collect or trash button.
        Assert.False(window.heroPanel.collectArtifactButton.gameObject.activeInHierarchy || window.heroPanel.trashArtifactButton.gameObject.activeInHierarchy);
        MenuInput.Click(window.heroPanel.GetComponentsInChildren<ArtifactItemSlot>().Single(s => s.artifact == worn).gameObject);
        MenuInput.Click(Object.FindObjectOfType<ArtifactMenuPopup>().equipButton.gameObject);
        Assert.Equal(ArtifactSlot.Hand, window.heroPanel.equipmentScreenBase.equipmentSlots.Single(s => s.artifact == worn).artifactSlot);
        Assert.Equal(worn.Serial, SessionPlayer.LoadProgress().GetArtifactInSlot(ArtifactSlot.Hand, 0).Serial);
        // Dragged onto an empty backpack place, the bought one moves there.
        var slots = window.heroPanel.GetComponentsInChildren<ArtifactItemSlot>();
        var from = slots.Single(s => s.artifact == bought);
        var to = slots.First(s => s.artifactSlot == ArtifactSlot.None && s.artifact == null);
        from.SendMessage("OnDrag", new Vector2(1f, 1f));
        to.SendMessage("OnDrop", from.gameObject);
        Assert.Equal(bought, to.artifact);
        Assert.Equal(bought.Serial, SessionPlayer.LoadProgress().GetArtifactInSlot(ArtifactSlot.None, to.artifactSlotPos).Serial);

        // In the next level, the bottom panel's equipment screen shows the worn artifact in its place and the bought one in
        // the backpack: a click on each opens its menu, whose repair and sell buttons open their popups.
        MenuTests.ClosePopups();
        MenuInput.Click(window.topMenu.BackToWorld.gameObject);
        Assert.True(WorldMap.GetInstance().TopAnchor.gameObject.activeSelf);
        MenuInput.Click(MenuInput.LevelButton(3).gameObject);
        MenuInput.ClickChoice("Normal");
        RunUntil(() => The.gameLogic != null && The.gameLogic.GameStarted, 20f);
        MenuInput.Click(Object.FindObjectOfType<Cinematic>().cinematicSkipButton.gameObject);
        RunUntil(() => !GameUIPanel.CinematicEnabled());
        MenuInput.Click(Object.FindObjectOfType<BottomPanel>().equipButton.gameObject);
        EngineLoop.RunFor(1f);
        var screen = Object.FindObjectOfType<EquipmentScreenSmall>();
        Assert.False(screen.collectArtifactButton.gameObject.activeInHierarchy || screen.trashArtifactButton.gameObject.activeInHierarchy);
        MenuInput.Click(screen.equipmentScreenBase.equipmentSlots.Single(s => s.artifact == worn).gameObject);
        var menu = Object.FindObjectOfType<ArtifactMenuPopup>();
        Assert.Equal(500, worn.GetRepairPriceGold()); // half the level's full repair price of 1000
        MenuInput.Click(menu.repairButton.gameObject);
        MenuInput.Click(((RepairPopup)Object.FindObjectOfType(typeof(RepairPopup))).repairButtonGold.gameObject);
        RunUntil(() => worn.Durability > 0.99f, 5);
        gold -= 500;
        Assert.Equal(gold, player.CurrentGold);

        MenuInput.Click(menu.CloseButton.gameObject);
        EngineLoop.RunFor(1f);
        MenuInput.Click(Object.FindObjectsOfType(typeof(ArtifactItemSlot)).Cast<ArtifactItemSlot>().Single(s => s.artifact == bought).gameObject);
        MenuInput.Click(Object.FindObjectOfType<ArtifactMenuPopup>().sellButton.gameObject);
        MenuInput.Click(((SellPopup)Object.FindObjectOfType(typeof(SellPopup))).sharpenButtonGold.gameObject);
        RunUntil(() => player.GetArtifact(bought.Serial) == null, 5);
        gold += 250 + 50 * (bought.Level - 1); // the sell price table: 250, 50 more a level, under the shop's 1000
        Assert.Equal(gold, player.CurrentGold);

        var saved = SessionPlayer.LoadProgress();
        Assert.Equal(gold, saved.CurrentGold);
        Assert.Null(saved.GetArtifact(bought.Serial));
        Assert.Equal(1f, saved.GetArtifact(worn.Serial).Durability, 3);

        // The screen's buy place offers the backpack a place more, which without rubies opens the shop.
        MenuInput.Click(screen.transform.Find("BuyArtifactItemSlot").gameObject);
        MenuInput.ClickChoice(string.Format(Localization.Get("BuySlot"), RubySetup.GetSlotPrice(player.BackpackSize)));
        Assert.NotNull(Object.FindObjectOfType<BuyScreenNew>());
        // An artifact found with the backpack (and the hand) full shows on the screen, whose trash button throws it away.
        while (player.CollectArtifactRaw(player.CreateArtifact(ArtifactKind.PlatinumReactionCatalyst, 1), false)) { }
        Assert.False(player.CollectArtifact(player.CreateArtifact(ArtifactKind.PlatinumReactionCatalyst, 1), ArtifactCollectType.Found));
        EngineLoop.RunFor(1f);
        Assert.True(screen.collectArtifactButton.gameObject.activeInHierarchy && screen.trashArtifactButton.gameObject.activeInHierarchy);
        MenuInput.Click(screen.trashArtifactButton.gameObject);
        MenuInput.Click(Object.FindObjectOfType<ConfirmPopup>().ConfirmButton.gameObject);
        Assert.False(screen.trashArtifactButton.isEnabled);
        // The next one, once the backpack has a place again, its collect button takes.
        var found = player.CreateArtifact(ArtifactKind.PlatinumReactionCatalyst, 1);
        player.CollectArtifact(found, ArtifactCollectType.Found);
        EngineLoop.RunFor(1f);
        player.DestroyArtifact(player.GetArtifactInSlot(ArtifactSlot.None, 0));
        MenuInput.Click(screen.collectArtifactButton.gameObject);
        Assert.NotNull(player.GetArtifact(found.Serial));
    }

    // Job 10's drops: an artifact a unit drops is picked up as a new artifact of the player's (its own serial, in the
    // backpack); a kind the player already owns doesn't drop again.
    [Fact]
    public void DroppedArtifactIsCollectedAsANewOne() {
        var local = BattleTests.StartSkirmish(false);
        Resources.Load<ArtifactObject>("ArtifactObject").gameObject.AddComponent<Animation>(); // its prefab's animation
        var drops = new Dictionary<ArtifactKind, lfloat> { { ArtifactKind.PlatinumReactionCatalyst, (lfloat)1f } };
        var player = local.sessionPlayer;
        player.ArtifactSerialGenerator = 4;

        The.gameLogic.TryDropArtifacts(drops, local.Hero.graphTraveler.graphPosition, 2);
        var dropped = (ArtifactObject)Object.FindObjectOfType(typeof(ArtifactObject));
        dropped.Collect(local);
        var artifact = player.GetArtifactInSlot(ArtifactSlot.None, 0);
        Assert.Equal(5, artifact.Serial);
        Assert.Equal(2, artifact.Level);
        Assert.True(artifact.IsOwnedBy(player));

        EngineLoop.RunFrames(10);
        The.gameLogic.TryDropArtifacts(drops, local.Hero.graphTraveler.graphPosition, 2);
        Assert.Null(Object.FindObjectOfType(typeof(ArtifactObject)));
    }

    // In battle, an equipped artifact wears for the time played, not for the time it spent in the menus before; the
    // Luck it gives multiplies the chance of a drop.
    [Fact]
    public void EquippedArtifactWearsFromTheGameStartAndLuckMultipliesDrops() {
        Artifact artifact = null;
        var local = BattleTests.StartSkirmish(false, player => {
            artifact = player.CreateArtifact(ArtifactKind.PlatinumReactionCatalyst, 20);
            Assert.True(player.CollectArtifactRaw(artifact, false) && player.EquipArtifact(artifact));
            artifact.LastDurabilityCheck = Time.time - 1800f; // half its life time ago, in the menus
            player.ApplySkills();
        });
        var owner = local.sessionPlayer;
        Assert.True(owner.GetDropMultiplier() > 1.99f);
        owner.CheckBrokenArtifacts();
        Assert.True(artifact.Durability > 0.99f);

        Resources.Load<ArtifactObject>("ArtifactObject").gameObject.AddComponent<Animation>();
        // A chance just over one half, doubled: each of 20 tries drops (without the Luck, all would with odds of 1e-6).
        var drops = new Dictionary<ArtifactKind, lfloat> { { ArtifactsSetup.Artifacts.Keys.First(owner.CanDropArtifact), (lfloat)0.51f } };
        for (int i = 0; i < 20; i++) The.gameLogic.TryDropArtifacts(drops, local.Hero.graphTraveler.graphPosition, 1);
        Assert.Equal(20, Object.FindObjectsOfType(typeof(ArtifactObject)).Length);
    }
}
