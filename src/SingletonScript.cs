/*
 * Keeps one instance per concrete type in a shared static map: RegisterSingleton marks the first
 * as Master and keeps it across scene loads, destroying later duplicates.
 */
using System.Collections.Generic;
using UnityEngine;

public class SingletonScript : Script
{
	public bool Master = false;

	protected static Dictionary<System.Type, SingletonScript> singletons = new Dictionary<System.Type, SingletonScript>();
	protected bool RegisterSingleton()
	{
		if (Master)
		{
			return false;
		}

		if (singletons.ContainsKey(GetType()))
		{
			Destroy(gameObject);
			return false;
		}

		Master = true;

		singletons[GetType()] = this;

		DontDestroyOnLoad(gameObject);

        transform.parent = null;

        return true;
	}

	protected virtual void ManualInit()
	{
	}
}
