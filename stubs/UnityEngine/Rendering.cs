// Stand-in for Unity's rendering types (Renderer, Material, Shader, textures, Mesh, Gizmos, Graphics, GL):
// they keep their state and draw nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	public class Renderer : Component
	{
		Material m_Material;
		bool m_Own;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return m_Material; } set { m_Material = value; m_Own = false; } }
		// Like Unity, the first use of .material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				if (!m_Own) { m_Material = m_Material == null ? new Material((Shader)null) : new Material(m_Material); m_Own = true; }
				return m_Material;
			}
			set { sharedMaterial = value; }
		}
	}

	public class MeshRenderer : Renderer { }

	public class TrailRenderer : Renderer
	{
		public bool autodestruct { get; set; }
	}

	public class Shader : Object
	{
		/// <summary>
		/// Every call gives a new Shader with that name, even for a name no shader has, where Unity
		/// returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		Dictionary<string, object> m_Props = new Dictionary<string, object>();
		Material() : this((Shader)null) { }
		public Material(Shader shader) { this.shader = shader; name = shader == null ? "" : shader.name; }
		public Material(Material source) { shader = source.shader; name = source.name; m_Props = new Dictionary<string, object>(source.m_Props); }
		public Shader shader { get; set; }
		public Texture mainTexture { get { object t; return m_Props.TryGetValue("_MainTex", out t) ? (Texture)t : null; } set { SetTexture("_MainTex", value); } }
		public void SetColor(string n, Color c) { m_Props[n] = c; }
		public void SetFloat(string n, float f) { m_Props[n] = f; }
		public void SetVector(string n, Vector4 v) { m_Props[n] = v; }
		public void SetTexture(string n, Texture t) { m_Props[n] = t; }
		public bool SetPass(int pass) { return true; }
	}

	public class Texture : Object
	{
		internal int m_Width, m_Height;
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Texture2D() { }
		public Texture2D(int width, int height) { m_Width = width; m_Height = height; }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true) { }
		public void Apply() { }
		// Takes the size from a PNG or JPEG header; the pixels stay blank.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P') { m_Width = Be(data, 16); m_Height = Be(data, 20); return true; }
			if (data[0] != 0xFF || data[1] != 0xD8) return false;
			for (int i = 2; i + 9 < data.Length; i += 2 + (data[i + 2] << 8 | data[i + 3]))
				if (data[i] == 0xFF && data[i + 1] >= 0xC0 && data[i + 1] <= 0xC2) { m_Height = data[i + 5] << 8 | data[i + 6]; m_Width = data[i + 7] << 8 | data[i + 8]; break; }
			return true;
		}
		static int Be(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) { m_Width = width; m_Height = height; }
		public int antiAliasing { get; set; } = 1;
		public bool Create() { return true; }
		public bool IsCreated() { return true; }
		public void MarkRestoreExpected() { }
		public void DiscardContents() { }
	}

	public class Mesh : Object
	{
		public Vector3[] vertices { get; set; } = new Vector3[0];
		public Bounds bounds { get; set; }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh { get; set; }
		public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 a, Vector3 b) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture src, RenderTexture dest) { }
	}

	public static class GL
	{
		public const int QUADS = 7;
		public static void Begin(int mode) { }
		public static void End() { }
		public static void Vertex3(float x, float y, float z) { }
		public static void TexCoord(Vector3 v) { }
		public static void Color(Color c) { }
	}
}
