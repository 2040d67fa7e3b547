/*
 * Keeps a UITexture showing the texture for the current language, in edit mode as well as in play.
 * It refreshes on Awake, on each enable, and whenever GuiBase raises onLanguageChange.
 */
using UnityEngine;

[ExecuteInEditMode][RequireComponent (typeof(UITexture))]
public class TextureByLanguageLoader : MonoBehaviour
{
    public TextureByLanguage textureByLanguage;

    private UITexture texture;

    void Awake ()
    {
        texture = gameObject.GetComponent <UITexture> ();
        UpdateLanguage ();

        GuiBase.onLanguageChange += UpdateLanguage;
    }

    void OnDestroy ()
    {
        // Unsubscribing here stops the static event from calling a destroyed component.
        GuiBase.onLanguageChange -= UpdateLanguage;
    }

    void OnEnable ()
    {
        UpdateLanguage ();
    }

    public void UpdateLanguage ()
    {
        if (textureByLanguage != null)
            textureByLanguage.UpdateLanguage (texture);
    }
}
