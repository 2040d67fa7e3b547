/*
 * Plays a scripted comic sequence whose steps a subclass writes in StartLevelComix as coroutines
 * built from ShowPage, ShowFrame, ShowBubble and WaitForPage. Awake hides every page, frame and
 * balloon, and each show step reveals one with a position or alpha tween, then yields until the
 * shared tweenPos and tweenAlpha stop and the waitingTime hold clears. Releasing a press on a page
 * calls SkipComixStep, which completes a typing balloon or collapses the running tweens and hold
 * so the script moves on. Finish fades out the current page and calls the callback given to
 * StartComix.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class Comix : MonoBehaviour
{
    public List<GameObject> comixPages;
    public UIWidget[] comixFrames;
    public List<UIPanel> comixFramesPanels;

    public List<GameObject> dialogBaloons;
    /// <summary>
    /// Index into comixPages of the page now on screen; -1 means none.
    /// </summary>
    internal int activePage = -1;

    bool lastPage;

    bool finished;

    /// <summary>
    /// Only the most recent position and alpha tweens are kept; the show coroutines wait on them
    /// and SkipComixStep shortens them.
    /// </summary>
    TweenPosition tweenPos;

    /// <summary>
    /// Set while a WaitForPage hold runs; cleared by its timer or by SkipComixStep.
    /// </summary>
    bool waitingTime;

    TweenAlpha tweenAlpha;

    System.Action onFinish;

    const int DialogOffsetZ = -30;

    /// <summary>
    /// Typewriter of the balloon being typed; while set, the next tap completes its text instead of
    /// advancing.
    /// </summary>
    TypewriterEffect currentTypewriter;

    protected abstract void StartLevelComix();

    void Awake()
    {
        lastPage = false;
        // Balloons, frame widgets and frame panels are disabled and pages deactivated, so the
        // subclass script reveals them step by step.
        foreach (GameObject dialogBaloon in dialogBaloons)
        {
            if (dialogBaloon != null)
            {
                RegisterBaloon(dialogBaloon);
            }
        }

        foreach (UIWidget comixFrame in comixFrames)
        {
            if (comixFrame != null)
            {
                comixFrame.enabled = false;
            }
        }

        foreach (UIPanel comixFrame in comixFramesPanels)
        {
            if (comixFrame != null)
            {
                RegisterFramePanel(comixFrame);
            }
        }

        foreach (GameObject comixPage in comixPages)
        {
            RegisterPage(comixPage);
        }
        GuiBase.onLanguageChange += UpdateLanguage;
    }

    void OnDestroy()
    {
        GuiBase.onLanguageChange -= UpdateLanguage;
    }

    public void UpdateLanguage()
    {
        CancelTypewriter();
    }

    static void RegisterFramePanel(UIPanel comixFrame)
    {
        comixFrame.enabled = false;
    }

    static void RegisterBaloon(GameObject dialogBaloon)
    {
        // Each registration shifts the balloon by DialogOffsetZ on z, so a balloon registered
        // twice moves twice.
        dialogBaloon.transform.localPosition += new Vector3(0, 0, DialogOffsetZ);
        dialogBaloon.GetComponent<UIPanel>().enabled = false;
        NGUITools.SetActive(dialogBaloon, false);
    }

    protected void RegisterPage(GameObject comixPage)
    {
        BoxCollider col = comixPage.AddComponent<BoxCollider>() as BoxCollider;
        // The collider is twice the screen in local units, e.g. 2560 by 1440 for a 1280 by 720
        // screen, which under the 0.5 scale Start sets matches the screen for pages parented here.
        col.size = new Vector3(GuiBase.screenWidth,GuiBase.screenHeight) * 2;
        // A tap counts on release, not on press.
        UIEventListener.Get(comixPage.gameObject).onPress = (go, isPressed) =>
        {
            if (!isPressed)
                SkipComixStep();
        };

        NGUITools.SetActive(comixPage, false);
    }

    public void AddPage(ComixPage comixPagePrefab)
    {
        GameObject comixPage = Instantiate(comixPagePrefab.gameObject, Vector3.zero, Quaternion.identity) as GameObject;
        // Assigning parent keeps world scale, so local scale is reset to one afterwards.
        comixPage.transform.parent = transform;
        comixPage.transform.localScale = Vector3.one;
        // The page, its UIPanel and its balloon are appended to their own lists, so the show
        // methods reach them at the ends of those lists.
        comixPages.Add(comixPage);
        RegisterPage(comixPage);

        UIPanel comixFrame = comixPage.GetComponent<UIPanel>();
        comixFramesPanels.Add(comixFrame);
        RegisterFramePanel(comixFrame);

        GameObject dialogBaloon = comixPage.GetComponent<ComixPage>().Baloon;
        dialogBaloons.Add(dialogBaloon);
        RegisterBaloon(dialogBaloon);
    }

    void Start()
    {
        transform.localScale = new Vector3(0.5f, 0.5f, 1);
    }

    public void StartComix(System.Action newOnFinish)
    {
        onFinish = newOnFinish;
        StartLevelComix();
    }

    internal virtual void SkipComixStep()
    {
        // A tap while text is typing only completes the text.
        if (currentTypewriter != null)
        {
            CancelTypewriter();
            return;
        }
        if (tweenPos != null && tweenPos.enabled)
        {
            // Zero delay, a reset and a 0.001 second duration end the tween on its next update;
            // the 0.01 duration check in the finish callbacks then skips the hold after it.
            tweenPos.delay = 0;
            tweenPos.Reset() ;
            tweenPos.duration = 0.001f;
        }
        if (tweenAlpha != null && tweenAlpha.enabled)
        {
            tweenAlpha.delay = 0;
            tweenAlpha.Reset();
            tweenAlpha.duration = 0.001f;
        }
        waitingTime = false;
        // Stopping the timer started by name ends any hold, so the waiting coroutine continues.
        StopCoroutine("DisableWaitForPage");
        if (lastPage)
        {
            Finish();
        }
    }

    public void Finish()
    {
        StartCoroutine(FinishCoroutine());
    }

    IEnumerator FinishCoroutine()
    {
        Debug.Log("FinishCoroutine");
        // finished keeps a second Finish call from fading and calling onFinish again.
        if (!finished)
        {
            finished = true;
            // Page -1 with alpha only fades out the current page and leaves no page active.
            yield return StartCoroutine(ShowPage(-1, 0.6f, true));
            if (onFinish != null)
                onFinish.Invoke();
        }
        // This also ends the subclass script and any pending holds on this object.
        StopAllCoroutines();
    }

    protected IEnumerator WaitForPage(float timeToWait, string waitName = "")
    {
        waitingTime = true;
        // Started by name so SkipComixStep can stop it with StopCoroutine.
        StartCoroutine("DisableWaitForPage", timeToWait);
        while (waitingTime)
            yield return null;
    }

    IEnumerator DisableWaitForPage(float timeToWait)
    {
        yield return new WaitForSeconds(timeToWait);
        waitingTime = false;
    }

    protected IEnumerator ShowPage(int pageNr, float animTime = 0.6f, bool alpha = false)
    {
        if (activePage >= 0)
        {
            if (!alpha)
            {
                if (tweenPos != null)
                    tweenPos.onFinished = null;
                // Detaching the old tween's finish callbacks keeps an earlier handler from
                // starting a hold; unless alpha is set, the old page slides up to y 2000 while its
                // panels fade.
                tweenPos = TweenPosition.Begin(comixPages[activePage], animTime, new Vector2(0, 2000));
            }
            SetTweenAlpha(comixPages[activePage], animTime);
        }

        if (pageNr >= 0)
        {
            comixPages[pageNr].transform.localPosition = new Vector2(0, 0);
            NGUITools.SetActive(comixPages[pageNr].gameObject, true);
        }

        activePage = pageNr;

        OnCheckSkipStepButton();

        // With no page leaving, no tweens and no hold, this ends at once.
        while (tweenPos != null && tweenPos.enabled || (tweenAlpha != null && tweenAlpha.enabled) || waitingTime)
        {
            yield return null;
        }
    }

    protected virtual void OnCheckSkipStepButton()
    {
    }

    void SetTweenAlpha(GameObject comixPage, float animTime)
    {
        UIPanel[] childPanels = comixPage.GetComponentsInChildren<UIPanel>() as UIPanel[];
        foreach (UIPanel childPanel in childPanels)
        {
                // Each child panel, the page's own included, fades to 0 and destroys its object
                // when done; tweenAlpha ends up holding the last one begun.
                tweenAlpha = TweenAlpha.Begin(childPanel.gameObject, animTime, 0);
                tweenAlpha.method = UITweener.Method.EaseIn;
                EventDelegate.Set(tweenAlpha.onFinished, () => NGUITools.Destroy(UITweener.current.gameObject));
        }
        DisableParticles(comixPage);
    }

    void DisableParticles(GameObject comixPage)
    {
        ParticleSystem[] childPanels = comixPage.GetComponentsInChildren<ParticleSystem>() as ParticleSystem[];
        foreach (ParticleSystem childPanel in childPanels)
        {
            // Particles already emitted keep their color; only new ones become transparent.
            childPanel.startColor = new Color(0, 0, 0, 0);
        }
    }

    internal Transform GetFrameTransform(int frameNr)
    {
        // The frame widget at frameNr wins; the panel at the same index is the fallback, and null
        // comes back when both slots are empty.
        if (comixFrames[frameNr] != null)
        {
            return comixFrames[frameNr].transform;
        }
        if (comixFramesPanels[frameNr] != null)
        {
            return comixFramesPanels[frameNr].transform;
        }
        return null;
    }

    protected IEnumerator ShowFrame(int frameNr)
    {
        // Slides the frame in from far left, 775 units up.
        return ShowFrame(frameNr, new Vector2(-2000, 775));
    }

    protected IEnumerator ShowFrame(int frameNr, Vector2 startPosition, bool alpha = false, float delayBefore = 0, float delayAfter = 1, float animTime = 0.6f)
    {
        Transform frameTransform = GetFrameTransform(frameNr);
        // The frame's placed position is its end point; only x and y come from startPosition, z is
        // kept.
        Vector3 endPosition = frameTransform.localPosition;
        Vector3 startPosition3 = new Vector3(startPosition.x, startPosition.y, endPosition.z);
        NGUITools.SetActive(frameTransform.gameObject, true);

        // A CustomUITexture is checked before a plain UITexture; a UIPanel is handled
        // independently of both.
        if (frameTransform.GetComponent<CustomUITexture>() != null)
        {
            if (alpha)
                frameTransform.GetComponent<CustomUITexture>().alpha = 0;
            frameTransform.GetComponent<CustomUITexture>().enabled = true;
        }
        else if (frameTransform.GetComponent<UITexture>() != null)
        {
            if (alpha)
                frameTransform.GetComponent<UITexture>().alpha = 0;
            frameTransform.GetComponent<UITexture>().enabled = true;
        }
        if (frameTransform.GetComponent<UIPanel>() != null)
        {
            if (alpha)
                frameTransform.GetComponent<UIPanel>().alpha = 0;
            frameTransform.GetComponent<UIPanel>().enabled = true;
        }

        if (alpha)
        {
            if (tweenAlpha != null)
                tweenAlpha.onFinished = null;
            tweenAlpha = TweenAlpha.Begin(frameTransform.gameObject, animTime, 1);
            tweenAlpha.delay = delayBefore;
            tweenAlpha.from = 0;
            EventDelegate.Set(tweenAlpha.onFinished, () =>
                {
                    // A hold of delayAfter seconds follows a full fade-in, but not one cut to
                    // 0.001 seconds by a tap.
                    if (delayAfter > 0 && tweenAlpha.duration > 0.01f)
                    {
                        waitingTime = true;
                        StartCoroutine(WaitForPage(delayAfter, "FarmeAlphaAfter"));
                    }
                });
            
            while (tweenAlpha.enabled || waitingTime)
                yield return null;
        }
        else
        {
            // The frame jumps to the start point before the tween so it is never seen at its end
            // position first.
            frameTransform.localPosition = startPosition3;

            if (tweenPos != null)
                tweenPos.onFinished = null;
            tweenPos = TweenPosition.Begin(frameTransform.gameObject, animTime, endPosition);
            tweenPos.delay = delayBefore;
            tweenPos.from = startPosition3;
            EventDelegate.Set(tweenPos.onFinished, () =>
                {
                    if (delayAfter > 0 && tweenPos.duration > 0.01f)
                    {
                        waitingTime = true;
                        StartCoroutine(WaitForPage(delayAfter, "FarmePosAfter"));
                    }
                });
            
            while (tweenPos.enabled || waitingTime)
                yield return null;
        }
    }

    protected IEnumerator ShowBubble(int bubbleNr, bool tweenBubble = true, float delayBefore = 0, float delayAfter = 4, float animTime = 0.6f)
    {
        GameObject dialogBaloon = dialogBaloons[bubbleNr];
        // A null balloon slot is skipped without waiting.
        if (dialogBaloon != null)
        {
            Vector3 endPosition = dialogBaloon.transform.localPosition;
            Vector3 startPosition = dialogBaloon.transform.localPosition;
            // With tweenBubble the balloon rises 50 units into its placed position; otherwise only
            // its alpha changes.
            if (tweenBubble)
            {
                startPosition = dialogBaloon.transform.localPosition + new Vector3(0, -50, 0);
            }
            
            Transform bubbleLabel = dialogBaloon.transform.FindChild("Label");
            // The label moves 5 units further on z on every call for this balloon.
            bubbleLabel.localPosition += new Vector3(0, 0, -5);
            // A typewriter label becomes the current one so a tap can finish it; otherwise any
            // earlier typing is completed.
            if (bubbleLabel.GetComponent<TypewriterEffect>() != null)
            {
                SetTypewriter(bubbleLabel.GetComponent<TypewriterEffect>());
            }
            else
            {
                CancelTypewriter();
            }
            
            dialogBaloon.GetComponent<UIPanel>().alpha = 0;
            tweenAlpha = TweenAlpha.Begin(dialogBaloon, animTime, 1);
            tweenAlpha.from = 0;
            tweenAlpha.delay = delayBefore;

            dialogBaloon.transform.localPosition = startPosition;
            if (tweenPos != null)
                tweenPos.onFinished = null;
            tweenPos = TweenPosition.Begin(dialogBaloon, animTime, endPosition);
            tweenPos.from = startPosition;
            tweenPos.delay = delayBefore;
            // The hold starts when the fade ends but checks the position tween's duration, so a
            // tap that shortened that tween prevents the hold.
            EventDelegate.Set(tweenAlpha.onFinished, () =>
                {
                    if (delayAfter > 0 && tweenPos.duration > 0.01f)
                    {
                        waitingTime = true;
                        StartCoroutine(WaitForPage(delayAfter, "BubbleAfter"));
                    }
                });
            dialogBaloon.GetComponent<UIPanel>().enabled = true;
            NGUITools.SetActive(dialogBaloon, true);

            while (tweenPos.enabled || waitingTime)
                yield return null;
        }
    }

    private void SetTypewriter(TypewriterEffect typewriterEffect)
    {
        if (currentTypewriter != null)
        {
            CancelTypewriter();
        }
        currentTypewriter = typewriterEffect;
    }

    public void CancelTypewriter()
    {
        if (currentTypewriter != null)
        {
            // The label is given the full text from GetText and the effect destroyed, so the
            // balloon shows its final text.
            currentTypewriter.enabled = false;
            currentTypewriter.GetComponent<UILabel>().text = currentTypewriter.GetText();
            GameObject.Destroy(currentTypewriter);
            currentTypewriter = null;
        }
    }
}
