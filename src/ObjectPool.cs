using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps dead units hidden for reuse instead of destroying them, when UsePool is on. With it off
/// (the default) a removed unit is destroyed on every peer.
/// </summary>
public static class ObjectPool {
    public static bool UsePool = false;

    private static readonly List<GameObject> pooled = new List<GameObject>();

    public static void NetworkDestroy(GameObject gameObject) {
        if (gameObject == null) {
            return;
        }
        if (!UsePool) {
            NetworkLogic.NetworkDestroy(gameObject);
            return;
        }
        gameObject.SetActive(false);
        if (!pooled.Contains(gameObject)) {
            pooled.Add(gameObject);
        }
    }

    /// <summary>
    /// Hides every pooled object (on a level change).
    /// </summary>
    public static void HideAll() {
        pooled.RemoveAll(o => o == null);
        foreach (var gameObject in pooled) {
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Destroys the pooled objects to free memory.
    /// </summary>
    public static void Clear() {
        foreach (var gameObject in pooled) {
            if (gameObject != null) {
                Object.Destroy(gameObject);
            }
        }
        pooled.Clear();
    }
}
