/*
 * Hides the objects listed for the current quality level and shows every other listed object.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InversedQualityGroup : MonoBehaviour
{
	public QualityLOD[] Qualities = new QualityLOD[7];
	private HashSet<GameObject> AllObjects = new HashSet<GameObject>();
	private HashSet<GameObject>[] groups = new HashSet<GameObject>[7];

	private void Awake()
	{
		for (int i = 0; i < 7; i++)
		{
			this.groups[i] = new HashSet<GameObject>();
			foreach (GameObject item in this.Qualities[i].objects)
			{
				this.AllObjects.Add(item);
				this.groups[i].Add(item);
			}
		}
		this.CheckFilter();
	}

	public void CheckFilter()
	{
		int num = QualityDetection.GetLevel();
		// The level must lie in 0 to 6. An object listed for levels 0 and 1 is hidden at either
		// level and shown at levels 2 to 6.
		HashSet<GameObject> hashSet = this.groups[num];
		foreach (GameObject current in this.AllObjects)
		{
			bool flag = !hashSet.Contains(current);
			if (flag != current.activeSelf)
			{
				current.SetActive(flag);
			}
		}
	}
}
