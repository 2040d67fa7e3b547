using UnityEngine;

/// <summary>
/// Simple class that automatically destroys a game object after a period of time.
/// </summary>

public class AutoDestroy : MonoBehaviour
{
    public float delay = 0;


    /// <summary>
    /// With delay 0 the object is destroyed at the end of the current frame.
    /// </summary>
    void Start()
    {
		GameObject.Destroy(gameObject, delay);
    }

}
