// The start: does the engine player's part. It opens the first scene, creates the scripts that each scene the game
// loads holds, and runs the engine stand-in's loop until the game quits or for the seconds given.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Scenes {
    // A level's objects: the audio listener, and GameLogic with the parts it looks up and the HUD.
    const string Level = "AudioListenerFollower, GameLogic+ScreenManager+AudioSource+NetworkView+NetworkLogic+SoundQueue+FPS+Dialogs+InputManager+GameGUI+UI";

    // One line a scene: its objects, separated by commas, each the scripts on it, joined by '+' (with "Field:" before
    // them when the scene's scripts reference that object in a field).
    static readonly Dictionary<string, string> Map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase) {
        { "Logo", "LogoScene+ScreenManager, CustomLocalization" },
        { "Loader", "LoaderUI, DownloadingLabel:UILabel" },
        { "LoaderNoComix", "LoaderUI, DownloadingLabel:UILabel" },
        { "MainMenu", "AudioListenerFollower, CustomLocalization, IntegrationService, MainMenu+ScreenManager+AudioSource, AdditiveLoader:AdditiveLoader, NetworkView+Multiplayer, NetworkView+Ping, CommonScript" },
        { "MainMenuAdditive", "" },
        { "Loading", "Loading" },
        { "LoadingVersus", "LoadingVersus" },
        { "UpgradeScreen", "UpgradeScreen+ScreenManager" },
        { "FinalScreen", "FinalScreen" },
        { "StarringComixScene", "ComixRunner" },
        { "Benchmark2", Level + "+BenchmarkScenario" },
        { "AllUnits", Level + "+AllUnitsScenario" },
        { "BotWars2", Level + "+BotWars2Scenario" },
        { "StabilityTest", Level + "+StabilityTestScenario" },
        { "RamTest", Level + "+RamTestScenario" },
        { "Demo", Level + "+DemoScenario" },
        // Skirmish and network games: GameLogic runs both sides, the scene holds no scenario.
        { "skirmish1", Level },
    };

    // A comix scene runs ComixRunner; a level scene runs GameLogic, its HUD and the scenario named after it (level07 -> Level07scenario).
    static string Of(string scene) {
        string objects;
        if (Map.TryGetValue(scene, out objects)) return objects;
        if (scene.EndsWith("comix", StringComparison.OrdinalIgnoreCase)) return "ComixRunner";
        return Level + "+" + scene + "scenario";
    }

    public static Type Script(string name) {
        return Type.GetType("UnityEngine." + name + ", UnityEngine")
            ?? new[] { typeof(LogoScene).Assembly }.Concat(AppDomain.CurrentDomain.GetAssemblies()).Select(a => a.GetTypes().FirstOrDefault(t => string.Equals(t.Name, name, StringComparison.OrdinalIgnoreCase) && typeof(Component).IsAssignableFrom(t))).FirstOrDefault(t => t != null);
    }

    public static List<Component> Open(string scene) {
        var objects = new List<GameObject>();
        var created = new List<Component>();
        foreach (string obj in Of(scene).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries)) {
            string[] field = obj.Split(':');
            var names = field.Last().Split('+').Select(n => n.Trim()).ToArray();
            var go = new GameObject(field.Length > 1 ? field[0].Trim() : names.Last());
            go.SetActive(false);
            foreach (string name in names) {
                Type type = Script(name);
                if (type == null) {
                    Debug.LogError("Scene " + scene + ": no script " + name);
                    continue;
                }
                created.Add(go.GetComponent(type) ?? go.AddComponent(type));
            }
            objects.Add(go);
            // "Field:Scripts" is an object the scene's scripts reference in their field of that name.
            if (field.Length > 1) {
                foreach (Component c in created) {
                    FieldInfo f = c.GetType().GetField(field[0].Trim(), BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (f != null) f.SetValue(c, f.FieldType == typeof(GameObject) ? (object)go : go.GetComponent(f.FieldType));
                }
            }
        }
        foreach (Component c in created) EngineLoop.FillSceneReferences(c);
        foreach (GameObject go in objects) go.SetActive(true);
        return created;
    }
}

public static class Program {
    public static int Main(string[] args) {
        float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : float.PositiveInfinity;
        EngineLoop.SceneLoader = name => Scenes.Open(name);
        Application.LoadLevel("Logo");
        EngineLoop.RunFor(seconds, true);
        MainMenu menu = MainMenu.GetInstance();
        if (menu != null) {
            IntegrationService service = UnityEngine.Object.FindObjectOfType<IntegrationService>();
            Debug.Log("Main menu: state " + typeof(MainMenu).GetField("state", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu)
                + (service != null && service.IsAuthorized() ? ", logged in by device id " + GlobalSetup.DeviceID + (service.IsLoggedIn() ? " and e-mail" : "") : ", not logged in"));
        }
        Debug.Log("Stopped after " + Time.realtimeSinceStartup.ToString("0.0", CultureInfo.InvariantCulture) + " s");
        return 0;
    }
}
