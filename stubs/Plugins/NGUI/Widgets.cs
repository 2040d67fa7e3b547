// Stand-in for the NGUI plug-in (not the plug-in): the widgets (UIRect, UIWidget, UISprite, UILabel, UITexture ...),
// panels, roots, atlases and anchors. They keep what is set on them; drawing is the renderer's part and is not done.
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
    public abstract float alpha { get; set; }
}

public class UIWidget : UIRect {
    public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

    [SerializeField] protected Color mColor = Color.white;
    [SerializeField] protected Pivot mPivot = Pivot.Center;
    [SerializeField] protected int mWidth = 100;
    [SerializeField] protected int mHeight = 100;
    [SerializeField] protected int mDepth;
    UIPanel mPanel;

    public Color color { get { return mColor; } set { mColor = value; } }
    public override float alpha { get { return mColor.a; } set { mColor.a = Mathf.Clamp01(value); } }
    public int width { get { return mWidth; } set { mWidth = Mathf.Max(value, 2); } }
    public int height { get { return mHeight; } set { mHeight = Mathf.Max(value, 2); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }
    public Vector2 pivotOffset { get { return NGUIMath.GetPivotOffset(mPivot); } }
    public Vector2 localSize { get { return new Vector2(mWidth, mHeight); } }

    // The panel that draws this widget: the nearest UIPanel up the hierarchy, found by CreatePanel.
    public UIPanel panel { get { return mPanel; } set { mPanel = value; } }

    public UIPanel CreatePanel() {
        if (mPanel == null && enabled && gameObject.activeInHierarchy) mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
        return mPanel;
    }

    public void RemoveFromPanel() { mPanel = null; }

    // Asks for a redraw; there is no drawing here.
    public virtual void MarkAsChanged() { }

    // Snaps the widget to whole pixels.
    public virtual void MakePixelPerfect() {
        Vector3 p = transform.localPosition;
        transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
    }

    protected void OnEnable() { CreatePanel(); }
    protected void OnDisable() { RemoveFromPanel(); }
}

public class UIBasicSprite : UIWidget {
    public enum Type { Simple, Sliced, Tiled, Filled, Advanced }
    public enum FillDirection { Horizontal, Vertical, Radial90, Radial180, Radial360 }

    [SerializeField] protected Type mType = Type.Simple;
    [SerializeField] protected FillDirection mFillDirection = FillDirection.Radial360;
    [SerializeField] protected float mFillAmount = 1f;
    [SerializeField] protected bool mInvert;

    public Type type { get { return mType; } set { mType = value; } }
    public FillDirection fillDirection { get { return mFillDirection; } set { mFillDirection = value; } }
    public float fillAmount { get { return mFillAmount; } set { mFillAmount = Mathf.Clamp01(value); } }
    public bool invert { get { return mInvert; } set { mInvert = value; } }
}

public class UISprite : UIBasicSprite {
    [SerializeField] UIAtlas mAtlas;
    [SerializeField] string mSpriteName;

    public UIAtlas atlas { get { return mAtlas; } set { mAtlas = value; } }
    public string spriteName { get { return mSpriteName; } set { mSpriteName = value; } }

    // Takes the sprite's own size from the atlas, when the atlas knows it.
    public override void MakePixelPerfect() {
        base.MakePixelPerfect();
        UISpriteData sp = mAtlas != null ? mAtlas.GetSprite(mSpriteName) : null;
        if (sp != null && sp.width > 0 && sp.height > 0 && mType != Type.Sliced && mType != Type.Tiled) {
            width = sp.width;
            height = sp.height;
        }
    }
}

public class UI2DSprite : UIBasicSprite {
}

public class UITexture : UIBasicSprite {
    [SerializeField] protected Texture mTexture;
    [SerializeField] protected Material mMat;
    [SerializeField] protected Shader mShader;
    [SerializeField] Rect mRect = new Rect(0f, 0f, 1f, 1f);
    // Whether the material's alpha is premultiplied: -1 not known yet.
    protected int mPMA = -1;

    public Rect uvRect { get { return mRect; } set { mRect = value; } }

    public virtual Texture mainTexture {
        get { return mTexture != null ? mTexture : (mMat != null ? mMat.mainTexture : null); }
        set { mTexture = value; MarkAsChanged(); }
    }

    public virtual Material material {
        get { return mMat; }
        set { mMat = value; mPMA = -1; MarkAsChanged(); }
    }

    // Takes the texture's own size.
    public override void MakePixelPerfect() {
        base.MakePixelPerfect();
        Texture tex = mainTexture;
        if (tex != null && tex.width > 0 && tex.height > 0) {
            width = tex.width;
            height = tex.height;
        }
    }
}

public class UILabel : UIWidget {
    [SerializeField] string mText = "";
    [SerializeField] NGUIText.Alignment mAlignment = NGUIText.Alignment.Automatic;
    [SerializeField] Color mEffectColor = Color.black;
    [SerializeField] int mMaxLineCount;

    public string text { get { return mText; } set { mText = value ?? ""; } }
    public NGUIText.Alignment alignment { get { return mAlignment; } set { mAlignment = value; } }
    public Color effectColor { get { return mEffectColor; } set { mEffectColor = value; } }
    // 0 means any number of lines.
    public int maxLineCount { get { return mMaxLineCount; } set { mMaxLineCount = Mathf.Max(value, 0); } }
}

public class UIPanel : UIRect {
    [SerializeField] float mAlpha = 1f;
    [SerializeField] int mDepth;
    [SerializeField] Vector4 mClipRange = Vector4.zero;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
    public int depth { get { return mDepth; } set { mDepth = value; } }
    // Clip centre (x, y) and size (z, w).
    public Vector4 baseClipRegion { get { return mClipRange; } set { mClipRange = value; } }

    // Rebuilds the panel's geometry; there is no drawing here.
    public void Refresh() { }
}

public class UIRoot : MonoBehaviour {
    public int manualHeight = 720;
}

[Serializable]
public class UISpriteData {
    public string name = "Sprite";
    public int x, y, width, height;
    public int borderLeft, borderRight, borderTop, borderBottom;
}

public class UIAtlas : MonoBehaviour {
    [SerializeField] List<UISpriteData> mSprites = new List<UISpriteData>();
    // An atlas may stand for another one (the language's own atlas); its sprites are then that atlas's.
    [SerializeField] UIAtlas mReplacement;

    public List<UISpriteData> spriteList {
        get { return mReplacement != null ? mReplacement.spriteList : mSprites; }
        set { if (mReplacement != null) mReplacement.spriteList = value; else mSprites = value ?? new List<UISpriteData>(); }
    }

    public UIAtlas replacement {
        get { return mReplacement; }
        set { mReplacement = value == this ? null : value; }
    }

    public UISpriteData GetSprite(string name) {
        if (string.IsNullOrEmpty(name)) return null;
        foreach (UISpriteData sp in spriteList) {
            if (sp != null && sp.name == name) return sp;
        }
        return null;
    }

    public List<string> GetListOfSprites() {
        List<string> names = new List<string>();
        foreach (UISpriteData sp in spriteList) {
            if (sp != null) names.Add(sp.name);
        }
        return names;
    }
}

// A font may stand for another one (the language's own font).
public class UIFont : MonoBehaviour {
    [SerializeField] UIFont mReplacement;

    public UIFont replacement {
        get { return mReplacement; }
        set { mReplacement = value == this ? null : value; }
    }
}

// Keeps its object at a side of a container (the screen when none) plus a pixel offset. Placing on screen is drawing
// work, not done here: the settings are kept.
public class UIAnchor : MonoBehaviour {
    public GameObject container;
    public Vector2 pixelOffset = Vector2.zero;
}

// An anchor that re-places itself only when the screen is resized. Placing is drawing work: nothing to redo here.
public class UIOptimizedAnchor : UIAnchor {
    public static void OnResize() { }
}
