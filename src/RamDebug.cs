/*
 * Runtime memory inspector drawn with immediate-mode GUI buttons. The buttons unload unused
 * assets, force a Mono garbage collection, or write reports to the debug log. The reports list
 * loaded textures by estimated size, audio clips by length, GameObjects by name count with their
 * hierarchy paths, and all objects grouped by name and type. One instance is kept across scene
 * loads and later duplicates remove themselves.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class RamDebug : MonoBehaviour 
{
    private static RamDebug instance;

    /// <summary>
    /// The first instance claims the static slot. Any later one destroys only this component, not
    /// its GameObject.
    /// </summary>
    void Awake()
    {
        if (instance == null) {
            instance = this;
        } else {
			Destroy(this);
		}
    }

    void Start() 
    {
        // Keeps the inspector alive across scene loads, so the buttons stay available in every
        // level.
        DontDestroyOnLoad(gameObject);
    }
	
	void OnGUI() 
    {
		if (GUILayout.Button("Unload Unused Assets")) 
        {
			Resources.UnloadUnusedAssets();
        }

		if (GUILayout.Button("Mono Garbage Collect")) 
        {
			GC.Collect();
		}
		
		if (GUILayout.Button("List Loaded Textures"))
		{
			ListLoadedTextures();
		}
		if (GUILayout.Button("List Loaded Sounds"))
		{
			ListLoadedAudio();
		}
		if (GUILayout.Button("List Loaded GameObjects"))
		{
			ListLoadedGameObjects();
		}
		if (GUILayout.Button("List Objects"))
		{
			ListObjects();
		}
	}
		
	private void ListLoadedTextures()
	{
		// Lists every loaded Texture2D sorted by estimated size, largest first. The size is width
		// × height × bits per pixel, e.g. 512×512 DXT5 gives 262144 × 8 = 2097152 bits.
		UnityEngine.Object[] textures = Resources.FindObjectsOfTypeAll(typeof(Texture2D));
		Dictionary<Texture2D, int> sizes = new Dictionary<Texture2D, int>();
		List<Texture2D> sortedTextures = new List<Texture2D>();
		for (int i = 0; i < textures.Length; i++)
		{
			Texture2D texture = (Texture2D) textures[i];
			sizes.Add(texture, texture.width * texture.height * GetBPP(texture.format));
			sortedTextures.Add(texture);
		}
		
		// Subtracting y from x sorts in descending order of size.
		sortedTextures.Sort(delegate(Texture2D x, Texture2D y) { 
			return sizes[y]-sizes[x];
		});
		
		StringBuilder builder = new StringBuilder();
		int count = 0;
        foreach (var texture in sortedTextures)
        {
        	count++;
			builder.AppendFormatLine("{0} {1}x{2} {3} ({4})", texture.name, texture.width, texture.height, texture.format, GetBPP(texture.format));
        	// count is incremented before the check, so each Debug.Log carries 11 lines. This
        	// splits long output across several log entries. Clearing Length resets the builder
        	// for the next batch.
        	if (count > 10) 
			{ 
				count = 0; 
				Debug.Log(builder.ToString());
				builder.Length = 0;
			}
		}

		Debug.Log(builder.ToString());
		// Logs the total number of textures found, including those already printed.
		Debug.Log(textures.Length);
	}
	
	/// <summary>
	/// Bits per pixel used only for the size estimate. Formats not listed here, including ones with
	/// other real depths, fall back to 32.
	/// </summary>
	private int GetBPP(TextureFormat format)
	{
		switch (format)
		{
		case TextureFormat.PVRTC_RGB2:
		case TextureFormat.PVRTC_RGBA2:
			return 2;
		case TextureFormat.DXT1:
		case TextureFormat.PVRTC_RGB4:
		case TextureFormat.PVRTC_RGBA4:
		case TextureFormat.ETC_RGB4:
		case TextureFormat.ATC_RGB4:
			return 4;
		case TextureFormat.Alpha8:
		case TextureFormat.DXT5:
		case TextureFormat.ATC_RGBA8:
		case TextureFormat.ETC2_RGBA8:
			return 8;
		case TextureFormat.ARGB4444:
		case TextureFormat.RGB565:
			return 16;
		case TextureFormat.RGB24:
			return 24;
		case TextureFormat.RGBA32:
		case TextureFormat.ARGB32:
		case TextureFormat.BGRA32:
			return 32;
		}
		
		return 32;
	}
	
	private void ListLoadedAudio()
	{
		UnityEngine.Object[] clips = Resources.FindObjectsOfTypeAll(typeof(AudioClip));
		Dictionary<string, float> lengths = new Dictionary<string, float>();
		List<string> sortedClips = new List<string>();
		for (int i = 0; i < clips.Length; i++)
		{
			AudioClip clip = (AudioClip) clips[i];
			// Clips with an empty name are skipped. The final count still includes them because it
			// uses clips.Length.
			if (clip.name == string.Empty)
			{
				continue;
			}
			lengths[clip.name] = clip.length;
			sortedClips.Add(clip.name);
		}
		
		StringBuilder builder = new StringBuilder();
		
		// Sorts by length, longest first. The difference is scaled by 100 before truncating to
		// int, so clips within 0.01 s of each other compare as equal.
		sortedClips.Sort(delegate(string x, string y) { 
			return (int) (100.0f * (lengths[y] - lengths[x]));
		});
		foreach (var clipName in sortedClips)
        {
			builder.AppendFormatLine("{0} {1}", clipName, lengths[clipName]);
		}
		
		Debug.Log(builder.ToString());
		Debug.Log(clips.Length);
	}
	
	private void ListLoadedGameObjects()
	{
		UnityEngine.Object[] textures = Resources.FindObjectsOfTypeAll(typeof(GameObject));
		Dictionary<string, int> count = new Dictionary<string, int>();
		Debug.Log("Total object count = " + textures.Length);
		// Counts GameObjects per name, so identically named objects share one entry.
		for (int i = 0; i < textures.Length; i++)
		{
			string name = textures[i].name;
			if (!count.ContainsKey(name))
			{
				count.Add(name, 0);
			}
			count[name]++;
		}

		List<string> sortedNames = new List<string>();
		foreach (var pair in count)
		{
			sortedNames.Add(pair.Key);
		}
		
		sortedNames.Sort(delegate(string x, string y) { 
			return count[y] - count[x];
		});
		
		StringBuilder builder = new StringBuilder();
		foreach (var name in sortedNames)
        {
        	builder.AppendFormatLine("{0} {1}", name, count[name]);
        	// For each name, rescans every object to print the hierarchy path of each match. The
        	// cost grows with the number of distinct names times the number of objects.
        	for (int i = 0; i < textures.Length; i++)
			{
				string t = textures[i].name;
				if (t == name)
				{
					string path = string.Empty;
					// The path is built by prepending while walking up the parents, so it reads
					// root first. For example, Child under Root gives " -> Root -> Child".
					for (Transform iter = ((GameObject)textures[i]).transform; iter != null; iter = iter.parent)
					{
						path = " -> " + iter.name + path;
					}
					
					builder.AppendFormatLine("\t{0}", path);
				}
			}
		}
		
		Debug.Log(builder.ToString());
	}
	
	private void ListObjects()
	{
		UnityEngine.Object[] textures = Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object));
		Dictionary<string, int> count = new Dictionary<string, int>();
		Debug.Log("Total object count = " + textures.Length);
		for (int i = 0; i < textures.Length; i++)
		{
			// The key joins the name and the runtime type name, so a texture and a mesh with the
			// same name are counted separately.
			string name = textures[i].name + " " + textures[i].GetType().Name;
			if (!count.ContainsKey(name))
			{
				count.Add(name, 0);
			}
			count[name]++;
		}

		List<string> sortedNames = new List<string>();
		foreach (var pair in count)
		{
			sortedNames.Add(pair.Key);
		}
		
		sortedNames.Sort(delegate(string x, string y) { 
			return count[y] - count[x];
		});
		
		StringBuilder builder = new StringBuilder();
		foreach (var name in sortedNames)
        {
        	builder.AppendFormatLine("{0} {1}", name, count[name]);
		}
		
		Debug.Log(builder.ToString());
	}
}
