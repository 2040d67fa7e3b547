using UnityEngine;

/// <summary>
/// The HUD minimap: one icon per unit or building slot over a strip that stands for the
/// battlefield (the area spanned by the path nodes, seen from above), and buttons over the path
/// switches that flip them.
/// </summary>
public class MinimapPanel : MonoBehaviour {
    public int width = 300;
    public int height = 60;
    const int IconSize = 16;
    const int SwitchButtonSize = 24;

    UISprite background;
    Rect worldArea = new Rect(-50f, -10f, 100f, 20f);
    bool worldAreaKnown;

    void Awake() {
        background = GetComponent<UISprite>();
        background.width = width;
        background.height = height;
    }

    void Start() {
        Resize();
    }

    /// <summary>
    /// The battlefield rectangle (x and z) around all path nodes, with a margin.
    /// </summary>
    Rect WorldArea() {
        if (worldAreaKnown) return worldArea;
        Object[] nodes = FindObjectsOfType(typeof(Node));
        if (nodes.Length == 0) return worldArea;
        float xMin = float.MaxValue, xMax = float.MinValue, zMin = float.MaxValue, zMax = float.MinValue;
        foreach (Node node in nodes) {
            Vector3 p = node.transform.position;
            xMin = Mathf.Min(xMin, p.x);
            xMax = Mathf.Max(xMax, p.x);
            zMin = Mathf.Min(zMin, p.z);
            zMax = Mathf.Max(zMax, p.z);
        }
        float margin = Mathf.Max(1f, (xMax - xMin) * 0.05f);
        worldArea = new Rect(xMin - margin, zMin - margin, xMax - xMin + 2f * margin, zMax - zMin + 2f * margin);
        worldAreaKnown = true;
        return worldArea;
    }

    /// <summary>
    /// A world position as a local position on the strip.
    /// </summary>
    Vector2 ToPanel(Vector3 world) {
        Rect area = WorldArea();
        float u = Mathf.Clamp01((world.x - area.xMin) / area.width);
        float v = Mathf.Clamp01((world.z - area.yMin) / area.height);
        return new Vector2((u - 0.5f) * width, (v - 0.5f) * height);
    }

    public Transform AddIcon(string spriteName) {
        GameObject go = NGUITools.AddChild(gameObject);
        go.name = spriteName;
        UISprite sprite = go.AddComponent<UISprite>();
        sprite.spriteName = spriteName;
        sprite.width = IconSize;
        sprite.height = IconSize;
        sprite.depth = background.depth + 1;
        return go.transform;
    }

    public void UpdateIconPosition(Transform icon, Transform unit) {
        if (icon == null || unit == null) return;
        Vector2 p = ToPanel(unit.position);
        icon.localPosition = new Vector3(p.x, p.y, icon.localPosition.z);
    }

    /// <summary>
    /// Icons show only living units the local player can see.
    /// </summary>
    public void UpdateIconVisibility(Transform icon, LivingCreature creature) {
        if (icon == null) return;
        bool show = creature != null && creature.IsAlive() && creature.IsVisible();
        if (icon.gameObject.activeSelf != show) NGUITools.SetActive(icon.gameObject, show);
    }

    /// <summary>
    /// Lays the strip out again and tells the battlefield input the screen area it covers.
    /// </summary>
    public void Resize() {
        background.width = width;
        background.height = height;
        if (GuiBase.GuiCamera == null || Screen.width == 0 || Screen.height == 0) return;
        Vector3 center = GuiBase.GuiCamera.WorldToScreenPoint(transform.position);
        float w = width * GuiBase.resizeKoef;
        float h = height * GuiBase.resizeKoef;
        Minimap.MinimapArea = new Rect((center.x - w / 2f) / Screen.width, (center.y - h / 2f) / Screen.height,
            w / Screen.width, h / Screen.height);
    }

    /// <summary>
    /// Immediate-mode buttons over the path switches; a press flips the switch.
    /// </summary>
    public void DrawMinimapSwitches() {
        if (GuiBase.GuiCamera == null) return;
        foreach (Switch pathSwitch in FindObjectsOfType(typeof(Switch))) {
            Vector2 local = ToPanel(pathSwitch.transform.position);
            Vector3 world = transform.TransformPoint(new Vector3(local.x, local.y, 0f));
            Vector3 screen = GuiBase.GuiCamera.WorldToScreenPoint(world);
            // The immediate-mode GUI counts y from the top and is scaled by the resize factor.
            float x = screen.x / GuiBase.resizeKoef;
            float y = (Screen.height - screen.y) / GuiBase.resizeKoef;
            Rect r = new Rect(x - SwitchButtonSize / 2f, y - SwitchButtonSize / 2f, SwitchButtonSize, SwitchButtonSize);
            if (GUI.Button(r, pathSwitch.direction.ToString())) {
                pathSwitch.OnMouseDown();
            }
        }
    }
}
