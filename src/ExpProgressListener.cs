/*
 * Drives an NGUI hero panel. UpdateData turns raw experience into a 0–1 progress fraction,
 * animates both the slider and the fill sprite toward it, fills the level, experience and
 * skill-point labels, then calls GameUIPanel.Bake. Awake registers this object with the game logic
 * as its skirmish listener, shows the hero's face sprite and decides whether the helper-AI toggle
 * is available, which sets what a click on either face panel does. FaceClick toggles the skirmish
 * AI, confirming the first switch-on, or otherwise opens the skill-pick popup, and
 * NotifySkirmishChange swaps the face to the AI sprite while AI is on.
 */
using UnityEngine;

public class ExpProgressListener : MonoBehaviour
{
    public GameObject expPanel;

    public GameObject facePanel;
    public GameObject facePanel2;

    public UISprite HeroFace;
    public XmlSprite HeroFaceXml;
    public XmlSprite HeroFaceXml2;

    public UISlider slider;
    public XmlSprite sliderXml;

    public XmlLabel ExpCur;
    public XmlLabel Skills;
    public XmlLabel Lvl;

    bool enableAI;
    /// <summary>
    /// Static, so once a player accepts the AI prompt, later switch-ons through any instance of
    /// this class skip the confirmation for the rest of the process.
    /// </summary>
    static bool enableSkirmichPrompted = false;

    public void UpdateData(float exp, float start, float end, int heroLevel, int skillPoints)
    {
        // Clamping start to exp keeps the fraction from going negative; with exp 150, start 100
        // and end 200 the slider target is 0.5, and with exp 80 start becomes 80 and the target is
        // 0.
        start = Mathf.Min(start, exp);
        float newSliderValue = (exp - start) / (end - start);

        if (slider != null)
        {
            if (gameObject.activeSelf && expPanel.activeSelf)
            {
                // A target below the current value means the bar wrapped, for example on a
                // level-up: the bar tweens to full over 0.25 s, then resets to 0 and tweens to the
                // new value over 0.5 s, so 0.8 to 0.2 reads as filling up and starting again.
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
                // While the object or exp panel is inactive the value is assigned directly, with
                // no animation.
                slider.value = newSliderValue;
            }
        }

        if (sliderXml != null)
        {
            if (gameObject.activeSelf && expPanel.activeSelf)
            {
                // Same wrap-around logic as the slider, driven by the sprite's fillAmount.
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

        // Only Lvl is null-checked; ExpCur and Skills are used unchecked, so the three labels must
        // be assigned together.
        if (Lvl != null)
        {
            Lvl.text = heroLevel.ToString();
            // Produces text such as "150/200 " followed by the localized "Xp" word in NGUI grey
            // colour markup.
            ExpCur.text = exp + "/" + end + " [AAAAAA]" + Localization.Get("Xp") + "[-]";
            // Zero or negative skill points leave the label blank instead of showing 0.
            if (skillPoints > 0)
            {
                Skills.text = skillPoints.ToString();
            }
            else
            {
                Skills.text = string.Empty;
            }
        }
        GameUIPanel.Bake();
    }


    private void Awake()
    {
        if (The.gameLogic != null)
        {
            The.gameLogic.SkirmishListener = this;
        }

        SetHeroFace(Session.sessionPlayer.HeroMonster + "-hero-face");

        // The helper AI needs the global setting, a phone build and a current level that does not
        // disable it.
        enableAI = GlobalSetup.enableAI && UI.IsPhone && Session.CurrentLevel != null && !Session.CurrentLevel.DisableHelperAi;

        if (Skills != null)
        {
            // The click handler sits on the label's parent, so the whole skill-point badge opens
            // the popup.
            UIEventListener.Get(Skills.transform.parent.gameObject).onClick = delegate (GameObject go)
            {
                GuiBase.OpenSkillPickPopup();
            };
        }

        // Outside the campaign the experience panel is hidden, and with no AI the face colliders
        // are turned off so the faces do not react to clicks.
        if (Session.GameType != GameType.Campaign)
        {
            if (expPanel != null)
            {
                NGUITools.SetActive(expPanel, false);
            }

            if (!enableAI)
            {
                facePanel.GetComponent<Collider>().enabled = false;
                facePanel2.GetComponent<Collider>().enabled = false;
            }
        }
        else
        {
            if (!enableAI)
            {
                // In the campaign without AI, FaceClick takes its else branch and opens the
                // skill-pick popup.
                UIEventListener.Get(facePanel.gameObject).onClick = FaceClick;
                UIEventListener.Get(facePanel2.gameObject).onClick = FaceClick;
            }
        }

        // With AI enabled the faces toggle the AI in every game type.
        if (enableAI)
        {
            UIEventListener.Get(facePanel.gameObject).onClick = FaceClick;
            UIEventListener.Get(facePanel2.gameObject).onClick = FaceClick;
        }
    }

    private void FaceClick(GameObject go)
    {
        if (enableAI)
        {
            if (enableSkirmichPrompted)
            {
                The.gameLogic.TogleSkirmishAI();
            }
            else
            {
                // Switching the AI off needs no confirmation; only switching it on before any
                // prompt has been accepted asks first.
                if (The.gameLogic.IsSkirmishAiEnabled())
                {
                    The.gameLogic.TogleSkirmishAI();
                }
                else
                {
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
        if (HeroFace != null)
        {
            HeroFace.spriteName = spriteName;
        }
        if (HeroFaceXml != null)
        {
            HeroFaceXml.spriteName = spriteName;
        }
        if(HeroFaceXml2 != null)
        {
            HeroFaceXml2.spriteName = spriteName;
        }
    }

    public void NotifySkirmishChange(bool isSkirmishAiEnabled)
    {
        // The AI face is shown only when this instance allows the helper AI; otherwise the hero's
        // own face is restored.
        if (enableAI && isSkirmishAiEnabled)
        {
            SetHeroFace("AI-hero-face");
        }
        else
        {
            SetHeroFace(Session.sessionPlayer.HeroMonster + "-hero-face");
        }
        GameUIPanel.Bake();
    }
}
