/*
 * For each listed material, Awake creates a quad scaled to 1e-5 that uses it, placed far from the
 * origin; one frame later the coroutine deactivates those quads and clears the list.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class ShaderPrecompiler : MonoBehaviour
{
    public List<Material> materials;

    List<GameObject> objects = new List<GameObject>();

	void Awake()
    {
        foreach (Material material in materials)
        {
            GameObject go = GameObject.CreatePrimitive(PrimitiveType.Quad);
            go.name = string.Format("ShaderPrecompiler{0}", material.shader);
            go.transform.localScale = 1e-5f * Vector3.one;
            go.transform.position = Vector3.one * 100000;
            go.GetComponent<Renderer>().sharedMaterial = material;
            objects.Add(go);
        }
        StartCoroutine(DestroyAfterOneFrame());
    }
	
	IEnumerator DestroyAfterOneFrame()
	{
		// Resumes on the next frame, so the quads stay active for one frame; they are deactivated,
		// not destroyed.
		yield return null;
        foreach (GameObject go in objects)
        {
			go.SetActive(false);
        }
		objects.Clear();
	}
}
