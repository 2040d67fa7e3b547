/*
 * Component holding a serialized list of PrefabConfig entries, with no behavior.
 */
using UnityEngine;
using System.Collections.Generic;

public class PrefabConfigList : MonoBehaviour {
	public List<PrefabConfig> PrefabConfigs;
}
