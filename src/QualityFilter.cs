/*
 * At Awake, destroys its GameObject when the detected quality is outside MinQuality..MaxQuality,
 * both ends inclusive. Once the object is destroyed, a later change of quality cannot bring it
 * back.
 */
using UnityEngine;

public class QualityFilter : MonoBehaviour
{
    public Quality MinQuality;
    public Quality MaxQuality = Quality.Ultra;

    private void Awake()
    {
        CheckFilter();
    }

    public void CheckFilter()
    {
        var qL = QualityDetection.GetQualityLevel();
        if (!FitQuality(qL)) {
          Destroy(gameObject);
          return;
        }
    }

    public bool FitQuality(Quality current) {
        return current >= MinQuality && current <= MaxQuality;
    }

    /// <summary>
    /// Looks only at MinQuality; MaxQuality plays no part in this test.
    /// </summary>
    public bool FitMaxAllowedQuality(Quality maxQuality) {
        return MinQuality <= maxQuality;
    }
}
