/*
 * Builds a flat disc mesh of wedges around a centre and draws only a fraction of them, so the disc
 * works as a radial progress fill. Start creates the vertices once and then builds the triangles.
 * set_percent_complete only stores the value until the mesh exists; Start then applies it.
 */
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(MeshRenderer))]
public class CircleMesh : MonoBehaviour
{
    [SerializeField]
    private int m_num_divisions = 60;
    [SerializeField]
    private float m_radius = 1.0f;

    /// <summary>
    /// Defaults to 1, so the disc is drawn full unless set_percent_complete is called.
    /// </summary>
    private float m_percent_complete = 1.0f;

    private int m_num_active_divisions = 0;

    Vector3[] m_vertices;
    Vector2[] m_uvs;
    int[] m_triangles;

    Mesh m_mesh;

    // Use this for initialization
    public void Start()
    {
        MeshFilter mesh_filter = gameObject.GetComponent<MeshFilter>();

        if (mesh_filter != null)
        {
            m_mesh = gameObject.GetComponent<MeshFilter>().mesh;
            create_circle();
        }

        update_percent_complete();
    }

    public void set_percent_complete(float percent)
    {
        m_percent_complete = Mathf.Clamp(percent, 0, 1);
        if (m_mesh != null)
        {
            update_percent_complete();
        }
    }

    /// <summary>
    /// Rim vertices start at the top (0,1) and step toward +x, and the last vertex is the centre.
    /// UVs map the unit circle into the 0..1 square, with the centre at 0.5,0.5.
    /// </summary>
    private void create_circle()
    {
        m_mesh.Clear();

        // generate vertices
        m_vertices = new Vector3[m_num_divisions + 1];
        m_uvs = new Vector2[m_vertices.Length];

        float theta_scale = 2.0f * Mathf.PI / m_num_divisions;

        for (int i = 0; i < m_num_divisions; ++i)
        {
            float x = Mathf.Sin(i * theta_scale);
            float y = Mathf.Cos(i * theta_scale);
            m_vertices[i] = new Vector3(x, y, 0) * m_radius;
            m_uvs[i] = new Vector2(0.5f * x + 0.5f, 0.5f * y + 0.5f);
        }
        m_vertices[m_vertices.Length - 1] = new Vector3(0, 0, 0);
        m_uvs[m_uvs.Length - 1] = new Vector2(0.5f, 0.5f);

        m_mesh.vertices = m_vertices;
        m_mesh.uv = m_uvs;
    }

    private void update_percent_complete()
    {
        // Truncates: 60 divisions at 0.375 give 22 wedges. A value from 0.01 up to one wedge, such
        // as 0.01 giving 0.6, is raised to 1 wedge so small progress still shows.
        m_num_active_divisions = (int)(m_num_divisions * m_percent_complete);
        if (m_num_active_divisions == 0 && m_percent_complete >= 0.01f)
        {
            m_num_active_divisions = 1;
        }
        // generate triangles
        int triangles_index = 0;
        m_triangles = new int[m_num_active_divisions * 3];
        for (int i = 0; i < m_num_active_divisions * 3; i += 3)
        {
            // Each wedge is the triangle centre, rim i, rim i+1.
            m_triangles[i] = m_vertices.Length - 1;
            m_triangles[i + 1] = triangles_index;
            m_triangles[i + 2] = triangles_index + 1;
            triangles_index++;
        }
        // When the disc is full, the last wedge's i+1 would be the centre's index, so it is
        // pointed back to rim vertex 0 to close the ring.
        if (m_num_active_divisions == m_num_divisions)
        {
            m_triangles[m_triangles.Length - 1] = 0;
        }
        m_mesh.triangles = m_triangles;
        m_mesh.RecalculateNormals();
    }
}
