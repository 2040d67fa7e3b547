/*
 * Sets up shared game state when its object wakes: checks project settings, starts statistics,
 * spawns the localization prefab and forces landscape, and only on the first awake binds input
 * actions and disables screen sleep. Each frame a key combination toggles fullscreen and may
 * re-pick quality; on quit, statistics get the session auth if one exists.
 */
using System;
using UnityEngine;

public class CommonScript : MonoBehaviour
{
    public GUISkin DefaultSkin;
    
    public Transform Localization;
    
    /// <summary>
    /// Static, so a second instance or a later Awake in another scene skips the key binding and the
    /// sleep setting.
    /// </summary>
    private static Boolean initialized = false;
    
    void Awake()
    {
        GlobalSetup.CheckProjectSettings();

        // Initialize statistic manager
        StatisticCollector.Init();
        
        // Instantiate Localization
        if (Localization != null)
        {
            // Not guarded by the initialized flag, so each Awake spawns another copy.
            Instantiate(Localization);
        }

        if (Screen.orientation == ScreenOrientation.Portrait ||
            Screen.orientation == ScreenOrientation.PortraitUpsideDown ||
            Screen.orientation == ScreenOrientation.Unknown)
        {
            // Assigning LandscapeLeft before AutoRotation moves a portrait or unknown start into
            // landscape before rotation is unlocked.
            Screen.orientation = ScreenOrientation.LandscapeLeft;
            Screen.orientation = ScreenOrientation.AutoRotation;
        }
        
        if (!initialized)
        {
            initialized = true;
            
            InitKeys();

            // keep the screen awake
            Screen.sleepTimeout = -1;
        }
    }
    
    void OnApplicationQuit ()
    {
        
        // Reports only when a session service exists and holds a current auth; otherwise quitting
        // sends nothing.
        if (Session.IntegrationServiceExists() && Session.IntegrationService.currentAuth != null)
            StatisticCollector.ApplicationQuit(Session.IntegrationService.currentAuth);
    }
    
    void Update()
    {
        // Toggle Fullscreen
        if (Utils.GetKeyDown(KeyCode.Return, false, true, false))
        {
            Utils.ToggleFullscreen();
            // Quality is re-chosen after the fullscreen change only once The.ui is set.
            if (The.ui != null)
                QualityDetection.AutoChooseQualityLevel();
        }
    }
    
    private void InitKeys()
    {
        // Keeps a skin already assigned; DefaultSkin is only the fallback.
        if (cGUI.cSkin == null) cGUI.cSkin = DefaultSkin;
        
        cInput.Init();
        
        cInput.SetKey("Spell1", "Alpha1", "Space");
        cInput.SetKey("Spell2", "Alpha2", "Joystick1Button1");
        cInput.SetKey("Spell3", "Alpha3", "Joystick1Button2");
        cInput.SetKey("Spell4", "Alpha4", "Joystick1Button3");
        // Several actions reuse one joystick button and differ only in the fifth argument, one of
        // Joystick1Button5, 6 or 7, the buttons registered as modifiers below.
        cInput.SetKey("Spell5", "Alpha5", "Joystick1Button0", "None", "Joystick1Button6");
        cInput.SetKey("Spell6", "Alpha6", "Joystick1Button1", "None", "Joystick1Button6");
        cInput.SetKey("Spell7", "Alpha7", "Joystick1Button2", "None", "Joystick1Button6");
        cInput.SetKey("Special1", "Alpha8", "R", "None", "None");
        cInput.SetKey("Special2", "F8", "Joystick1Button3", "None", "Joystick1Button5");
        
        cInput.SetKey("Unit1", "F1", "Joystick1Button0", "None", "Joystick1Button7");
        cInput.SetKey("Unit2", "F2", "Joystick1Button1", "None", "Joystick1Button7");
        cInput.SetKey("Unit3", "F3", "Joystick1Button2", "None", "Joystick1Button7");
        cInput.SetKey("Unit4", "F4", "Joystick1Button3", "None", "Joystick1Button7");
        cInput.SetKey("Unit5", "F5", "Joystick1Button0", "None", "Joystick1Button5");
        cInput.SetKey("Unit6", "F6", "Joystick1Button1", "None", "Joystick1Button5");
        cInput.SetKey("Unit7", "F7", "Joystick1Button2", "None", "Joystick1Button5");
        
        cInput.SetKey("Pause", "P", "Pause", "None", "None");
        cInput.SetKey("BuildingMode", "B", "None", "None", "None");
        cInput.SetKey("EquipmentScreenMode", "E", "None", "None", "None");
        
        cInput.AddModifier(KeyCode.Joystick1Button6);
        cInput.AddModifier(KeyCode.Joystick1Button7);
        cInput.AddModifier(KeyCode.Joystick1Button5);
        
        cInput.SetKey("ResearchTier", "PageUp");
    }
}
