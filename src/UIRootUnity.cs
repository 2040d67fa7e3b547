/*
 * Start and Update have no body, so this component adds no behavior.
 */
using UnityEngine;

public class UIRootUnity : MonoBehaviour
{
	void Start()
	{
	}

	void Update()
	{
	}
}
