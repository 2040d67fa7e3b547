/*
 * Holds an inspector-editable list of prefab transforms, with no behavior.
 */
using UnityEngine;
using System.Collections.Generic;
public class NetworkPrefabs : MonoBehaviour {
	public List<Transform> prefabLibrary = new List<Transform>();
}
