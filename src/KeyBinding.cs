/*
 * Pressing the input button named keyName sends OnClick to this object.
 */
using UnityEngine;

public class KeyBinding : MonoBehaviour
{
    public string keyName;

    void Update()
    {
        if (Input.GetButtonDown(keyName))
        {
            SendMessage("OnClick");
        }
    }
}
