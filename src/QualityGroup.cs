/*
 * Shows or hides GameObjects to match the quality level from QualityDetection. QualityGroup sorts
 * its seven Qualities entries into sets in Awake, then enables only the objects in the set indexed
 * by the current level. QualityGroup2 enables each listed object whose quality lies within its own
 * range. Both filter once in Awake, and CheckFilter can be called again later.
 */
using UnityEngine;
using System.Collections.Generic;


public class QualityGroup : MonoBehaviour {
    public QualityLOD[]  Qualities = new QualityLOD[7];
    /// <summary>
    /// Union of every level's objects, so objects missing from the current level get disabled.
    /// </summary>
    HashSet<GameObject> AllObjects = new HashSet<GameObject>();
    HashSet<GameObject> [] groups = new HashSet<GameObject>[7];

    void Awake () {
        for (int i = 0; i < 7; i++) {
            groups[i] = new HashSet<GameObject>();
            foreach (var go in Qualities[i].objects) {
                AllObjects.Add(go);
                groups[i].Add(go);
            }
        }
        CheckFilter();
    }

    public void CheckFilter () {
        int level = (int)QualityDetection.GetLevel();


        var targetHshs = groups[level];
        foreach (var go in AllObjects) {
            bool needs = targetHshs.Contains(go);
            // Skips SetActive when the state already matches.
            if (needs != go.activeSelf) go.SetActive(needs);
        }

    }
}


[System.Serializable]
public class QualtyGroupElement {
    public GameObject Object;
    public Quality    MinQuality;
    public Quality    MaxQuality = Quality.Low4;

    public bool FitQuality(Quality current) {
        // Both bounds are inclusive, so equal Min and Max select exactly one level.
        return ((int) current) >= ((int)MinQuality) && ((int)current)  <= ((int)MaxQuality);
    }
}



public class QualityGroup2 : MonoBehaviour {
    public List<QualtyGroupElement> Objects;

    void Awake () {
        CheckFilter();
    }

    public void CheckFilter () {
        Quality level =  QualityDetection.GetQualityLevel();


        foreach (var go in Objects) {
            bool needs = go.FitQuality(level);
            if (needs != go.Object.activeSelf)
                go.Object.SetActive(needs);
    
        }

    }
}
