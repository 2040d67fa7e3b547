/*
 * Standalone screen that lifts the frame-rate cap and shows the reading from a sibling FPS
 * component, along with an Exit button.
 */
using UnityEngine;

public class Empty2Scenario : MonoBehaviour
{
    public GUISkin DefaultSkin;

    FPS fps;

    void Awake()
    {
        fps = GetComponent<FPS>();
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 1000;
    }

    void OnGUI()
    {
        GUI.skin = DefaultSkin;
        GuiBase.SetGuiMatrix();
        GUILayout.BeginVertical();
        GUILayout.Label(string.Format("FPS: " + fps.stringFPS));
        if (GUILayout.Button("Exit"))
        {
            Application.Quit();
        }
        GUILayout.EndVertical();
    }
}
