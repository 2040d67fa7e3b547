/*
 * Drives the Unity UI version of the hero panel, with the same experience-bar, label and
 * face-toggle rules as the NGUI listener but on Button, Image and Text components. UpdateData
 * computes the 0–1 progress fraction, animates the progress bar and fill image toward it and fills
 * the labels, without a bake step. Awake picks the hero face, decides whether the helper AI is
 * available and attaches FaceClick to the face buttons. NotifySkirmishChange swaps the face sprite
 * between the AI and the hero; Awake does not register this object with the game logic, so the
 * caller holds the reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class ExpProgressListenerUnity : MonoBehaviour
{
    public GameObject expPanel;

    public Button facePanel;
    public Button facePanel2;

    public Image HeroFaceXml;
    public Image HeroFaceXml2;

    public UIProgressBar slider;
    public Image sliderXml;

    public Text ExpCur;
    public Text Skills;
    public Text Lvl;

    bool enableAI;
    /// <summary>
    /// This static is separate from the NGUI listener's flag, so accepting the prompt in one class
    /// does not skip it in the other.
    /// </summary>
    static bool enableSkirmichPrompted = false;

    public void UpdateData(float exp, float start, float end, int heroLevel, int skillPoints)
    {
        // Example: exp 150, start 100, end 200 gives 0.5; if exp is below start, start drops to
        // exp and the target is 0.
        start = Mathf.Min(start, exp);
        float newSliderValue = (exp - start) / (end - start);

        if (slider != null)
        {
            if (gameObject.activeSelf && expPanel.activeSelf)
            {
                // Wrap-around case: fill to 1.0 over 0.25 s, then reset to 0 and tween to the new
                // value over 0.5 s, so a level-up reads as a full bar that restarts.
                if (slider.value > newSliderValue)
                {
                    var sliderTween = TweenSliderValue.Begin(slider.gameObject, 0.25f, 1.0f);
                    EventDelegate.Set(sliderTween.onFinished, () =>
                    {
                        slider.value = 0;
                        TweenSliderValue.Begin(slider.gameObject, 0.5f, newSliderValue);
                    }, true);

                }
                else
                {
                    TweenSliderValue.Begin(slider.gameObject, 0.5f, newSliderValue);
                }
            }
            else
            {
                // Inactive object or panel: the value is set at once without a tween.
                slider.value = newSliderValue;
            }
        }

        if (sliderXml != null)
        {
            if (gameObject.activeSelf && expPanel.activeSelf)
            {
                // The Image is animated through the same slider tween on its GameObject, with
                // fillAmount as the value compared.
                if (sliderXml.fillAmount > newSliderValue)
                {
                    var sliderXmlTween = TweenSliderValue.Begin(sliderXml.gameObject, 0.25f, 1.0f);
                    EventDelegate.Set(sliderXmlTween.onFinished, () =>
                    {
                        sliderXml.fillAmount = 0;
                        TweenSliderValue.Begin(sliderXml.gameObject, 0.5f, newSliderValue);
                    }, true);

                }
                else
                {
                    TweenSliderValue.Begin(sliderXml.gameObject, 0.5f, newSliderValue);
                }
            }
            else
            {
                sliderXml.fillAmount = newSliderValue;
            }
        }

        if (Lvl != null)
        {
            Lvl.text = heroLevel.ToString();
            // Only Lvl is checked for null, so ExpCur and Skills must be assigned whenever Lvl is.
            ExpCur.SetText(exp + "/" + end + " [AAAAAA]" + Localization.Get("Xp") + "[-]");
            if (skillPoints > 0)
            {
                // Non-positive skill points clear the label.
                Skills.text = skillPoints.ToString();
            }
            else
            {
                Skills.text = string.Empty;
            }
        }
    }

    private void Awake()
    {
        SetHeroFace(Session.sessionPlayer.HeroMonster + "-hero-face");

        enableAI = GlobalSetup.enableAI && UI.IsPhone && Session.CurrentLevel != null && !Session.CurrentLevel.DisableHelperAi;

        if (Skills != null)
        {
            UIEventListener.Get(Skills.transform.parent.gameObject).onClick = delegate (GameObject go)
            {
                GuiBase.OpenSkillPickPopup();
            };
        }

        if (Session.GameType != GameType.Campaign)
        {
            if (expPanel != null)
            {
                NGUITools.SetActive(expPanel, false);
            }

            if (!enableAI)
            {
                // Disabling the Button component stops it from raising clicks, so outside the
                // campaign without AI the faces are inert.
                facePanel.enabled = false;
                facePanel2.enabled = false;
            }
        }
        else
        {
            if (!enableAI)
            {
                // AddListener accumulates handlers, so each face button gets FaceClick once per
                // Awake.
                facePanel.onClick.AddListener(FaceClick);
                facePanel2.onClick.AddListener(FaceClick);
            }
        }

        if (enableAI)
        {
            facePanel.onClick.AddListener(FaceClick);
            facePanel2.onClick.AddListener(FaceClick);
        }
    }

    private void FaceClick()
    {
        if (enableAI)
        {
            // After one accepted prompt, each click simply flips the AI.
            if (enableSkirmichPrompted)
            {
                The.gameLogic.TogleSkirmishAI();
            }
            else
            {
                if (The.gameLogic.IsSkirmishAiEnabled())
                {
                    The.gameLogic.TogleSkirmishAI();
                }
                else
                {
                    // The confirmation callback switches the AI on and then marks the prompt as
                    // accepted.
                    GuiBase.ConfirmPopup(Localization.Get("PromptoAiHeader"), Localization.Get("PromptoAiButton"), () =>
                    {
                        The.gameLogic.TogleSkirmishAI();
                        enableSkirmichPrompted = true;
                    });
                }
            }
        }
        else
        {
            GuiBase.OpenSkillPickPopup();
        }
    }

    private void SetHeroFace(string spriteName)
    {
        if (HeroFaceXml != null)
        {
            HeroFaceXml.SetSpriteName(spriteName);
        }
        if (HeroFaceXml2 != null)
        {
            HeroFaceXml2.SetSpriteName(spriteName);
        }
    }

    public void NotifySkirmishChange(bool isSkirmishAiEnabled)
    {
        // Both face images switch together, and the AI face appears only when helper AI is allowed
        // here.
        if (enableAI && isSkirmishAiEnabled)
        {
            SetHeroFace("AI-hero-face");
        }
        else
        {
            SetHeroFace(Session.sessionPlayer.HeroMonster + "-hero-face");
        }
    }
}
