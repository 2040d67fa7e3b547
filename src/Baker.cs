/*
 * Draws one UI layer on demand into an off-screen texture and shows that texture on a flat quad
 * under the anchor. While this is active, the GUI camera's mask excludes that layer. ManualStart
 * picks EnableBaking or DisableBaking based on quality and panel settings. EnableBaking rebuilds
 * the texture, camera and quad, then calls Bake. Bake only sets a flag, and LateUpdate does the
 * actual render. DisableBaking destroys these objects and gives the layer back to the GUI camera.
 */
using UnityEngine;
using System;

public class Baker : MonoBehaviour
{
	public UIOptimizedAnchor Anchor;
	RenderTexture renderTexture;
	Camera	rcamera;
	GameObject plane;
	
	/// <summary>
	/// Set by Bake and cleared by LateUpdate, so several Bake calls within one frame lead to a
	/// single render.
	/// </summary>
	private bool BakeScheduled = false;

	/// <summary>
	/// Screen size and resize factor from the last build. Unless forced, EnableBaking returns early
	/// when these match and the camera exists, and in that case it schedules no bake.
	/// </summary>
	private int oldWidth, oldHeight;
	private float oldResizeKoef;

	private const int BakerLayer = 12;
    private const int NGUILayer = 9;
    private const int BakedNGUILayer = 13;

	public void ManualStart()
	{
		if (QualityDetection.IsAtmost(Quality.Mid) && GameUIPanel.EnableBaker())
        {
			EnableBaking();
		}
		else
		{
			DisableBaking();
		}
	}

	public void EnableBaking(bool forced = false)
	{
		if (!forced && Math.Abs(oldResizeKoef - GuiBase.resizeKoef) < 0.0001f && oldWidth == Screen.width && oldHeight == Screen.height && rcamera != null)
		{
			return;
		}

		oldWidth = Screen.width;
		oldHeight = Screen.height;
		oldResizeKoef = GuiBase.resizeKoef;

		float bottomPanelScale = GameUIPanel.GetBottomPanelScale();
		float scale = GuiBase.mainCameraHeight;

		if (renderTexture != null)
		{
			Destroy(renderTexture);
		}

		if (plane != null)
		{
			Destroy(plane.GetComponent<Renderer>().sharedMaterial);
			Destroy(plane);
		}

		// The texture covers only a fraction of the screen height; for example, scale 0.25 on a
		// 1080-pixel screen gives 270 rows.
		renderTexture = new RenderTexture(Screen.width, (int)(Screen.height * scale), 24);
		renderTexture.DiscardContents();
		renderTexture.name = "BakerRenderTexture";

		if (rcamera == null)
		{
			var rcameraObject = new GameObject();
			rcameraObject.name = "BakeCamera";
			rcamera = rcameraObject.AddComponent<Camera>();
		}

		rcamera.clearFlags = CameraClearFlags.Color;
		rcamera.targetTexture = renderTexture;
		rcamera.orthographicSize = scale;
		rcamera.rect = new Rect(0, 0, 1.0f / scale, 1);
		rcamera.transform.parent = Anchor.transform;
		// Puts the camera at half the baked strip's height in anchor units, matching the quad
		// whose bottom edge sits at the anchor origin.
		rcamera.transform.localPosition = new Vector3(0, Screen.height * scale / 2.0f / GuiBase.resizeKoef / bottomPanelScale, -500);
		rcamera.transform.localScale = Vector3.one;
		rcamera.orthographic = true;
		rcamera.cullingMask = 1 << BakedNGUILayer;
		// Kept disabled so it draws only through the explicit Render call in LateUpdate.
		rcamera.enabled = false;
		rcamera.renderingPath = RenderingPath.Forward;
		
		// The GUI camera stops drawing the baked layer, because the quad now shows it.
		GuiBase.GuiCamera.cullingMask &= ~(1 << BakedNGUILayer);

		plane = new GameObject("Bottom Panel Baked");
		plane.transform.parent = Anchor.transform;
		plane.transform.localPosition = new Vector3(0, 0, 35f);

		plane.AddComponent<MeshRenderer>();
		plane.GetComponent<Renderer>().sharedMaterial = new Material(Shader.Find("Unlit/NoFog"));
		plane.GetComponent<Renderer>().sharedMaterial.mainTexture = renderTexture;
		plane.GetComponent<Renderer>().castShadows = false;
		plane.GetComponent<Renderer>().receiveShadows = false;
		plane.transform.localScale = new Vector3(Screen.width, scale * Screen.height) / GuiBase.resizeKoef / bottomPanelScale;
		var meshFilter = plane.AddComponent<MeshFilter>();
		// The pivot (0.5, 0) puts the unit quad's bottom centre at its local origin, and the UVs
		// map the whole texture.
		meshFilter.mesh = CreateMesh(new Vector3(1, 1), new Vector2(.5f, .0f),
                      new[] {
                          new Vector2(0, 0),
                          new Vector2(0, 1),
                          new Vector2(1, 1),
                          new Vector2(1, 0)
                      });

		plane.layer = NGUILayer;

		Bake();
	}

	public void DisableBaking()
	{
		if (rcamera == null)
		{
			return;
		}

		if (rcamera != null)
		{
			Destroy(rcamera.gameObject);
		}
		if (renderTexture != null)
		{
			Destroy(renderTexture);
		}
		
		if (plane != null)
		{
			Destroy(plane.GetComponent<Renderer>().sharedMaterial);
			Destroy(plane);
		}

		GuiBase.GuiCamera.cullingMask |= (1 << BakedNGUILayer);
	}

	// Rebakes res
	public void Bake()
	{
		BakeScheduled = true;
	}

    void LateUpdate()
    {
		if (BakeScheduled && rcamera != null)
		{
			BakeScheduled = false;
			// Fog is turned off only for this render, so no fog is baked into the texture.
			bool oldFog = RenderSettings.fog;
			RenderSettings.fog = false;
			rcamera.Render();
			RenderSettings.fog = oldFog;
		}
    }

	static Mesh CreateMesh( Vector2 size, Vector2 zero, Vector2[] uv )
    {
        Vector3[] vertices = new Vector3[] {
            new Vector3 (0, 0, 0),
            new Vector3 (0, size.y, 0),
            new Vector3 (size.x, size.y, 0),
            new Vector3 (size.x, 0.0f, 0)
        };

        // Example: size (1,1) and zero (0.5,0) give an offset of (0.5,0), so the corners span x
        // from -0.5 to 0.5 and y from 0 to 1.
        Vector3 pivotOffset = Vector2.Scale(zero, size);

        for (int i = 0; i < vertices.Length; i++)
            vertices[i] = vertices[i] - pivotOffset;

        int[] triangles = new int[] { 0, 1, 2, 0, 2, 3 };

        Mesh mesh = new Mesh() {
            vertices = vertices,
            uv = uv,
            triangles = triangles,
        };

        mesh.RecalculateNormals();
		mesh.RecalculateBounds();

        return mesh;
    }
}
