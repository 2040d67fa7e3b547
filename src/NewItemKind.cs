/*
 * Shows one artifact entry in a list: its level, localized title, icon and an optional expiry
 * countdown. Each instance is registered in the shared static ArtifactItemSlots.newItemKinds
 * collection for as long as it exists. Outside code fills the entry through the setters and
 * SetArtifact. RecheckArtifact then dims and disables the entry when the stored artifact is not
 * owned by the session player.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class NewItemKind : MonoBehaviour
{   
    public UILabel level;
    public UILabel title;
    public CountDown timer;

    public UISprite sprite;
    public UISprite spriteBack;

    internal Artifact artifact;

    void Awake()
    {
        // Awake adds and OnDestroy removes, so the shared list holds only instances that have not
        // been destroyed.
        ArtifactItemSlots.newItemKinds.Add(this);
    }

    void OnDestroy()
    {
        ArtifactItemSlots.newItemKinds.Remove(this);
    }
  
    public void SetLevel(int newlevel)
    {
        // The label shows only above level 1. For example, 3 shows "3 [level]", while 1 or 0 hides
        // the label.
        if (newlevel > 1)
        {
            NGUITools.SetActive(level.gameObject, true);
            level.text = newlevel + " [level]";
        }
        else
        {
            NGUITools.SetActive(level.gameObject, false);
        }
    }

    public void SetSprite(string getSpriteName)
    {
        SdUtils.SetSpriteName(sprite.transform, getSpriteName);
    }

    public void SetTitle(string transKey)
    {
        Utils.Localize(title, transKey);
    }

    public void DisableTimeoutPanel()
    {
        NGUITools.SetActive(timer.gameObject, false);
    }

    public void EnableTimeoutPanel(Artifact artifact)
    {
        // The argument shadows the field and the field is not set here. A positive ExpireAfter
        // starts the countdown, and its action calls artifact.Destroy when it runs. Zero or a
        // negative value hides the panel.
        if (artifact.ExpireAfter() > 0)
        {
            NGUITools.SetActive(timer.gameObject, true);
            timer.SetTimer(artifact.ExpireAfter());
            
            timer.action = artifact.Destroy;
        }
        else
        {
            DisableTimeoutPanel(); 
        }
       
    }

    public void SetAction(Action action)
    {
        // Assigning onClick replaces any earlier handler, so only the last action set fires. A
        // null action makes the click do nothing.
        UIEventListener.Get(gameObject).onClick = a =>
        {
            if (action != null)
            {
                action();
            }
        };
    }

    internal void SetArtifact(Artifact art)
    {
        artifact = art;
    }

    public void RecheckArtifact()
    {
        Debug.Log("RecheckArtifact");
        Debug.Log(artifact);
        // A null artifact leaves the entry unchanged. Otherwise, when the artifact is not owned by
        // the player, input is disabled, title and icon drop to half alpha, and the background
        // turns half-transparent black.
        if (artifact != null && !artifact.IsOwnedBy(Session.GetPlayer()))
        {
            UIUtils.SetEnabled(transform, false);
            title.alpha = 0.5f;
            sprite.alpha = 0.5f;
            spriteBack.color = Color.black;
            spriteBack.alpha = 0.5f;
        }
    }
}
