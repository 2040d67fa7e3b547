/*
 * Stores the scene's GUI prefabs and panels, and publishes itself and its camera through static
 * fields on GuiBase. Awake registers the instance and runs ManualAwake, which creates the root if
 * needed, moves the 2D and 3D roots far apart, chooses popup panels, applies the language fonts
 * and spawns one cursor and one tooltip. Update opens the screenshot popup on Scroll Lock, and
 * ManualUpdate turns queued session messages into popups. OnDestroy clears the static reference.
 */
using UnityEngine;

/*
 * Component to store GUI prefabs. It's simply easier to find them in editor if you have them in monobehaior script.
 * It is not done automatically because here we need to set more stuff than just prefab.
 */

public class GuiBasePrefabs : MonoBehaviour
{
	// Assets for English/Russian
	public GuiFontsForLanguages
		ReferenceAssets,
		EnglishAssets,
		RussianAssets;

	// Panels
	public UIRootUnity
		UIRootUnityPrefab;
	internal UIRootUnity
		UIRootUnity;
	// Panel for 2D layer.
	public GameObject
		PanelCenter,
		PanelCenterNoResize,
		PanelCenter3D,
		PopupPanel,
		PopupPanelNoResize;
	// 2D Camera to bound to 2D panel
	public Camera
		GuiCamera;
	// Use it if you want some popups in 2D, some in 3D
	public UIRoot
		uiRoot2D,
		uiRoot3D;

	// Prefabs
	public Screenshot
		screenShotPopupPrefab;
	private Screenshot screenShotPopup;

	public IngamePopup
		MessageBoxPrefab;

	public UICursor cursor;
	private UICursor currentCursor;
	public UITooltip tooltip;
	private UITooltip currentTooltip;

	public TextAnimation
		floatingTextRedPrefab,
		floatingTextPurplePrefab,
		floatingTextPrefab;

	void OnDestroy ()
	{
		// Without this, GuiBase would keep pointing at a destroyed component.
		GuiBase.GuiPrefabs = null;
	}

	internal void ManualAwake ()
	{
		if (UIRootUnity == null && UIRootUnityPrefab != null)
		{
			UIRootUnity = Instantiate(UIRootUnityPrefab.gameObject).GetComponent<UIRootUnity>();
		}
		// With no GuiCamera the rest of setup is skipped, including fonts, cursor and tooltip.
		// Past this point uiRoot2D must be assigned, because it is used without a check.
		if (GuiCamera == null) { return; }
		uiRoot2D.transform.localPosition = new Vector3(10000, 10000, 10000);
		// An active 3D root sends both popup panels to its PanelCenter3D child.
		if (uiRoot3D != null && uiRoot3D.gameObject.activeSelf)
		{
			uiRoot3D.transform.localPosition = new Vector3(-10000, -10000, -10000);
			PanelCenter3D = uiRoot3D.transform.Find("PanelCenter3D").gameObject;
			PopupPanel = PanelCenter3D;
			PopupPanelNoResize = PanelCenter3D;
		}
		GuiBase.GuiCamera = GuiCamera;
		if (uiRoot3D != null)
		{
			// This is set whenever uiRoot3D is assigned, even if inactive, and reuses the 2D
			// camera.
			GuiBase.GuiCamera3D = GuiCamera;
		}
		if (PopupPanel == null) { PopupPanel = PanelCenter; }
		if (PopupPanelNoResize == null) { PopupPanelNoResize = PanelCenterNoResize; }
		UpdateLanguage();

		// The isPlaying check keeps edit-mode calls from adding children. The null check means
		// repeated calls keep a single cursor.
		if (currentCursor == null && Application.isPlaying)
		{
			GameObject newCursorGO = NGUITools.AddChild(PanelCenter, cursor.gameObject);
			currentCursor = newCursorGO.GetComponent<UICursor>();
		}
		if (currentTooltip == null && Application.isPlaying)
		{
			GameObject newCursorGO = NGUITools.AddChild(PanelCenter, tooltip.gameObject);
			currentTooltip = newCursorGO.GetComponent<UITooltip>();
		}
	}

	void Awake ()
	{
		GuiBase.GuiPrefabs = this;
		ManualAwake();
	}

	void Update ()
	{
		if (Utils.GetKeyDown(KeyCode.ScrollLock, false, false, false)) { TakeScreenshot(); }
	}

	internal void TakeScreenshot ()
	{
		if (GlobalSetup.allowScreenShots)
		{
			// The popup is created on the first press and reused after that.
			if (screenShotPopup == null)
			{
				screenShotPopup = NGUITools.AddChild(PopupPanel, screenShotPopupPrefab.gameObject).GetComponent<Screenshot>();
			}
			screenShotPopup.StartScreenshot();
		}
	}

	public void ManualUpdate ()
	{
		foreach (string messBoxText in Session.MessageBoxes)
		{
			IngamePopup messageBox = NGUITools.AddChild(PopupPanel, MessageBoxPrefab.gameObject).GetComponent<IngamePopup>();
			// The message box prefab must hold WindowBackground/Text with a UILabel on it.
			messageBox.transform.FindChild("WindowBackground").FindChild("Text").GetComponent<UILabel>().text = messBoxText;
			messageBox.StartAnimation();
		}
		// The queue is emptied after the loop, so each text is shown once.
		Session.MessageBoxes.Clear();
	}

	public void UpdateLanguage ()
	{
		// The atlas always uses the English assets, whatever the language.
		ReferenceAssets.GameUIAtlas.replacement = EnglishAssets.GameUIAtlas;

		switch (Session.CurrentLanguage)
		{
			case Language.Russian:
			{
				ReferenceAssets.StandartFont.replacement = RussianAssets.StandartFont;
				ReferenceAssets.StandartBoldFont.replacement = RussianAssets.StandartBoldFont;
				ReferenceAssets.HeaderFont.replacement = RussianAssets.HeaderFont;
				ReferenceAssets.ComixFont.replacement = RussianAssets.ComixFont;
				break;
			}

			default:
			{
				ReferenceAssets.StandartFont.replacement = EnglishAssets.StandartFont;
				ReferenceAssets.StandartBoldFont.replacement = EnglishAssets.StandartBoldFont;
				ReferenceAssets.HeaderFont.replacement = EnglishAssets.HeaderFont;
				ReferenceAssets.ComixFont.replacement = EnglishAssets.ComixFont;
				break;
			}
		}

		// Listeners run after the font replacements above are set.
		if (GuiBase.onLanguageChange != null)
		{
			GuiBase.onLanguageChange();
		}
	}
}
