using System.Collections;
using UnityEngine;

/// <summary>
/// The opening comic, shown page by page: each page with its balloon, then a pause, and Finish
/// after the last page. The step button shows while another page follows.
/// </summary>
public class InitialComixPaged : Comix {
    public float pageTime = 5f;

    internal GameObject SkipStepButton;

    protected override void StartLevelComix() {
        StartCoroutine(ShowPages());
    }

    IEnumerator ShowPages() {
        for (int i = 0; i < comixPages.Count; i++) {
            yield return StartCoroutine(ShowPage(i, 0.6f, i > 0));
            if (i < dialogBaloons.Count && dialogBaloons[i] != null) {
                yield return StartCoroutine(ShowBubble(i));
            }
            yield return StartCoroutine(WaitForPage(pageTime));
        }
        Finish();
    }

    protected override void OnCheckSkipStepButton() {
        CheckSkipButton();
    }

    public void CheckSkipButton() {
        if (SkipStepButton == null) return;
        NGUITools.SetActive(SkipStepButton, activePage < comixPages.Count - 1);
    }
}
