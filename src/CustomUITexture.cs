/*
 * Extends NGUI's UITexture to draw with a separate alpha image: the material uses the
 * "Unlit/Transparent Colored sep tex" shader, with the colour image as its main texture and a
 * second texture bound to _AlphaTex. Both images arrive as TextAsset bytes. Setting MainTextureBin
 * or AlphaTextureBin calls Compile, which decodes each asset once into a Texture2D and caches it
 * in static dictionaries shared by all instances. LateUpdate, which also runs in the editor, moves
 * any asset placed in NativeTexture or AlphaTexture into the Bin properties and clears the field,
 * and that triggers the compile.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/CustomTexture")]
public class CustomUITexture : UITexture
{

    /// <summary>
    /// Serialized but hidden; the material getter binds it to _AlphaTex when the material is first
    /// built.
    /// </summary>
    [HideInInspector][SerializeField] Texture mAlphaTexture;
    public TextAsset NativeTexture;
    public TextAsset AlphaTexture;

    private TextAsset mMainTextureBin;
    private TextAsset mAlphaTextureBin;

    /// <summary>
    /// Keyed by asset, so widgets that use the same asset share one decoded texture. No entry is
    /// removed anywhere in this class.
    /// </summary>
    public static Dictionary<TextAsset, Texture2D> CompiledNativeTexture = new Dictionary<TextAsset, Texture2D>();
    public static Dictionary<TextAsset, Texture2D> CompiledAlphaTexture = new Dictionary<TextAsset, Texture2D>();

    void LateUpdate()
    {
        if (NativeTexture != null || AlphaTexture != null)
            Debug.Log("Transpassing textures to new fields!");

        // Clearing the field after the move means the transfer and its log happen once for each
        // assignment, not every frame.
        if (NativeTexture != null) { MainTextureBin = NativeTexture; NativeTexture = null; }
        if (AlphaTexture != null) { AlphaTextureBin = AlphaTexture; AlphaTexture = null; }
    }


    public TextAsset MainTextureBin
    {
        set
        {
            // Compile runs only when the asset changes. Because Compile reloads both textures,
            // changing either Bin reapplies the other as well.
            if (mMainTextureBin != value)
            {
                mMainTextureBin = value;
                Compile();
            }
        }

        get
        {
            return mMainTextureBin;
        }
    }

    public TextAsset AlphaTextureBin
    {
        set
        {
            if (mAlphaTextureBin != value)
            {
                mAlphaTextureBin = value;
                Compile();
            }
        }

        get
        {
            return mAlphaTextureBin;
        }
    }

    public override Material material
    {
        get
        {
            // The material is built on first access and reused after that, so both setters below
            // can rely on it existing.
            if (mMat != null) return mMat;

            if (mShader == null)
            {
                // Shader.Find looks the shader up by name and returns null if that shader is not
                // included in the build.
                mShader = Shader.Find("Unlit/Transparent Colored sep tex");
            }

            mMat = new Material(mShader);
            mMat.hideFlags = HideFlags.DontSave;
            mMat.mainTexture = mTexture;
            mMat.SetTexture("_AlphaTex", mAlphaTexture);
            this.mPMA = 0;
           
            return mMat;
        }
        set
        {
            if (mMat != value)
            {
                MarkAsChanged();
                mMat = value;
                mPMA = -1;
                MarkAsChanged();
            }
        }
    }

    public override Texture mainTexture
    {
        get
        {
            // An existing material's texture takes precedence over mTexture.
            if (mMat != null) return mMat.mainTexture;
            return (mTexture != null) ? (Texture)mTexture : null;
        }
        set
        {
            // The widget is removed from its panel, the new texture is stored in both mTexture and
            // the material, and the widget is added back only when enabled. The panel is refreshed
            // after that.
            RemoveFromPanel();
            Material mat = material;

            if (mat != null)
            {
                panel = null;
                mTexture = value;
                mat.mainTexture = value;
                MarkAsChanged();
                if (enabled) CreatePanel();
                if (panel != null) panel.Refresh();
            }
        }
    }

    public Texture alphaTexture
    {
        get
        {
            // As with mainTexture, the material's _AlphaTex slot wins over the stored field.
            if (mMat != null) return mMat.GetTexture("_AlphaTex");
            if (mAlphaTexture != null) return mAlphaTexture;
            return null;
        }
        set
        {
            RemoveFromPanel();
            Material mat = material;

            if (mat != null)
            {
                panel = null;
                mAlphaTexture = value;
                mat.SetTexture("_AlphaTex", mAlphaTexture);
                MarkAsChanged();
                if (enabled) CreatePanel();
                if (panel != null) panel.Refresh();
            }
        }
    }

    /// <summary>
    /// Each Bin is decoded on a cache miss or taken from the cache on a hit, then assigned through
    /// the mainTexture or alphaTexture setter. A null Bin leaves that texture unchanged.
    /// </summary>
    public void Compile()
    {
        Debug.Log("Compile texture: " + transform.name);
        if (MainTextureBin != null)
        {
            if (!CompiledNativeTexture.ContainsKey(MainTextureBin))
            {
                Debug.Log(this + " " + MainTextureBin);
                // The widget's width and height only seed the texture; LoadImage may replace its
                // size and format with those of the decoded image.
                Texture2D t = new Texture2D(width, height, TextureFormat.RGB565, false);
                t.LoadImage(MainTextureBin.bytes);
                t.wrapMode = TextureWrapMode.Clamp;
                t.Apply();
                // The texture is assigned before it is cached; later widgets that use this asset
                // take the cached branch.
                this.mainTexture = t;
                CompiledNativeTexture[MainTextureBin] = t;
            }
            else
                this.mainTexture = (Texture2D)CompiledNativeTexture[MainTextureBin];
        }

        if (AlphaTextureBin != null)
        {
            if (!CompiledAlphaTexture.ContainsKey(AlphaTextureBin))
            {
                // The alpha image is decoded separately, starting from an Alpha8 texture, and uses
                // the same clamp wrapping.
                Texture2D t = new Texture2D(width, height, TextureFormat.Alpha8, false);
                t.LoadImage(AlphaTextureBin.bytes);
                t.wrapMode = TextureWrapMode.Clamp;
                t.Apply();
                alphaTexture = t;
                CompiledAlphaTexture[AlphaTextureBin] = t;
            } else
                alphaTexture = CompiledAlphaTexture[AlphaTextureBin];
        }
    }



}
