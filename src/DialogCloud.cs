/*
 * A speech-bubble mesh that follows a speaking monster. Awake copies the mesh's vertex, UV and
 * triangle arrays. SetSize and SetDelta move chosen vertices to the frame edges or the tail tip,
 * and they rebuild the mesh only when a value changes. Configure sizes the bubble from its
 * localized label, attaches the speaker, registers with the background camera's dialog list and
 * wires clicks to the SimpleDialog. Each ManualUpdate call re-clamps the position and re-aims the
 * tail.
 */
using UnityEngine;

public class DialogCloud : Script
{
    private MeshFilter meshFilter;
    private Vector3[] Vertextes;
    private Vector2[] TexCoords;
    private int[] Triangles;
    private const float b = 0.2f;
    private Monster speaker;
    private const int GuiButtonWidth = 100;
    public UILabel uilabel;
    private const float Scale = 0.006f;

    private void Awake()
    {
        meshFilter = GetComponent<MeshFilter>();
        // Edits go to these copies and are written back whole in UpdateMesh.
        Vertextes = (Vector3[]) meshFilter.mesh.vertices.Clone();
        TexCoords = (Vector2[]) meshFilter.mesh.uv.Clone();
        Triangles = (int[]) meshFilter.mesh.triangles.Clone();
    }

    public void SetSize(Vector2 size)
    {
        // Changes under 0.0001 on both axes skip the rebuild.
        if (Mathf.Abs(Size.x - size.x) > 0.0001f || Mathf.Abs(Size.y - size.y) > 0.0001f)
        {
            Size = size;
            UpdateMesh();
        }
    }

    public void SetDelta(Vector2 delta)
    {
        if (Mathf.Abs(SayerDelta.x - delta.x) > 0.0001f || Mathf.Abs(SayerDelta.y - delta.y) > 0.0001f)
        {
            SayerDelta = delta;
            UpdateMesh();
        }
    }

    /// <summary>
    /// Size is a half-extent. Vertices sit in columns at ±Size.x and 0.2 inside them, and in rows
    /// the same way; for Size (2, 1) the columns are -2, -1.8, 1.8, 2 and the rows are -1, -0.8,
    /// 0.8, 1. Vertex 14 is the tail tip placed at SayerDelta. The index groups depend on the
    /// source mesh's vertex order.
    /// </summary>
    private void UpdateMesh()
    {
        SetX(-Size.x, 0, 7, 8, 9);
        SetX(-Size.x + 0.2f, 2, 1, 5, 22);
        SetX(Size.x - 0.2f, 16, 13, 12, 21);
        SetX(Size.x, 17, 18, 19, 20);
        SetY(-Size.y, 0, 2, 4, 10, 11, 15, 16, 17);
        SetY(-Size.y + 0.2f, 7, 1, 3, 6, 13, 18);
        SetY(Size.y - 0.2f, 8, 5, 12, 19);
        SetY(Size.y, 9, 22, 21, 20);
        SetY(SayerDelta.y, 14);
        SetX(SayerDelta.x, 14);
        var mesh = meshFilter.mesh == null ? (meshFilter.mesh = new Mesh()) : meshFilter.mesh;
        mesh.name = "DialogCloud";
        mesh.triangles = Triangles;
        mesh.uv = TexCoords;
        mesh.vertices = Vertextes;
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
    }

    private void SetX(float x, params int[] ints)
    {
        foreach (var i in ints)
        {
            Vertextes[i].x = x;
        }
    }

    private void SetY(float y, params int[] ints)
    {
        foreach (var i in ints)
        {
            Vertextes[i].y = y;
        }
    }

    private Vector2 Size = new Vector2(2f, 1f);
    private Vector2 SayerDelta = new Vector2(0.6f, 0.6f);

    public void SetSpeaker(Monster monster)
    {
        speaker = monster;
        transform.position = GetCloudPosition();
    }

    private Vector3 GetCloudPosition()
    {
        if (speaker == null)
        {
            Debug.Log("Speaker is DEAD!");
            return Vector3.zero;
        }

        // The bubble rises by 1/20 of any horizontal distance from the camera beyond 15 units. A
        // speaker 25 units away gets xt = 10, which adds 0.5 to the height.
        var xt = Mathf.Max(0f, Mathf.Abs(speaker.transform.position.x - The.camera.transform.position.x) - 15f);
        var position = speaker.transform.position + speaker.config.UnitLevelConfig.HealthBarOffset + new Vector3(0, (0.5f + Size.y) + xt / 20, 0);
        // Two screen corners, inset 100 pixels at left and right, are projected to the speaker's
        // depth. The centre is then clamped so the half-extents stay between them.
        var worldMin = SdUtils.ScreenToGame(new Vector2(GuiButtonWidth, Screen.height), position.z);
        var worldMax = SdUtils.ScreenToGame(new Vector2(Screen.width - GuiButtonWidth, 0f), position.z);
        var screenLeft = worldMin.x + Size.x;
        var screenRight = worldMax.x - Size.x;
        var screenBottom = worldMin.y - Size.y;
        var screenUp = worldMax.y + Size.y;
        position.x = Mathf.Clamp(position.x, screenLeft, screenRight);
        position.y = Mathf.Clamp(position.y, screenUp, screenBottom);
        return position;
    }

    public void ManualUpdate()
    {
        if (speaker != null)
        {
            transform.position = GetCloudPosition();
            // The offset runs from the bubble centre to the speaker's health-bar point, with z
            // dropped, so the tail tip points at the speaker.
            var delta = (Vector2) (speaker.transform.position + speaker.config.UnitLevelConfig.HealthBarOffset - transform.position);
            SetDelta(delta);
        }
    }

    public SimpleDialog Configure(DialogConfig config)
    {
        uilabel.text = Localization.Get(config.Text);
        // Label pixels are scaled by 0.006 and padded by 0.3, so a 200×50 label gives Size (1.5,
        // 0.6). Size must be set before SetSpeaker, which uses it for positioning.
        SetSize(new Vector2(uilabel.width, uilabel.height) * Scale + new Vector2(0.3f, 0.3f));
        SetSpeaker(config.Speaker);
        The.gameLogic.BackgroundCamera.dialogs.Add(this);
        var dialog = GetComponent<SimpleDialog>();
        dialog.ManualStart(config);
        var collider = GetComponent<BoxCollider>();
        // Doubled because Size holds half-extents.
        collider.size = Size * 2f;
        UIEventListener.Get(gameObject).onClick = a => { dialog.DefaultButtonClick(); };
        return dialog;
    }
}
