/*
 * Turns this object to face the camera after each frame's updates, as a billboard.
 */
using UnityEngine;

public class GameObjectSprite : MonoBehaviour
{
    void LateUpdate()
    {
        if (The.camera != null)
        {
            transform.LookAt(The.camera.transform);
        }
    }
}
