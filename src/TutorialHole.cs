/*
 * Reshapes a 16-vertex mesh and its collider mesh, in play and in edit mode, into a grid. The
 * grid's columns lie at x = ±width and ±radius, and its rows at y = ±height and ±radius, leaving a
 * central square of half-size radius. Each Update re-fetches the meshes, clamps the sizes,
 * rewrites the vertices and rebuilds the collider.
 */
using System.Linq;

using UnityEngine;

[ExecuteInEditMode()]
public class TutorialHole : MonoBehaviour
{
	public MeshFilter tutorialMesh;

	private MeshCollider meshCollider;
	private Mesh theMesh;
	private Mesh theColliderMesh;
	private Vector3[] verts;

	public float radius = 0.5f;
	public float width = 1.5f;
	public float height = 1.5f;

    void Start()
	{
		meshCollider = tutorialMesh.GetComponent<MeshCollider>();
        // sharedMesh is edited in place, so the change reaches every object that uses the same
        // mesh asset.
        theMesh = tutorialMesh.sharedMesh;
		theColliderMesh = meshCollider.sharedMesh;
        verts = theMesh.vertices;
    }

	/// <summary>
	/// Keeps -width ≤ -radius ≤ radius ≤ width, and the same for height. For example, radius -2
	/// with width 1.5 becomes radius 2 with width 2.
	/// </summary>
	private void fixSizes()
	{
		radius = Mathf.Abs(radius);
		width = Mathf.Max(width, radius);
		height = Mathf.Max(height, radius);
	}


	private void setVerts() //задать вершины
	{
		// The mesh must have at least 16 vertices; its existing triangles decide which grid cells
		// are filled.
		verts[2] = new Vector3(width, -height, 0);
		verts[15] = new Vector3(-width, -height, 0);

		verts[6] = new Vector3(width, height, 0);
		verts[13] = new Vector3(-width, height, 0);

		verts[7] = new Vector3(radius, height, 0);
		verts[8] = new Vector3(-radius, radius, 0);

		verts[3] = new Vector3(radius, -radius, 0);
		verts[11] = new Vector3(-radius, -height, 0);

		verts[0] = new Vector3(radius, -height, 0);
		verts[10] = new Vector3(-radius, -radius, 0);

		verts[5] = new Vector3(radius, radius, 0);
		verts[9] = new Vector3(-radius, height, 0);

		verts[1] = new Vector3(width, -radius, 0);
		verts[4] = new Vector3(width, radius, 0);

		verts[12] = new Vector3(-width, radius, 0);
		verts[14] = new Vector3(-width, -radius, 0);

		theMesh.vertices = verts;
		theMesh.RecalculateBounds();

		theColliderMesh.vertices = verts;
		theColliderMesh.RecalculateBounds();

		// Clearing and then reassigning sharedMesh makes the MeshCollider rebuild from the edited
		// vertices.
		meshCollider.sharedMesh = null;
		meshCollider.sharedMesh = theColliderMesh;
	}

    void Update()
	{
		// Start runs every frame so that changed references and vertex arrays are picked up before
		// the sizes are clamped and the vertices written.
		Start();
		fixSizes();
		setVerts();
    }
}
