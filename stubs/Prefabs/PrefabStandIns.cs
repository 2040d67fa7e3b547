// Stand-in for the prefabs the scripts reference (not the prefabs: there are no prefabs or art here). The engine
// stand-in makes a blank placeholder for each; this tells it, by the reference's key ("Class.field" or the path of
// Resources.Load), what no placeholder can know of itself.
using System;
using System.Collections.Generic;
using UnityEngine;

static class PrefabStandIns {
    // The script of a reference whose type is abstract, where its subtypes don't tell.
    static Type Script(string key) {
        // A comic scene's comic, blank: it has no pages to show, so it ends at once.
        return key == "ComixRunner.comixPrefab" ? typeof(InitialComixPaged) : null;
    }

    // Whether a reference is to a prefab, or to a part of the prefab (or object of the scene) holding it, where its name
    // (or the scene holding it) says otherwise.
    static bool? IsPrefab(string key) {
        switch (key) {
            case "WorldMap.HumanMap":
            case "WorldMap.NatureMap":
                return true;
            // The pack button copied beside itself.
            case "BuyScreenNew.ButtonPrefab":
            // The loading scene's own versus screen.
            case "LoadingVersus.versusScreen":
                return false;
        }
        return null;
    }

    // What the placeholder holds beyond its own script and its named children.
    static void Fill(string key, GameObject go) {
        switch (key) {
            case "WorldMap.HumanMap":
                LevelButtons(go, Campaign.HumanCampaign);
                break;
            case "WorldMap.NatureMap":
                LevelButtons(go, Campaign.NatureCampaign);
                break;
            case "WorldMap.draggableCollider":
            case "DialogCloudCinematic.nextDialog":
            case "EquipmentBase.backpackSlotPrefab":
                go.AddComponent<BoxCollider>();
                break;
            case "WindowPanelUnlock.unitUnlockButtonPrefab":
            case "WindowPanelUnlock.spellUnlockButtonPrefab":
            case "WindowPanelUnlock.buildingUnlockButtonPrefab":
                go.AddComponent<UIButtonScale>();
                go.AddComponent<BoxCollider>();
                break;
            case "BottomPanel.AbilityButtonPrefab":
                go.AddComponent<UnityEngine.UI.Button>();
                break;
            // A slot's build button builds its building.
            case "SmallBuildPanel.smallBuildButtonPrefab":
                go.AddComponent<UIButtonMessage>().functionName = "Activate";
                break;
            case "BottomPanel.MinimapPanelPrefab":
                go.AddComponent<UISprite>();
                break;
            case "BottomPanel.ResourceListenerGold":
                go.GetComponent<ResourcesListenerXml>().ListenerResourceType = ResourceType.Gold;
                go.AddComponent<BoxCollider>();
                break;
            // The battle's counters of wood, crystal and energy.
            case "BottomPanel.headerPanelResourcesLeft":
                foreach (ResourceType type in new[] { ResourceType.Wood, ResourceType.Crystal, ResourceType.Energy }) {
                    GameObject counter = go.transform.Find("ResourceListener" + type).gameObject;
                    counter.GetComponent<ResourcesListenerXml>().ListenerResourceType = type;
                    counter.AddComponent<BoxCollider>();
                }
                break;
            // The chat's input shows its text on a label of its own; its Enter sends the text.
            case "FriendList.chatInput":
                go.GetComponent<UIInput>().label = go.transform.Find("Label").GetComponent<UILabel>();
                go.GetComponent<UIInput>().onSubmit.Add(new EventDelegate(go.GetComponent<CustomChatInput>(), "OnSubmit"));
                break;
            // Controls calling their script's handlers (as the prefabs' inspector sets them), on a click or a change of value.
            case "ui/Popup/DuelPickRacePopup":
                DuelPickRacePopup pick = go.GetComponent<DuelPickRacePopup>();
                pick.DeclineDuelButton.onClick.Add(new EventDelegate(pick, "DeclineDuel"));
                Buttons(go, "StartGameHuman", "StartGameNature");
                break;
            case "WindowPanelUnlock.skillInfoScreen":
                SkillInfoScreen skills = go.GetComponent<SkillInfoScreen>();
                skills.SkillPointsButton.onClick.Add(new EventDelegate(skills, "OpenSkillPickWindow"));
                break;
            case "SkillPickPanel.skillUpgradeButtonPrefab":
                go.AddComponent<UIButtonMessage>().functionName = "Activate";
                break;
            case "BottomPanel.equipmentScreenPrefab":
                EquipmentScreenSmall equipment = go.GetComponent<EquipmentScreenSmall>();
                EquipmentScreen(go, equipment.equipmentScreenBase, equipment.collectArtifactButton, equipment.trashArtifactButton);
                FoundArtifactPanel(equipment.foundArtifactPanel, equipment.collectArtifactButton, equipment.trashArtifactButton, equipment.foundArtifactSlot);
                break;
            // The upgrade screen's hero tab: the equipment screen between levels.
            case "WindowPanelUnlock.heroPanel":
                EquipmentScreenSmallUnity hero = go.GetComponent<EquipmentScreenSmallUnity>();
                EquipmentScreen(go, hero.equipmentScreenBase, hero.collectArtifactButton, hero.trashArtifactButton);
                FoundArtifactPanel(hero.foundArtifactPanel, hero.collectArtifactButton, hero.trashArtifactButton, hero.foundArtifactSlot);
                break;
            // The life popup's counter counts the lives.
            case "LifePopup.LivesListener":
                go.GetComponent<ResourcesListenerSmall>().ListenerResourceType = ResourceType.Life;
                break;
            // The leagues popup has an icon for each league.
            case "ui/Popup/LeaguesPopup":
                foreach (League league in Enum.GetValues(typeof(League))) {
                    LeagueIcon icon = go.transform.Find("Icons/" + league).GetComponent<LeagueIcon>();
                    icon.league = league;
                    go.GetComponent<LeaguesPopup>().leagueIcons.Add(icon);
                }
                break;
            case "GameGUI.IngameMenuPrefab":
                SettingsMenu(go.GetComponent<IngameMenu>(), "RestartGame", "QuitGame");
                break;
            // The upgrade screen's settings buttons open its settings menu, which has no level to restart or lose.
            case "WindowPanelUnlock.topMenu":
                TopMenu top = go.GetComponent<TopMenu>();
                IngameMenu settings = SettingsMenu(go.transform.Find("IngameMenu").GetComponent<IngameMenu>());
                settings.gameObject.SetActive(false);
                top.SettingTop.onClick.Add(new EventDelegate(settings, "StartAnimation"));
                top.SettingsButton.onClick.Add(new EventDelegate(settings, "StartAnimation"));
                break;
            case "ui/Popup/ReportBugPopup":
                Buttons(go, "SendReport", "CopyUid");
                break;
            case "ui/Popup/CreateMultiplayerGamePopup":
                Buttons(go, "GoToGameList", "Play");
                break;
            case "ui/Popup/QuickPlayPopup":
            case "ui/Popup/SkirmishPopup":
                Buttons(go, "Play");
                break;
            case "ui/Popup/ConnectIpPopup":
                ConnectIpPopup connect = go.GetComponent<ConnectIpPopup>();
                connect.playButton.onClick.Add(new EventDelegate(connect, "Play"));
                break;
            // The activate button, and the input's Enter.
            case "ui/Popup/GiftCardPopup":
                GiftCardPopup card = go.GetComponent<GiftCardPopup>();
                Buttons(go, "ActivateGiftCard");
                card.message.onSubmit.Add(new EventDelegate(card, "ActivateGiftCard"));
                break;
            // The mass gift's friend rows: a check box each, ticked for a gift.
            case "InviteFriendsPopup.extistingFriendButtonPrefab":
                go.AddComponent<UIToggle>().onChange.Add(new EventDelegate(go.GetComponent<FriendButton>(), "OnCheck"));
                break;
            case "ui/Popup/GameListPopup":
                Buttons(go, "GoToCreateGame");
                break;
            // Its share button, and a slot for each day of the chained bonus.
            case "ui/Popup/DailyBonusPopup":
                DailyBonusPopup bonus = go.GetComponent<DailyBonusPopup>();
                bonus.ShareButtons.GetComponent<UIButton>().onClick.Add(new EventDelegate(bonus, "Share"));
                for (int i = 0; i < ((ChainedBonus)BonusSetup.GetBonus(BonusKind.ChainedBonus)).days; i++) {
                    bonus.Days.Add(go.transform.Find("Day" + i).GetComponent<TextureStates>());
                }
                break;
            case "ui/Popup/SpecialOfferPopup":
                SpecialOfferPopup offer = go.GetComponent<SpecialOfferPopup>();
                offer.BuyButton.GetComponent<UIButton>().onClick.Add(new EventDelegate(offer, "Buy"));
                break;
            // Each new item, and each ruby pack of the shop, shows on a panel of its own.
            case "NewItemsPopup.newItemPrefab":
            case "BuyScreenNew.ButtonPrefab":
                go.AddComponent<UIPanel>();
                break;
            case "Cinematic.dialogCloudCinematicPrefab":
                go.AddComponent<UIPanel>();
                go.AddComponent<SimpleDialog>();
                break;
            // Labels that fit their background to their text.
            case "FriendSmallButton.RatingLabel":
            case "SmallPopup.dialogTitle":
                go.AddComponent<LabelSizeListener>();
                break;
            // The big gold shop's pack buttons, one a rate of exchange.
            case "ui/Popup/BuyGoldBigScreenNew":
                for (int i = 0; i < RubySetup.GoldExchangeRates.Count; i++) {
                    go.GetComponent<BuyGoldBigScreenNew>().buyGold.Add(go.transform.Find("BuyGoldButton" + i).GetComponent<BuyGoldButton>());
                }
                break;
            // Countdowns write their time on the label of their own object.
            case "ProfilePanel.lifeTimer":
            case "ResourcesListenerSmall.labelCountdown":
            case "NewItemKind.timer":
                go.AddComponent<UILabel>();
                break;
            case "GuiBasePrefabs.floatingTextPrefab":
            case "GuiBasePrefabs.floatingTextRedPrefab":
            case "GuiBasePrefabs.floatingTextPurplePrefab":
                go.AddComponent<UILabel>();
                go.AddComponent<AccumulatedNumber>();
                break;
        }
    }

    // The in-battle menu's sliders, toggles and buttons (those given beside its own) calling its handlers.
    static IngameMenu SettingsMenu(IngameMenu menu, params string[] buttons) {
        menu.volume.onChange.Add(new EventDelegate(menu, "OnVolumeChange"));
        menu.genericVolume.onChange.Add(new EventDelegate(menu, "OnGenericVolumeChange"));
        menu.Quality.onChange.Add(new EventDelegate(menu, "OnQualityChange"));
        menu.AutoDetectCheckbox.onChange.Add(new EventDelegate(menu, "ToggleAutoDetect"));
        menu.FullscreenCheckbox.onChange.Add(new EventDelegate(menu, "ToggoleFullscreen"));
        menu.ShortcutsCheckbox.onChange.Add(new EventDelegate(menu, "ToggleShortcuts"));
        Buttons(menu.gameObject, "QuitToMainMenu", "OpenControlSettings");
        Buttons(menu.gameObject, buttons);
        return menu;
    }

    // Buttons of a popup that its script has no field for, each named after the handler it calls.
    static void Buttons(GameObject popup, params string[] handlers) {
        foreach (string handler in handlers) {
            popup.transform.Find(handler).GetComponent<UIButton>().onClick.Add(new EventDelegate(popup.GetComponent<IngamePopup>(), handler));
        }
    }

    // The equipment screen's buttons collecting or throwing away a found artifact, and its places (each with its parts,
    // as the icon showing its artifact): one for each position of each slot an artifact is worn in, and one buying the
    // backpack a place more.
    static void EquipmentScreen(GameObject screen, EquipmentBase equipment, UIButton collect, UIButton trash) {
        collect.onClick.Add(new EventDelegate(screen.GetComponent<IngamePopup>(), "CollectArtifact"));
        trash.onClick.Add(new EventDelegate(screen.GetComponent<IngamePopup>(), "TrashArtifact"));
        foreach (KeyValuePair<ArtifactSlot, int> slot in ArtifactsSetup.SlotCount) {
            for (int i = 0; slot.Key != ArtifactSlot.None && i < slot.Value; i++) {
                ArtifactItemSlot place = screen.transform.Find(slot.Key + "Place" + i).GetComponent<ArtifactItemSlot>();
                place.artifactSlot = slot.Key;
                place.artifactSlotPos = i;
                equipment.equipmentSlots.Add(place);
            }
        }
        BuyArtifactItemSlot buy = screen.transform.Find("BuyArtifactItemSlot").GetComponent<BuyArtifactItemSlot>();
        buy.GetComponent<UIButton>().onClick.Add(new EventDelegate(buy, "BuyBackpackSlot"));
    }

    // The found artifact's panel holds its slot and the buttons collecting or throwing it away.
    static void FoundArtifactPanel(UIPanel panel, params Component[] parts) {
        foreach (Component part in parts) part.transform.SetParent(panel.transform, false);
    }

    // A campaign's map holds a button for each of its levels, and one for its endless levels.
    static void LevelButtons(GameObject map, Campaign campaign) {
        int count = CampaignSetup.Campaigns[campaign].Levels.Count;
        for (int i = 1; i <= count + 1; i++) {
            LevelButtonNew button = map.transform.Find("LevelButtons/Level" + i).GetComponent<LevelButtonNew>();
            button.levelIndex = i;
            button.endlessLevel = i > count;
        }
    }
}
