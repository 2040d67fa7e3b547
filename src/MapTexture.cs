/*
 * Pairs a map name with its texture in a serializable form for inspector lists.
 */
using System;
using UnityEngine;

[Serializable]
public class MapTexture
{
	public string mapName;
	public Texture2D texture;
}
