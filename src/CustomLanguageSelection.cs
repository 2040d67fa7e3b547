/*
 * A popup-list language selector that hides itself when at most one language asset is loaded;
 * otherwise it binds its UIPopupList and fills it through the base UpdateList.
 */
using UnityEngine;

public class CustomLanguageSelection : LanguageSelection
{
    private void Start()
    {
        if (Localization.instance.languages != null && Localization.instance.languages.Length <= 1)
        {
            NGUITools.SetActive(gameObject, false);
            return;
        }

        mList = GetComponent<UIPopupList>();
        UpdateList();
    }

    public new void UpdateList()
    {
        base.UpdateList();
    }
}
