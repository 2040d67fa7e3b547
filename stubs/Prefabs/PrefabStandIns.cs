// Stand-in for the prefabs the scripts reference (not the prefabs: there are no prefabs or art here). The engine
// stand-in makes a blank placeholder for each; this tells it, by the reference's key ("Class.field" or the path of
// Resources.Load), what no placeholder can know of itself.
using System;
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
            // The chat's input shows its text on a label of its own.
            case "FriendList.chatInput":
                go.GetComponent<UIInput>().label = go.transform.Find("Label").GetComponent<UILabel>();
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
            case "GuiBasePrefabs.floatingTextPrefab":
            case "GuiBasePrefabs.floatingTextRedPrefab":
            case "GuiBasePrefabs.floatingTextPurplePrefab":
                go.AddComponent<UILabel>();
                go.AddComponent<AccumulatedNumber>();
                break;
        }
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
