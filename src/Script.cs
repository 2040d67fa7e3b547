using UnityEngine;

/// <summary>
/// Base of the game's behaviours: component look-ups that must succeed and prefab instancing by
/// resource name.
/// </summary>
public class Script : MonoBehaviour {
    /// <summary>
    /// The component of this object that the script cannot work without; its absence is logged
    /// as an error.
    /// </summary>
    public T GetComponentAssert<T>() where T : Component {
        T component = GetComponent<T>();
        if (component == null) {
            Debug.LogError(string.Format("{0} needs a {1} component", name, typeof(T).Name));
        }
        return component;
    }

    /// <summary>
    /// Instantiates the resource prefab of the given name and returns its transform.
    /// </summary>
    protected Transform InstantiatePrefab(string prefabName) {
        var prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
        if (prefab == null) {
            Debug.LogError("No prefab " + prefabName);
            return null;
        }
        var instance = (GameObject)Instantiate(prefab);
        instance.SetActive(true);
        return instance.transform;
    }
}
