// Stand-in for Unity's rendering types (Renderer, Material, Shader, textures, Mesh, LineRenderer, Gizmos, Graphics, GL):
// they keep their state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Renderer : Component
	{
		Material[] m_Materials = new Material[1];
		public bool enabled { get; set; } = true;
		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }
		public int sortingOrder { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public Material sharedMaterial { get { return m_Materials.Length > 0 ? m_Materials[0] : null; } set { if (m_Materials.Length == 0) m_Materials = new Material[1]; m_Materials[0] = value; } }
		public Material[] sharedMaterials { get { return (Material[])m_Materials.Clone(); } set { m_Materials = (Material[])value.Clone(); } }
		// Like Unity, the first use of .material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				Material m = sharedMaterial;
				if (m == null || !m.m_Instance) { m = m == null ? new Material((Shader)null) : new Material(m); m.m_Instance = true; sharedMaterial = m; }
				return m;
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials { get { if (m_Materials.Length > 0) { Material m = material; } return sharedMaterials; } set { sharedMaterials = value; } }
		public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
	}

	public class MeshRenderer : Renderer { }

	public class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		internal bool m_Instance;
		Dictionary<string, object> m_Props = new Dictionary<string, object>();
		Material() : this((Shader)null) { }
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source) { shader = source.shader; name = source.name; m_Props = new Dictionary<string, object>(source.m_Props); renderQueue = source.renderQueue; }
		public Shader shader { get; set; }
		public int renderQueue { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_Offset", Vector2.zero); } set { m_Props["_MainTex_ST_Offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_Scale", Vector2.one); } set { m_Props["_MainTex_ST_Scale"] = value; } }
		T Get<T>(string n, T d) { object v; return m_Props.TryGetValue(n, out v) && v is T ? (T)v : d; }
		public bool HasProperty(string n) { return m_Props.ContainsKey(n); }
		public Color GetColor(string n) { return Get(n, Color.white); }
		public void SetColor(string n, Color c) { m_Props[n] = c; }
		public Vector4 GetVector(string n) { return Get(n, Vector4.zero); }
		public void SetVector(string n, Vector4 v) { m_Props[n] = v; }
		public bool SetPass(int pass) { return true; }
		public float GetFloat(string n) { return Get(n, 0f); }
		public void SetFloat(string n, float f) { m_Props[n] = f; }
		public Texture GetTexture(string n) { return Get<Texture>(n, null); }
		public void SetTexture(string n, Texture t) { m_Props[n] = t; }
		public void CopyPropertiesFromMaterial(Material m) { m_Props = new Dictionary<string, object>(m.m_Props); }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public virtual int width { get { return m_Width; } set { m_Width = value; } }
		public virtual int height { get { return m_Height; } set { m_Height = value; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		Texture2D() : this(0, 0) { }
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; m_Pixels = new Color[width * height]; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { this.format = format; }
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public Color GetPixel(int x, int y) { return m_Pixels[Mathf.Clamp(y, 0, m_Height - 1) * m_Width + Mathf.Clamp(x, 0, m_Width - 1)]; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = c; }
		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] c) { m_Pixels = (Color[])c.Clone(); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
		// Takes the size from a PNG or JPEG header; the pixels stay blank.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P') { m_Width = Be(data, 16); m_Height = Be(data, 20); }
			else if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 9 < data.Length; i += 2 + (data[i + 2] << 8 | data[i + 3]))
					if (data[i] == 0xFF && data[i + 1] >= 0xC0 && data[i + 1] <= 0xC2) { m_Height = data[i + 5] << 8 | data[i + 6]; m_Width = data[i + 7] << 8 | data[i + 8]; break; }
			}
			else return false;
			m_Pixels = new Color[m_Width * m_Height];
			return true;
		}
		static int Be(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; this.depth = depth; }
		public int depth { get; set; }
		public int antiAliasing { get; set; } = 1;
		public void MarkRestoreExpected() { }
		public void DiscardContents() { }
		public static RenderTexture active { get; set; }
		public bool Create() { return true; }
		public void Release() { }
		public bool IsCreated() { return true; }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public int[] triangles { get; set; } = new int[0];
		public Vector2[] uv { get; set; } = new Vector2[0];
		public Color[] colors { get; set; } = new Color[0];
		public Vector3[] normals { get; set; } = new Vector3[0];
		public Bounds bounds { get; set; }
		public void Clear() { vertices = new Vector3[0]; triangles = new int[0]; uv = new Vector2[0]; colors = new Color[0]; normals = new Vector3[0]; }
		public void RecalculateBounds()
		{
			Bounds b = new Bounds(vertices.Length > 0 ? vertices[0] : Vector3.zero, Vector3.zero);
			foreach (Vector3 v in vertices) b.Encapsulate(v);
			bounds = b;
		}
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		Mesh m_Mesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		public Mesh mesh { get { if (m_Mesh == null) m_Mesh = new Mesh(); return m_Mesh; } set { m_Mesh = value; } }
	}

	public class LineRenderer : Renderer
	{
		Vector3[] m_Positions = new Vector3[0];
		public bool useWorldSpace { get; set; } = true;
		public void SetVertexCount(int n) { System.Array.Resize(ref m_Positions, n); }
		public int positionCount { get { return m_Positions.Length; } set { SetVertexCount(value); } }
		public void SetPosition(int i, Vector3 p) { m_Positions[i] = p; }
		public Vector3 GetPosition(int i) { return m_Positions[i]; }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
	}

	public class TrailRenderer : Renderer
	{
		public bool autodestruct { get; set; }
		public float time { get; set; } = 5;
		public float startWidth { get; set; } = 1;
		public float endWidth { get; set; } = 1;
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;
		public static void DrawLine(Vector3 a, Vector3 b) { }
		public static void DrawWireCube(Vector3 c, Vector3 s) { }
		public static void DrawCube(Vector3 c, Vector3 s) { }
		public static void DrawWireSphere(Vector3 c, float r) { }
		public static void DrawSphere(Vector3 c, float r) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture src, RenderTexture dest) { }
		public static void Blit(Texture src, RenderTexture dest, Material mat) { }
	}

	public static class GL
	{
		public const int TRIANGLES = 4, TRIANGLE_STRIP = 5, QUADS = 7, LINES = 1;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex(Vector3 v) { }
		public static void Vertex3(float x, float y, float z) { }
		public static void TexCoord(Vector3 v) { }
		public static void TexCoord2(float x, float y) { }
		public static void Color(Color c) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void LoadOrtho() { }
	}
}
