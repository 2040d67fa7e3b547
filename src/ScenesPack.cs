/*
 * Maps string keys to string values and tags the map with a Pack and a useFast flag set at
 * construction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = System.Object;


public class ScenesPack : Dictionary<string, string>
{
	public Pack name;
	public bool useFast;
	
	public ScenesPack(Pack name, bool isFast) : base()
	{
		this.name = name;
		this.useFast = isFast;
		
	}
}
