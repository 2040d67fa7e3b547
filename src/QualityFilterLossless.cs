/*
 * Deactivates its GameObject when the detected quality is outside MinQuality..MaxQuality, and
 * reactivates it when the quality fits. Nothing is destroyed, so CheckFilter can be called again.
 */
using UnityEngine;

public class QualityFilterLossless : MonoBehaviour
{
    public Quality MinQuality;
    public Quality MaxQuality = Quality.Ultra;

    private void Awake()
    {
        // The object registers in the shared list before its first check, so it stays registered
        // even if that check deactivates it.
        QualityDetection.QualityFilterLosslessList.Add(this);
        CheckFilter();
    }

    public void CheckFilter()
    {
        var qL = QualityDetection.GetQualityLevel();
        bool shouldBeActive = FitQuality(qL);
        // Comparing against activeSelf first means SetActive is called only when the state
        // actually changes.
        if (gameObject.activeSelf != shouldBeActive) {
            gameObject.SetActive(shouldBeActive);
        }
    }

    public bool FitQuality(Quality current) {
        return current >= MinQuality && current <= MaxQuality;
    }

    public bool FitMaxAllowedQuality(Quality maxQuality) {
        return MinQuality <= maxQuality;
    }
}
