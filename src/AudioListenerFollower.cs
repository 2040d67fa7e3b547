/*
 * Each frame moves this object to the tracked object's position plus offset, doing nothing while
 * none is tracked; on start it applies the saved sound volume to Unity's listener and NGUI.
 */
using UnityEngine;

public class AudioListenerFollower : MonoBehaviour
{
    public Vector3 offset;
    private GameObject trackedObject;
    
    public GameObject TrackedObject
    {
        get { return trackedObject; }
        set { trackedObject = value; }
    }

    void Start()
    {
        AudioListener.volume = UIUtils.GetSoundsVolume();
        NGUITools.soundVolume = UIUtils.GetSoundsVolume();
    }

    void Update()
    {
        if (trackedObject == null)
        {
            return;
        }
        this.transform.position = trackedObject.transform.position + offset;
    }
}
