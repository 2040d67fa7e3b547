using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The objects a quality group shows at one quality level.
/// </summary>
[Serializable]
public class QualityLOD
{
    public List<GameObject> objects = new List<GameObject>();
}
