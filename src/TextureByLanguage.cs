// ----------------------------------------------
// Language-dependent texture
// ----------------------------------------------

using UnityEngine;

/// <summary>
/// Component that sets the appropriate texture depending on the selected language.
/// For dynamic UITextures, it's the only way to display different textures on a UITexture depending on language,
/// since there's no equivalent to UILocalize for textures.
/// </summary>
[ExecuteInEditMode]
public class TextureByLanguage : MonoBehaviour
{
	// Texture to set for english language	
	public Texture2D EnglishTexture;
	
	// Texture to set for Russian language.
    public Texture2D RussianTexture;

    internal UITexture logoObject;

	void Start() 
	{
        logoObject = GetComponent<UITexture>();
        UpdateLanguage();
	}

    /// <summary>
    /// On first enable this runs before Start has looked up logoObject, so unless it was assigned
    /// elsewhere nothing changes.
    /// </summary>
    void OnEnable()
    {
        UpdateLanguage();
    }

    void Awake()
    {
        GuiBase.onLanguageChange += UpdateLanguage;
    }

    /// <summary>
    /// Pairs with the subscription in Awake so a destroyed component gets no later language
    /// changes.
    /// </summary>
    void OnDestroy()
    {
        GuiBase.onLanguageChange -= UpdateLanguage;
    }

    public void UpdateLanguage()
    {
        UpdateLanguage(null);
    }

	public void FixLanguage() {}

    public void UpdateLanguage(UITexture newLogoObject)
    {
        if (newLogoObject != null)
        {
            logoObject = newLogoObject;
        }

        FixLanguage();

        if (logoObject != null)
        {
            // Russian without its texture falls back to English; with neither, the current texture
            // stays.
            if (Session.CurrentLanguage == Language.Russian && RussianTexture != null)
            {
                logoObject.mainTexture = RussianTexture;
                // Resizes the widget to the new texture's size.
                logoObject.MakePixelPerfect();
            }
            else if (EnglishTexture != null)
            {
                logoObject.mainTexture = EnglishTexture;
                logoObject.MakePixelPerfect();
            }
        }  
    }
}
