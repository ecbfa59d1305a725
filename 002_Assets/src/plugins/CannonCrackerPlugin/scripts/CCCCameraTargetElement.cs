/*
 * Draws up to two trajectories as textured quad strips with immediate-mode GL in OnPostRender,
 * which Unity calls for scripts on a camera. The previous shot's path is drawn in translucent
 * gray. The current path is drawn in green with a scrolling texture, opaque when WeaponReady was
 * set true and half-alpha otherwise. The line material loads lazily from Resources during Update,
 * so nothing is drawn until it exists. Other code supplies the point arrays and the hide flags
 * through the public fields.
 */
using UnityEngine;

[System.Reflection.ObfuscationAttribute(Exclude = true)]
 public class CCCCameraTargetElement : MonoBehaviour
{
    public Color LineColor;
    public Vector3 BeginLine;
    public Vector3 EndLine;
    public bool HideLine = false;
    public Vector3[] ballisticPathPoints;
    public bool HideBallisticPath = false;
    public float Power;

    public Color lastBallisticPathColor;
    public Vector3[] lastBallisticPathPoints;
    public bool HideLastBallisticPath = false;

    private Material m_LineMat;
    /// <summary>
    /// Scroll offset for the animated path. It drops 1.5 per second and is wrapped back by 100 once
    /// it passes -100.
    /// </summary>
    private float m_fTexAnim = 0.0f;
    private bool m_bWeaponReady = false;

    static private Color s_GreenHalfAlpha = new Color(0.0f, 1.0f, 0.0f, 0.5f);

    public bool WeaponReady
    {
        set
        {
            m_bWeaponReady = value;
        }
    }

    private void Update()
    {
        CreateLineMaterial();
    }

    void CreateLineMaterial()
    {
        if (m_LineMat == null)
        {
           m_LineMat = Resources.Load("Materials/TrajectoryMat", typeof(Material)) as Material;
        }
    }
    void OnPostRender()
    {
        m_fTexAnim -= 1.5f * Time.deltaTime;
        if (m_fTexAnim < -100.0f)
        {
            m_fTexAnim += 100.0f;
        }
        Color noAlpha = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        Color color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        if (!HideLastBallisticPath)
        {
            // The previous path is not animated, so its texture does not scroll.
            DrawPath(m_LineMat, lastBallisticPathPoints, new Color(0.5f, 0.5f, 0.5f, 0.5f), noAlpha, false);
        }

        if (!HideBallisticPath)
        {
            DrawPath(m_LineMat, ballisticPathPoints, m_bWeaponReady ? Color.green : s_GreenHalfAlpha, noAlpha, true);
        }

    }

    void DrawPath(Material _LineMaterial, Vector3[] _Path, Color _ColorOpaque, Color _ColorInvisible, bool _animated)
    {       
        // A path needs at least two points to form a segment.
        if (_LineMaterial == null || _Path == null || _Path.Length < 2)
        {
            return;
        }

        // Each point except the last gives one pair of side vertices, and a quad joins each pair
        // to the next. For example, 5 points give 4 pairs and 3 quads.
        Vector3[] linePoints = new Vector3[(_Path.Length - 1) * 2];
        float[] texOffsets = new float[_Path.Length - 1];
        Color[] lineColors = new Color[_Path.Length - 1];

        float currentLineLength = 0.0f;

        // SetPass comes before GL.Begin so the material's first pass applies to the immediate-mode
        // geometry.
        _LineMaterial.SetPass(0);
        // Convert path to thick line
        for (int i = 0; i<_Path.Length - 1; i++)
        {
            Vector3 p1 = _Path[i + 0];
            Vector3 p2 = _Path[i + 1];
            Vector3 dir = p2 - p1;
            float distance = dir.magnitude;
            // The color fades in over the first 50 units of path. A segment that starts 25 units
            // along gets the halfway blend.
            lineColors[i] = Color.Lerp(_ColorInvisible, _ColorOpaque, CUtils.Clamp(currentLineLength / 50.0f, 0.0f, 1.0f));
            // The texture advances about 0.055 per unit of length, so a 20-unit segment spans
            // about 1.1.
            texOffsets[i] = distance * 0.033f * 5.0f/3.0f;
            // Crossing with -forward gives a perpendicular in the XY plane, scaled to 3 for a
            // strip 6 units wide. Two equal consecutive points give a zero offset.
            Vector3 offset = Vector3.Cross(dir, -Vector3.forward);
            offset.Normalize();
            offset *= 3.0f;
            linePoints[i * 2] =     new Vector3(p1.x + offset.x, p1.y + offset.y, p1.z + offset.z);
            linePoints[i * 2 + 1] = new Vector3(p1.x - offset.x, p1.y - offset.y, p1.z - offset.z);

            currentLineLength += distance;
        }

        // mirror colors
        for (int i = 0; i < lineColors.Length/2; i++)
        {
            lineColors[lineColors.Length - 1 -i] = lineColors[i];
        }

        // draw line
        float offsety = 0;
        if (_animated)
        {
            offsety = m_fTexAnim;
        }
        GL.Begin(GL.QUADS);
        for (int i = 0; i < linePoints.Length - 2; i+=2)
        {
            // The v coordinate grows by the length-based offset of this segment. u runs from 0 on
            // one side of the strip to 1 on the other.
            float offsetyNext = offsety + texOffsets[i/2];
            //first Quad
            GL.Color(lineColors[i/2]);
            GL.TexCoord(new Vector3(0.0f, offsety, 0.0f));
            GL.Vertex3(linePoints[i].x, linePoints[i].y, linePoints[i].z);

            GL.Color(lineColors[i/2 + 1]);
            GL.TexCoord(new Vector3(0.0f, offsetyNext, 0.0f));
            GL.Vertex3(linePoints[i + 2].x, linePoints[i + 2].y, linePoints[i + 2].z);
            GL.TexCoord(new Vector3(1.0f, offsetyNext, 0.0f));
            GL.Vertex3(linePoints[i + 3].x, linePoints[i + 3].y, linePoints[i + 3].z);

            GL.Color(lineColors[i/2]);
            GL.TexCoord(new Vector3(1.0f, offsety, 0.0f));
            GL.Vertex3(linePoints[i + 1].x, linePoints[i + 1].y, linePoints[i + 1].z);

            offsety = offsetyNext;

        }
        GL.End();
    }
}
