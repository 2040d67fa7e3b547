/*
 * On Start, a coroutine waits delay seconds of scaled time, then activates the game object of each
 * listed transform.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EnableWithDelay : MonoBehaviour {

	public List<Transform> objects;
	public float delay;
	
	// Use this for initialization
	void Start () {
		StartCoroutine(EnableDelayed());
	}

	private IEnumerator EnableDelayed()
	{
		yield return new WaitForSeconds(delay);
		
		foreach (var item in objects)
		{
			item.gameObject.SetActive(true);
		}
	}
}
