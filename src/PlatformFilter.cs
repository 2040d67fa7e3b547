/*
 * Removes its game object at Awake unless the running platform is absent from an exclusion list
 * and the detected quality lies within an inclusive range. FitPlatform and FitQuality feed that
 * decision; the other checks reuse the same fields.
 */
using UnityEngine;
using System.Collections.Generic;

public class PlatformFilter : MonoBehaviour
{
    public List<BuildTargetGroupDaldeRio> NotForPlatform;
    public Quality MinQuality = 0;
    public Quality MaxQuality = Quality.VeryHigh;


    void Awake()
    {
        var quality = QualityDetection.GetQualityLevel();
        if (!FitPlatform(GlobalSetup.Platform) || !FitQuality(quality))
        {
            Destroy(gameObject);//Remove object if platform does not fit
        }
    }

    public bool FitPlatform(BuildTargetGroupDaldeRio platform)
    {
        foreach (var p in NotForPlatform)
        {
            if (platform == p)
            {
                return false;//List contains excluded platform
            }
        }
        return true;//Platform good
    }
    
    /// <summary>
    /// Checks only the exclusion list, exactly as FitPlatform does; quality is not consulted.
    /// </summary>
    public bool FitPlatformAndQuality(BuildTargetGroupDaldeRio platform)
    {
        foreach (var p in NotForPlatform)
        {
            if (p == platform)
            {
                return false;//List contains excluded platform
            }
        }
        return true;//Platform good
    }

    public bool FitQuality(Quality current)
    {
        if ((int)current < (int)MinQuality || (int)current > (int)MaxQuality)
            return false;
        return true;
    }

    /// <summary>
    /// True when the given cap is at or above MinQuality; MaxQuality is ignored.
    /// </summary>
    public bool FitMaxAllowedQuality(Quality maxQuality)
    {
        return (int)MinQuality <= (int)maxQuality;
    }
}
