using UnityEngine;

/// <summary>
/// Sprite widget of the XML-built HUD: the sprite name, size, fill and draw order a UISprite would
/// have, kept for the HUD scripts and the uGUI converter.
/// </summary>
public class XmlSprite : MonoBehaviour {
    public string spriteName = string.Empty;
    public int width = 100;
    public int height = 100;
    public int depth;
    public Color color = Color.white;
    public UISprite.Type type = UISprite.Type.Simple;
    public UISprite.FillDirection fillDirection = UISprite.FillDirection.Horizontal;
    public bool invert;
    public UIWidget.Pivot pivot = UIWidget.Pivot.Center;

    [SerializeField]
    float mFillAmount = 1f;

    public float fillAmount {
        get { return mFillAmount; }
        set { mFillAmount = Mathf.Clamp01(value); }
    }

    /// <summary>
    /// The pivot as a 0..1 offset, TopLeft being (0, 1).
    /// </summary>
    public Vector2 pivotOffset {
        get { return NGUIMath.GetPivotOffset(pivot); }
    }

    public void SetPosition(Vector2 newPos) {
        transform.localPosition = new Vector3(newPos.x, newPos.y, transform.localPosition.z);
    }

    public void SetPosition(int x, int y) {
        SetPosition(new Vector2(x, y));
    }
}
