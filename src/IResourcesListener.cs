using UnityEngine;

/// <summary>
/// Base of the displays of one kind of wealth (gold, rubies, lives, wood ...). Despite the name
/// it is a class: the displays register with GuiBase and the battle GUI and are asked to show the
/// current amounts again.
/// </summary>
public abstract class IResourcesListener : MonoBehaviour {
    public abstract void UpdateResources();

    public abstract void AddResourceListener();

    public abstract void RemoveResourceListener();

    /// <summary>
    /// A short animation drawing the eye to a changed amount.
    /// </summary>
    public abstract void AnimateListener();

    /// <summary>
    /// The object the tutorial arrow points at.
    /// </summary>
    public abstract GameObject GetGameObject();
}
