using UnityEngine;

/// <summary>
/// Panel of the XML-built HUD: the alpha every XmlSprite and XmlLabel below it is drawn with.
/// </summary>
public class XmlPanel : MonoBehaviour {
    [SerializeField]
    float mAlpha = 1f;

    public float alpha {
        get { return mAlpha; }
        set { mAlpha = Mathf.Clamp01(value); }
    }
}
