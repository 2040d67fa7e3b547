/*
 * Fills a UITexture at Awake from raw image bytes stored in TextAssets. NativeTexture becomes the
 * main texture and AlphaTexture the material's _AlphaTex, each only when that slot is empty.
 */
using UnityEngine;

public class TextureLoader : MonoBehaviour
{
    private void Awake()
    {
        UITexture component = base.GetComponent<UITexture>();
        if (component.mainTexture == null && this.NativeTexture != null)
        {
            // LoadImage resizes the texture to the decoded image, so Width and Height only set the
            // starting size.
            Texture2D texture2D = new Texture2D(this.Width, this.Height);
            texture2D.LoadImage(this.NativeTexture.bytes);
            component.mainTexture = texture2D;
        }
        if (component.material.GetTexture("_AlphaTex") == null && this.AlphaTexture != null)
        {
            Texture2D texture2D2 = new Texture2D(this.Width, this.Height);
            texture2D2.LoadImage(this.AlphaTexture.bytes);
            component.material.SetTexture("_AlphaTex", texture2D2);
        }
    }

    public int Width;

    public int Height;

    public TextAsset NativeTexture;

    public TextAsset AlphaTexture;
}
