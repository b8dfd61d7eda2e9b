// Stand-in for the Unity engine: renderers, Material, Shader, Texture, Mesh, MeshFilter, Font, TextMesh, GUIText, GUI, RenderSettings, QualitySettings (state only, nothing drawn).
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();
		static readonly Dictionary<string, int> s_Ids = new Dictionary<string, int>();
		static readonly Dictionary<int, object> s_Globals = new Dictionary<int, object>();

		public int maximumLOD = -1;
		public bool isSupported { get { return true; } }

		/// Every shader name is known here: Find returns one shared Shader per name.
		public static Shader Find(string name)
		{
			if (name == null) return null;
			Shader s;
			if (!s_Shaders.TryGetValue(name, out s) || s == null)
			{
				s = new Shader();
				s.name = name;
				s_Shaders[name] = s;
			}
			return s;
		}

		public static int PropertyToID(string name)
		{
			int id;
			if (!s_Ids.TryGetValue(name, out id))
			{
				id = s_Ids.Count + 1;
				s_Ids[name] = id;
			}
			return id;
		}

		internal static void ResetGlobals() { s_Globals.Clear(); }

		public static void SetGlobalColor(string name, Color value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalFloat(string name, float value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalVector(string name, Vector4 value) { s_Globals[PropertyToID(name)] = value; }
		public static void SetGlobalTexture(string name, Texture value) { s_Globals[PropertyToID(name)] = value; }
		public static Color GetGlobalColor(string name) { object v; return s_Globals.TryGetValue(PropertyToID(name), out v) && v is Color ? (Color)v : default(Color); }
		public static float GetGlobalFloat(string name) { object v; return s_Globals.TryGetValue(PropertyToID(name), out v) && v is float ? (float)v : 0f; }
		public static Vector4 GetGlobalVector(string name) { object v; return s_Globals.TryGetValue(PropertyToID(name), out v) && v is Vector4 ? (Vector4)v : default(Vector4); }
	}

	public class Texture : Object
	{
		public int width;
		public int height;
		public int anisoLevel = 1;
		public TextureWrapMode wrapMode;
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public enum TextureWrapMode { Repeat = 0, Clamp = 1 }
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture2D : Texture
	{
		Color[] m_Pixels;

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
			m_Pixels = new Color[width * height];
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height) { }

		public Color GetPixel(int x, int y)
		{
			if (width == 0 || height == 0) return default(Color);
			x = Mathf.Clamp(x, 0, width - 1);
			y = Mathf.Clamp(y, 0, height - 1);
			return m_Pixels[y * width + x];
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			m_Pixels[y * width + x] = color;
		}

		public Color[] GetPixels() { return (Color[])m_Pixels.Clone(); }
		public void SetPixels(Color[] colors) { if (colors != null && colors.Length == m_Pixels.Length) m_Pixels = (Color[])colors.Clone(); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> m_Props = new Dictionary<int, object>();
		public Shader shader;
		public int renderQueue = -1;

		public Material(Shader shader)
		{
			this.shader = shader;
			name = "";
		}

		public Material(Material source)
		{
			shader = source.shader;
			name = source.name;
			renderQueue = source.renderQueue;
			foreach (KeyValuePair<int, object> kv in source.m_Props) m_Props[kv.Key] = kv.Value;
		}

		public void CopyPropertiesFromMaterial(Material mat)
		{
			foreach (KeyValuePair<int, object> kv in mat.m_Props) m_Props[kv.Key] = kv.Value;
		}

		T Get<T>(int id, T fallback)
		{
			object v;
			if (m_Props.TryGetValue(id, out v) && v is T) return (T)v;
			return fallback;
		}

		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }

		public bool HasProperty(string name) { return m_Props.ContainsKey(Shader.PropertyToID(name)); }
		public bool HasProperty(int nameID) { return m_Props.ContainsKey(nameID); }

		public void SetColor(string name, Color value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetColor(int nameID, Color value) { m_Props[nameID] = value; }
		public Color GetColor(string name) { return Get(Shader.PropertyToID(name), Color.white); }
		public Color GetColor(int nameID) { return Get(nameID, Color.white); }

		public void SetFloat(string name, float value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetFloat(int nameID, float value) { m_Props[nameID] = value; }
		public float GetFloat(string name) { return Get(Shader.PropertyToID(name), 0f); }
		public float GetFloat(int nameID) { return Get(nameID, 0f); }

		public void SetInt(string name, int value) { SetFloat(name, value); }
		public int GetInt(string name) { return (int)GetFloat(name); }

		public void SetVector(string name, Vector4 value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetVector(int nameID, Vector4 value) { m_Props[nameID] = value; }
		public Vector4 GetVector(string name) { return Get(Shader.PropertyToID(name), Vector4.zero); }
		public Vector4 GetVector(int nameID) { return Get(nameID, Vector4.zero); }

		public void SetTexture(string name, Texture value) { m_Props[Shader.PropertyToID(name)] = value; }
		public void SetTexture(int nameID, Texture value) { m_Props[nameID] = value; }
		public Texture GetTexture(string name) { return Get<Texture>(Shader.PropertyToID(name), null); }
		public Texture GetTexture(int nameID) { return Get<Texture>(nameID, null); }

		public void SetTextureOffset(string name, Vector2 value) { m_Props[Shader.PropertyToID(name + "_ST_Offset")] = value; }
		public Vector2 GetTextureOffset(string name) { return Get(Shader.PropertyToID(name + "_ST_Offset"), Vector2.zero); }
		public void SetTextureScale(string name, Vector2 value) { m_Props[Shader.PropertyToID(name + "_ST_Scale")] = value; }
		public Vector2 GetTextureScale(string name) { return Get(Shader.PropertyToID(name + "_ST_Scale"), Vector2.one); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		public bool receiveShadows = true;
		public bool castShadows = true;
		public int lightmapIndex = -1;
		Material[] m_SharedMaterials = new Material[0];
		bool m_Instanced;

		public bool isVisible { get { return enabled && gameObject != null && gameObject.activeInHierarchy; } }

		public Material sharedMaterial
		{
			get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
			set
			{
				if (m_SharedMaterials.Length == 0) m_SharedMaterials = new Material[1];
				else m_SharedMaterials = (Material[])m_SharedMaterials.Clone();
				m_SharedMaterials[0] = value;
				m_Instanced = false;
			}
		}

		public Material[] sharedMaterials
		{
			get { return (Material[])m_SharedMaterials.Clone(); }
			set { m_SharedMaterials = value != null ? (Material[])value.Clone() : new Material[0]; m_Instanced = false; }
		}

		/// The first access copies the shared materials into this renderer's own ones.
		public Material material
		{
			get { Instance(); return sharedMaterial; }
			set { sharedMaterial = value; m_Instanced = true; }
		}

		public Material[] materials
		{
			get { Instance(); return sharedMaterials; }
			set { sharedMaterials = value; m_Instanced = true; }
		}

		void Instance()
		{
			if (m_Instanced) return;
			m_Instanced = true;
			Material[] copies = new Material[m_SharedMaterials.Length];
			for (int i = 0; i < copies.Length; i++)
			{
				Material m = m_SharedMaterials[i];
				if (m != null)
				{
					copies[i] = new Material(m);
					copies[i].name = m.name + " (Instance)";
				}
			}
			m_SharedMaterials = copies;
		}

		/// World bounds of the mesh (MeshFilter or skinned mesh), or a point at the position.
		public virtual Bounds bounds
		{
			get
			{
				Mesh mesh = null;
				MeshFilter mf = gameObject != null ? gameObject.GetComponent<MeshFilter>() : null;
				if (mf != null) mesh = mf.sharedMesh;
				SkinnedMeshRenderer smr = this as SkinnedMeshRenderer;
				if (smr != null) mesh = smr.sharedMesh;
				Transform t = transform;
				if (mesh == null || t == null) return new Bounds(t != null ? t.position : Vector3.zero, Vector3.zero);
				Bounds local = mesh.bounds;
				Vector3 c = local.center, e = local.extents;
				Bounds world = new Bounds(t.TransformPoint(c), Vector3.zero);
				for (int i = 0; i < 8; i++)
				{
					Vector3 corner = new Vector3((i & 1) != 0 ? e.x : -e.x, (i & 2) != 0 ? e.y : -e.y, (i & 4) != 0 ? e.z : -e.z);
					world.Encapsulate(t.TransformPoint(c + corner));
				}
				return world;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}

	public class SkinnedMeshRenderer : Renderer
	{
		public Transform rootBone;
		public Transform[] bones = new Transform[0];
		public Mesh sharedMesh;
		public bool updateWhenOffscreen;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
		public float startWidth = 1f;
		public float endWidth = 1f;
		public bool autodestruct;

		public void Clear() { }
	}

	public class LineRenderer : Renderer
	{
	}

	public class Mesh : Object
	{
		Vector3[] m_Vertices = new Vector3[0];
		int[] m_Triangles = new int[0];
		Vector2[] m_Uv = new Vector2[0];
		Vector2[] m_Uv2 = new Vector2[0];
		Vector3[] m_Normals = new Vector3[0];
		Vector4[] m_Tangents = new Vector4[0];
		Color[] m_Colors = new Color[0];
		Bounds m_Bounds;

		public bool isReadable = true;

		public Mesh() { }

		public int vertexCount { get { return m_Vertices.Length; } }
		public int subMeshCount { get { return 1; } set { } }

		/// Assigning vertices recalculates the bounds, as in Unity.
		public Vector3[] vertices
		{
			get { return (Vector3[])m_Vertices.Clone(); }
			set
			{
				m_Vertices = value != null ? (Vector3[])value.Clone() : new Vector3[0];
				RecalculateBounds();
			}
		}

		public int[] triangles
		{
			get { return (int[])m_Triangles.Clone(); }
			set
			{
				int[] t = value ?? new int[0];
				if (t.Length % 3 != 0)
				{
					Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
					return;
				}
				foreach (int i in t)
				{
					if (i < 0 || i >= m_Vertices.Length)
					{
						Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
						return;
					}
				}
				m_Triangles = (int[])t.Clone();
			}
		}

		T[] Checked<T>(T[] value, string what)
		{
			if (value == null) return new T[0];
			if (value.Length != 0 && value.Length != m_Vertices.Length)
			{
				Debug.LogError("Mesh." + what + " is out of bounds. The supplied array needs to be the same size as the Mesh.vertices array.");
				return null;
			}
			return (T[])value.Clone();
		}

		public Vector2[] uv { get { return (Vector2[])m_Uv.Clone(); } set { Vector2[] v = Checked(value, "uv"); if (v != null) m_Uv = v; } }
		public Vector2[] uv2 { get { return (Vector2[])m_Uv2.Clone(); } set { Vector2[] v = Checked(value, "uv2"); if (v != null) m_Uv2 = v; } }
		public Vector3[] normals { get { return (Vector3[])m_Normals.Clone(); } set { Vector3[] v = Checked(value, "normals"); if (v != null) m_Normals = v; } }
		public Vector4[] tangents { get { return (Vector4[])m_Tangents.Clone(); } set { Vector4[] v = Checked(value, "tangents"); if (v != null) m_Tangents = v; } }
		public Color[] colors { get { return (Color[])m_Colors.Clone(); } set { Color[] v = Checked(value, "colors"); if (v != null) m_Colors = v; } }

		public Color32[] colors32
		{
			get
			{
				Color32[] r = new Color32[m_Colors.Length];
				for (int i = 0; i < r.Length; i++) r[i] = m_Colors[i];
				return r;
			}
			set
			{
				if (value == null) { colors = null; return; }
				Color[] c = new Color[value.Length];
				for (int i = 0; i < c.Length; i++) c[i] = value[i];
				colors = c;
			}
		}

		public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

		public int[] GetTriangles(int submesh) { return triangles; }
		public void SetTriangles(int[] triangles, int submesh) { this.triangles = triangles; }

		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout)
		{
			m_Vertices = new Vector3[0];
			m_Triangles = new int[0];
			m_Uv = new Vector2[0];
			m_Uv2 = new Vector2[0];
			m_Normals = new Vector3[0];
			m_Tangents = new Vector4[0];
			m_Colors = new Color[0];
			m_Bounds = new Bounds();
		}

		public void RecalculateBounds()
		{
			if (m_Vertices.Length == 0) { m_Bounds = new Bounds(); return; }
			Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
			for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
			m_Bounds = b;
		}

		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[m_Vertices.Length];
			for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
			{
				int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
				Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
				n[a] += face; n[b] += face; n[c] += face;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			m_Normals = n;
		}

		public void MarkDynamic() { }
		public void Optimize() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;

		/// The first access copies the shared mesh into this filter's own one.
		public Mesh mesh
		{
			get
			{
				if (sharedMesh != null && !m_Own)
				{
					Mesh copy = new Mesh();
					copy.vertices = sharedMesh.vertices;
					copy.triangles = sharedMesh.triangles;
					copy.uv = sharedMesh.uv;
					copy.normals = sharedMesh.normals;
					copy.colors = sharedMesh.colors;
					copy.tangents = sharedMesh.tangents;
					copy.name = sharedMesh.name + " Instance";
					sharedMesh = copy;
					m_Own = true;
				}
				return sharedMesh;
			}
			set { sharedMesh = value; m_Own = true; }
		}

		bool m_Own;
	}

	public class Font : Object
	{
		public Material material;

		public Font() { }
		public Font(string name) { this.name = name; }
	}

	public enum TextAnchor
	{
		UpperLeft = 0, UpperCenter = 1, UpperRight = 2,
		MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5,
		LowerLeft = 6, LowerCenter = 7, LowerRight = 8
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public float characterSize = 1f;
		public Color color = Color.white;
		public TextAnchor anchor = TextAnchor.UpperLeft;
	}

	public class GUIElement : Behaviour
	{
	}

	public class GUIText : GUIElement
	{
		public string text = "";
		public Font font;
		public int fontSize;
		public Color color = Color.white;
		public Material material;
		public Vector2 pixelOffset;
	}

	public class GUIStyleState
	{
		public Color textColor = Color.black;
		public Texture2D background;
	}

	public class GUIStyle
	{
		public GUIStyleState normal = new GUIStyleState();
		public int fontSize;
		public Font font;
		public TextAnchor alignment = TextAnchor.UpperLeft;
		public bool wordWrap;

		public GUIStyle() { }

		public GUIStyle(GUIStyle other)
		{
			normal.textColor = other.normal.textColor;
			normal.background = other.normal.background;
			fontSize = other.fontSize;
			font = other.font;
			alignment = other.alignment;
			wordWrap = other.wordWrap;
		}
	}

	/// Immediate-mode GUI: nothing is drawn; a button and a slider answer the mouse in Input (GUI space: y from the top).
	public static class GUI
	{
		public static void Label(Rect position, string text) { }
		public static void Label(Rect position, string text, GUIStyle style) { }
		public static bool Button(Rect position, string text)
		{
			return Input.GetMouseButtonDown(0) && position.Contains(MouseInGui());
		}
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue)
		{
			if (!Input.GetMouseButton(0) || !position.Contains(MouseInGui()))
				return value;
			float lo = Mathf.Min(leftValue, rightValue), hi = Mathf.Max(leftValue, rightValue);
			return Mathf.Clamp(leftValue + (rightValue - leftValue) * (MouseInGui().x - position.x) / position.width, lo, hi);
		}
		static Vector2 MouseInGui()
		{
			return new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
		}
	}

	public enum FogMode
	{
		Linear = 1,
		Exponential = 2,
		ExponentialSquared = 3
	}

	public static class RenderSettings
	{
		public static bool fog;
		public static Color fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		public static float fogDensity = 0.01f;
		public static float fogStartDistance = 0f;
		public static float fogEndDistance = 300f;
		public static FogMode fogMode = FogMode.ExponentialSquared;
		public static Color ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
		public static float ambientIntensity = 1f;
		public static Material skybox;

		internal static void Reset()
		{
			fog = false;
			fogColor = new Color(0.5f, 0.5f, 0.5f, 1f);
			fogDensity = 0.01f;
			fogStartDistance = 0f;
			fogEndDistance = 300f;
			fogMode = FogMode.ExponentialSquared;
			ambientLight = new Color(0.2f, 0.2f, 0.2f, 1f);
			ambientIntensity = 1f;
			skybox = null;
		}
	}

	/// Quality levels as a project's settings define them; names is settable for that reason.
	public static class QualitySettings
	{
		static string[] s_Names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int s_Level = 3;

		public static string[] names
		{
			get { return (string[])s_Names.Clone(); }
			set
			{
				s_Names = value != null ? (string[])value.Clone() : new string[0];
				if (s_Level >= s_Names.Length) s_Level = System.Math.Max(0, s_Names.Length - 1);
			}
		}

		public static int GetQualityLevel() { return s_Level; }

		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			if (index < 0 || index >= s_Names.Length) return;
			s_Level = index;
		}

		public static int vSyncCount = 1;
		public static int antiAliasing;
		public static int masterTextureLimit;

		internal static void Reset()
		{
			s_Names = new string[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
			s_Level = 3;
		}
		public static float lodBias = 1f;
		public static int pixelLightCount = 4;
		public static float shadowDistance = 150f;
	}
}
