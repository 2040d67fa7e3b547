/*
 * Builds a texture atlas at startup for every MeshRenderer under objects tagged "Tile". It
 * collects their distinct main textures, packs them into one texture and puts that on a new
 * Unlit/Texture material. Each tile's mesh UVs are then remapped into its texture's rectangle so
 * that every tile can share the one material. The class also has helpers that turn off shadows and
 * bake a non-unit local scale into mesh vertices.
 */
using System.Collections.Generic;
using UnityEngine;

public class RuntimeAtlas : MonoBehaviour 
{
	public Material material;
	private List<MeshRenderer> tiles;
	
	void Start()
	{
		tiles = getTiles();

		// The HashSet keeps each shared texture once, so tiles that use the same texture share one
		// rectangle in the atlas.
		HashSet<Texture2D> allTextures = new HashSet<Texture2D>();
		foreach (var tile in tiles)
		{
			var meshRenderer = tile.GetComponent<Renderer>();
			var mainTexture = meshRenderer.sharedMaterial.mainTexture as Texture2D;
			if (mainTexture != null)
			{
				allTextures.Add(mainTexture);
			}
		}
		
		// The starting 32×32 size and format are only a starting point. PackTextures resizes the
		// atlas, and the log below reports the format it ended with.
		var atlasTexture = new Texture2D(32, 32, TextureFormat.RGB565, false);
		Texture2D[] textures = new Texture2D[allTextures.Count];
		int j = 0;
		foreach (var texture in allTextures)
		{
			textures[j] = texture;
			++j;
		}

		// Uses zero padding and a maximum size of 2048. The returned rects are in normalized UV
		// space and come in the same order as the textures array, which the dictionary below
		// relies on.
		Rect[] rawRects = atlasTexture.PackTextures(textures, 0, 2048, /*makeNoLongerReadable = */ false);
		Debug.Log("Atlas compression: " + atlasTexture.format);
		material = new Material(Shader.Find("Unlit/Texture"));
		material.mainTexture = atlasTexture;
		Dictionary<Texture2D, Rect> realRects = new Dictionary<Texture2D, Rect>();
		for (int i = 0; i < textures.Length; ++i)
		{
			realRects[textures[i]] = rawRects[i];
		}

		foreach (var tile in tiles)
		{
			var mainTexture = tile.sharedMaterial.mainTexture as Texture2D;
			var meshFilter = tile.GetComponent<MeshFilter>();
			// Skips renderers without a MeshFilter or texture and those already using the current
			// atlas material, so their UVs are not remapped twice.
			if (meshFilter != null && mainTexture != null && tile.sharedMaterial != material)
			{
				Rect rect;
				if (realRects.TryGetValue(mainTexture, out rect))
				{
					tile.sharedMaterial = material;
					// Reading mesh gives this renderer its own mesh copy, so remapping UVs does
					// not affect other objects that share the source mesh.
					Mesh mesh = meshFilter.mesh;
					Vector2[] uvs = mesh.uv;
					// Each UV is moved linearly into the texture's rectangle. For example, u = 0.5
					// in a rect spanning x 0.25 to 0.5 becomes 0.375. Mathf.Lerp clamps its
					// parameter, so tiled UVs outside 0 to 1 are squeezed onto the rect edges.
					for (int i = 0; i < mesh.uv.Length; ++i)
						uvs[i] = new Vector2(Mathf.Lerp(rect.xMin, rect.xMax, uvs[i].x),
   											 Mathf.Lerp(rect.yMin, rect.yMax, uvs[i].y));
					mesh.uv = uvs;
				}
				else
				{
					Debug.LogError("No rect for " + mainTexture + " in  " + tile);
				}
			}
		}
	}

	/// <summary>
	/// Runs the same atlas build on demand. It creates a new material each time it is called.
	/// </summary>
	public void ManualStart()
	{
		Start();
	}

	private void RemoveShadows(Transform meshRenderer)
	{
		var rend = meshRenderer.GetComponent<MeshRenderer>();
		if (rend != null)
		{
			rend.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			if (rend.castShadows || rend.receiveShadows)
			{
				rend.castShadows = false;
				rend.receiveShadows = false;
			}
		}
	}
	
	/// <summary>
	/// Removes a non-unit local scale without changing the visible shape. A temporary unscaled
	/// transform is placed at the same position and rotation, each vertex is re-expressed in it,
	/// and then the scale is reset. For example, with localScale (2,1,1) and no scaled parent,
	/// vertex (1,0,0) becomes (2,0,0).
	/// </summary>
	private void BakeLocalScale(Transform meshRenderer)
	{
		if (meshRenderer.localScale != Vector3.one)
		{
			var mesh = meshRenderer.GetComponent<MeshFilter>().mesh;
			var oldTransform = meshRenderer;
			var newTransform = new GameObject(oldTransform.name + "_Baked").transform;
			newTransform.position = oldTransform.position;
			newTransform.rotation = oldTransform.rotation;
			newTransform.localScale = Vector3.one;
			
			var vertices = mesh.vertices;
			for (int i = 0; i < vertices.Length; ++i)
			{
				vertices[i] = Bake(oldTransform, newTransform, vertices[i]);
			}
			// Destroy takes effect later, and the temporary transform is needed only for the point
			// conversions above.
			Destroy(newTransform.gameObject);
			mesh.vertices = vertices;
			mesh.RecalculateBounds();
			mesh.RecalculateNormals();
			
			meshRenderer.transform.localScale = Vector3.one;
		}
	}


	private List<MeshRenderer> getTiles()
	{
		var ret = new List<MeshRenderer>();
		// Only active objects carry the tag lookup. GetComponentsInChildren includes the tagged
		// object's own renderer as well as its children's.
		foreach (var tile in GameObject.FindGameObjectsWithTag("Tile"))
		{
			foreach (var tileComponent in tile.GetComponentsInChildren<MeshRenderer>())
			{
				ret.Add(tileComponent);
			}
		}
		return ret;
	}

	/// <summary>
	/// Converts a point from aOld's local space to aNew's local space by going through world space.
	/// </summary>
	Vector3 Bake(Transform aOld, Transform aNew, Vector3 aPos)
	{
		var v = aOld.TransformPoint(aPos);
		return aNew.InverseTransformPoint(v);
	}
}
